/*
 * Holds the fixed definitions of the seven god classes and the lookups over them: by enum value,
 * by configured offering prefab and by typed name. Each DefinicionClase stores Spanish and English
 * texts side by side and picks one through Idioma.T every time a property is read, so a language
 * change shows up without rebuilding anything. The offering prefab is not stored; it is fetched
 * from the configuration on each read, so BuscarPorOfrenda and NombreVisibleOfrenda follow config
 * edits. ClaseDios.Ninguna has no entry, so lookups for it return null.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using JuramentoDioses.Estados;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Habilidades;

namespace JuramentoDioses.Clases
{
    /// <summary>
    /// One class's display data; the Es/En field pairs back the localized properties below.
    /// </summary>
    public class DefinicionClase
    {
        public ClaseDios Clase;
        // Textos en español y en inglés; se elige según el idioma del juego.
        public string NombreClaseEs, NombreClaseEn;
        public string DiosEs, DiosEn;
        public string RolEs, RolEn;
        public Color Color;

        public string NombreClase => Idioma.T(NombreClaseEs, NombreClaseEn);
        public string Dios => Idioma.T(DiosEs, DiosEn);
        public string Rol => Idioma.T(RolEs, RolEn);
        /// <summary>
        /// Six hex digits without alpha, from each channel scaled to 0–255 and rounded: Thor's
        /// (0.45, 0.75, 1.00) gives 114.75→115, 191.25→191 and 255, i.e. 73BFFF.
        /// </summary>
        public string ColorHex => ColorUtility.ToHtmlStringRGB(Color);
        /// <summary>
        /// Unity rich-text markup, so the name shows in the class colour wherever the text is
        /// rendered with rich text enabled.
        /// </summary>
        public string NombreColoreado => $"<color=#{ColorHex}>{NombreClase}</color>";
        /// <summary>
        /// Not cached: each read asks ConfigJuramento for this class's current offering.
        /// </summary>
        public string PrefabOfrenda => Configuracion.ConfigJuramento.ObtenerOfrenda(Clase);
    }

    public static class CatalogoClases
    {
        /// <summary>
        /// Keyed by ClaseDios with one entry per god; Ninguna has none, which is how callers such
        /// as the class command detect "no class" through a null from Obtener.
        /// </summary>
        static readonly Dictionary<ClaseDios, DefinicionClase> _clases = new Dictionary<ClaseDios, DefinicionClase>
        {
            [ClaseDios.Thor]   = new DefinicionClase { Clase = ClaseDios.Thor,   NombreClaseEs = "Portador del Trueno", NombreClaseEn = "Thunder Bearer", DiosEs = "Thor",   DiosEn = "Thor",  RolEs = "Daño cuerpo a cuerpo", RolEn = "Melee damage",           Color = new Color(0.45f, 0.75f, 1.00f) },
            [ClaseDios.Skadi]  = new DefinicionClase { Clase = ClaseDios.Skadi,  NombreClaseEs = "Cazadora del Invierno", NombreClaseEn = "Winter Huntress", DiosEs = "Skadi",  DiosEn = "Skadi", RolEs = "Daño a distancia y control con hielo", RolEn = "Ranged damage and ice control", Color = new Color(0.70f, 0.92f, 1.00f) },
            [ClaseDios.Freyja] = new DefinicionClase { Clase = ClaseDios.Freyja, NombreClaseEs = "Valquiria", NombreClaseEn = "Valkyrie", DiosEs = "Freyja", DiosEn = "Freyja", RolEs = "Apoyo y sanación", RolEn = "Support and healing",            Color = new Color(1.00f, 0.82f, 0.40f) },
            [ClaseDios.Surtr]  = new DefinicionClase { Clase = ClaseDios.Surtr,  NombreClaseEs = "Portador de la Llama", NombreClaseEn = "Flame Bearer", DiosEs = "Surtr", DiosEn = "Surtr", RolEs = "Daño cuerpo a cuerpo y de fuego", RolEn = "Melee and fire damage", Color = new Color(1.00f, 0.45f, 0.15f) },
            [ClaseDios.Odin]   = new DefinicionClase { Clase = ClaseDios.Odin,   NombreClaseEs = "Hechicero de las Runas", NombreClaseEn = "Rune Sorcerer", DiosEs = "Odín",  DiosEn = "Odin",  RolEs = "Magia a distancia y daño en área", RolEn = "Ranged magic and area damage", Color = new Color(0.60f, 0.55f, 1.00f) },
            [ClaseDios.Loki]   = new DefinicionClase { Clase = ClaseDios.Loki,   NombreClaseEs = "Embaucador", NombreClaseEn = "Trickster", DiosEs = "Loki",  DiosEn = "Loki",  RolEs = "Sigilo, engaño y veneno", RolEn = "Stealth, deception and poison", Color = new Color(0.55f, 0.85f, 0.30f) },
            [ClaseDios.Njord]  = new DefinicionClase { Clase = ClaseDios.Njord,  NombreClaseEs = "Señor de las Mareas", NombreClaseEn = "Lord of the Tides", DiosEs = "Njörðr", DiosEn = "Njord", RolEs = "Control, agua y navegación", RolEn = "Control, water and sailing", Color = new Color(0.20f, 0.75f, 0.85f) },
        };

        /// <summary>
        /// Dictionary values in enumeration order; no ordering is imposed here.
        /// </summary>
        public static IEnumerable<DefinicionClase> Todas => _clases.Values;

        public static DefinicionClase Obtener(ClaseDios clase)
        {
            // Returns null for Ninguna or any value outside the seven entries instead of throwing.
            return _clases.TryGetValue(clase, out var def) ? def : null;
        }

        /// <summary>
        /// Busca la clase cuya ofrenda (configurable) es el prefab indicado, o null si ninguna.
        /// </summary>
        public static DefinicionClase BuscarPorOfrenda(string nombrePrefab)
        {
            // Null or empty never matches, even if a class's offering were configured as empty.
            if (string.IsNullOrEmpty(nombrePrefab)) return null;
            // Case-insensitive comparison against each class's current offering; if two classes
            // share a prefab, whichever the enumeration reaches first wins.
            foreach (var def in _clases.Values)
                if (string.Equals(def.PrefabOfrenda, nombrePrefab, StringComparison.OrdinalIgnoreCase))
                    return def;
            return null;
        }

        public static bool TryParse(string texto, out ClaseDios clase)
        {
            // The out value is Ninguna on failure too, so callers must use the return value to
            // tell "none" apart from an unrecognised word.
            clase = ClaseDios.Ninguna;
            if (string.IsNullOrWhiteSpace(texto)) return false;
            // Trimmed and lowered with invariant rules, so " ODÍN " matches the "odín" case.
            switch (texto.Trim().ToLowerInvariant())
            {
                case "thor": clase = ClaseDios.Thor; return true;
                case "skadi": clase = ClaseDios.Skadi; return true;
                case "freyja": clase = ClaseDios.Freyja; return true;
                case "surtr": clase = ClaseDios.Surtr; return true;
                case "odin": case "odín": clase = ClaseDios.Odin; return true;
                case "loki": clase = ClaseDios.Loki; return true;
                case "njord": case "njordr": case "njörðr": clase = ClaseDios.Njord; return true;
                // These words succeed with Ninguna, letting the caller clear the class; anything
                // else returns false.
                case "none": case "ninguna": case "ninguno": clase = ClaseDios.Ninguna; return true;
                default: return false;
            }
        }

        /// <summary>
        /// Nombre que ve el jugador del objeto con el que ofrendas: el nombre localizado del objeto
        /// o, si no se encuentra, el del prefab.
        /// </summary>
        public static string NombreVisibleOfrenda(DefinicionClase def)
        {
            // def must not be null; every lookup below falls back to this raw prefab name.
            string prefab = def.PrefabOfrenda;
            // Before the item database exists there is nothing to resolve the name against.
            if (ObjectDB.instance == null) return prefab;
            GameObject go = ObjectDB.instance.GetItemPrefab(prefab);
            var drop = go != null ? go.GetComponent<ItemDrop>() : null;
            if (drop == null) return prefab;
            // m_name is a localization token; it is returned unchanged when no Localization
            // instance is available.
            string nombre = drop.m_itemData.m_shared.m_name;
            return Localization.instance != null ? Localization.instance.Localize(nombre) : nombre;
        }
    }
}
