using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using JuramentoDioses.Habilidades;
using JuramentoDioses.Estados;
using JuramentoDioses.Configuracion;

namespace JuramentoDioses.Clases
{
    /// <summary>
    /// Restricción de armas por clase.
    ///
    /// <para>La restricción es <b>estricta por tipo de habilidad</b>: cada clase tiene uno o varios
    /// <c>Skills.SkillType</c> y solo puede usar armas de ese tipo. Como en Valheim cada tipo de arma
    /// tiene su propia habilidad (Hacha, Maza, Espada, Lanza, Arco, Ballesta, Bastón), basta con
    /// encajar cada tipo en la clase correspondiente.</para>
    /// </summary>
    public static class ArmasClase
    {
        /// <summary>Nombre legible del tipo de habilidad, en el idioma elegido.</summary>
        internal static string NombreTipo(Skills.SkillType tipo)
        {
            // Fuera del español se usa el nombre en inglés si lo hay; si no, el propio.
            if (!Idioma.EsEspanol && NombresEn.TryGetValue(tipo, out var enIngles))
                return enIngles;
            // An unknown type falls back to its enum text, for example the bare number of an id
            // with no name.
            return Nombres.TryGetValue(tipo, out var propio) ? propio : tipo.ToString();
        }

        /// <summary>
        /// Lista los tipos de habilidad permitidos para una clase leyendo su configuración. Reconoce
        /// tanto los tipos reales del juego (Hacha, Bastón...) y sus números como los de otros mods:
        /// cualquier nombre no reconocido se traduce a un identificador a partir del hash de su nombre.
        /// </summary>
        public static List<Skills.SkillType> Permitidas(ClaseDios clase)
        {
            var lista = new List<Skills.SkillType>();
            // Commas, semicolons and spaces all separate entries. Empty or null config gives an
            // empty list, which Motivo treats as any weapon.
            var textos = (ListaConfig(clase) ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var trozo in textos)
            {
                string t = trozo.Trim();
                // Both "Axes" and "axes" match. A text that starts with a digit, such as "1" or an
                // id from another mod, is accepted even when the enum does not define it. Any
                // other unknown name takes the hash route below.
                if (Enum.TryParse<Skills.SkillType>(t, true, out var tipo) && (Enum.IsDefined(typeof(Skills.SkillType), tipo) || char.IsDigit(t[0])))
                {
                    lista.Add(tipo);
                    continue;
                }
                // Habilidad de otro mod: identificador = valor absoluto del hash estable del nombre.
                var tipoPropio = (Skills.SkillType)Math.Abs(t.GetStableHashCode());
                lista.Add(tipoPropio);
                // The labels are cached only the first time an id is seen. Known mod names get
                // translated labels, and others show the text as written, for example "throwing"
                // becomes "hacha arrojadiza".
                if (!Nombres.ContainsKey(tipoPropio))
                {
                    bool catalogada = NombresDeMods.TryGetValue(t.ToLowerInvariant(), out var par);
                    Nombres[tipoPropio] = catalogada ? par.es : t;
                    NombresEn[tipoPropio] = catalogada ? par.en : t;
                }
            }
            return lista;
        }

        internal static string ListaConfig(ClaseDios clase)
        {
            switch (clase)
            {
                case ClaseDios.Thor: return ConfigJuramento.ArmasThor.Value;
                case ClaseDios.Skadi: return ConfigJuramento.ArmasSkadi.Value;
                case ClaseDios.Freyja: return ConfigJuramento.ArmasFreyja.Value;
                case ClaseDios.Surtr: return ConfigJuramento.ArmasSurtr.Value;
                case ClaseDios.Odin: return ConfigJuramento.ArmasOdin.Value;
                case ClaseDios.Loki: return ConfigJuramento.ArmasLoki.Value;
                case ClaseDios.Njord: return ConfigJuramento.ArmasNjord.Value;
                default: return "";
            }
        }

        // Acceso al objeto de la mano izquierda del humanoide.
        static readonly AccessTools.FieldRef<Humanoid, ItemDrop.ItemData> _manoIzquierda =
            AccessTools.FieldRefAccess<Humanoid, ItemDrop.ItemData>("m_leftItem");

        /// <summary>El escudo que lleva en la mano izquierda, o null si no lleva ninguno.</summary>
        public static ItemDrop.ItemData Escudo(Player jugador)
        {
            var item = jugador != null ? _manoIzquierda(jugador) : null;
            // Only items of type Shield count. Any other left-hand item gives null.
            return (item != null && item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Shield) ? item : null;
        }

        /// <summary>¿Esta clase exige llevar también un escudo equipado para usar sus habilidades?</summary>
        public static bool RequiereEscudo(ClaseDios clase)
            => clase == ClaseDios.Freyja && ConfigJuramento.FreyjaRequiereEscudo.Value;

        internal static readonly Dictionary<Skills.SkillType, string> Nombres =
            new Dictionary<Skills.SkillType, string>
            {
                { Skills.SkillType.Axes, "hacha" },
                { Skills.SkillType.Clubs, "maza" },
                { Skills.SkillType.Swords, "espada" },
                { Skills.SkillType.Knives, "cuchillo" },
                { Skills.SkillType.Spears, "lanza" },
                { Skills.SkillType.Polearms, "atgeir" },
                { Skills.SkillType.Bows, "arco" },
                { Skills.SkillType.Crossbows, "ballesta" },
                { Skills.SkillType.ElementalMagic, "bastón de magia elemental" },
                { Skills.SkillType.BloodMagic, "bastón de magia de sangre" },
                { Skills.SkillType.Unarmed, "puños" },
                { Skills.SkillType.Pickaxes, "pico" },
            };

        internal static readonly Dictionary<Skills.SkillType, string> NombresEn =
            new Dictionary<Skills.SkillType, string>
            {
                { Skills.SkillType.Axes, "axe" },
                { Skills.SkillType.Clubs, "club" },
                { Skills.SkillType.Swords, "sword" },
                { Skills.SkillType.Knives, "knife" },
                { Skills.SkillType.Spears, "spear" },
                { Skills.SkillType.Polearms, "atgeir" },
                { Skills.SkillType.Bows, "bow" },
                { Skills.SkillType.Crossbows, "crossbow" },
                { Skills.SkillType.ElementalMagic, "elemental magic staff" },
                { Skills.SkillType.BloodMagic, "blood magic staff" },
                { Skills.SkillType.Unarmed, "fists" },
                { Skills.SkillType.Pickaxes, "pickaxe" },
            };

        static readonly Dictionary<string, (string es, string en)> NombresDeMods = new Dictionary<string, (string es, string en)>
        {
            { "throwing", ("hacha arrojadiza", "throwing axe") },
            { "scythes", ("guadaña", "scythe") },
        };

        /// <summary>Descripción legible de las armas que exige una clase, para avisos y tooltips.</summary>
        public static string Descripcion(ClaseDios clase)
        {
            var tipos = Permitidas(clase).Select(NombreTipo).ToList();
            // Three types read as "hacha, maza o espada", one type reads as just its name, and
            // none reads as "cualquier arma".
            string armas = tipos.Count == 0 ? Idioma.T("cualquier arma", "any weapon")
                : tipos.Count == 1 ? tipos[0]
                : string.Join(", ", tipos.Take(tipos.Count - 1)) + Idioma.T(" o ", " or ") + tipos[tipos.Count - 1];
            return RequiereEscudo(clase) ? armas + Idioma.T(" + escudo", " + shield") : armas;
        }

        /// <summary>Mensaje explicativo del motivo por el que no puede usar la habilidad, o null si sí puede.</summary>
        public static string Motivo(Player jugador, ClaseDios clase)
        {
            var permitidas = Permitidas(clase);
            var def = CatalogoClases.Obtener(clase);
            var actual = jugador.GetCurrentWeapon();
            // An empty list allows anything, including having no weapon at all. Otherwise the
            // wielded weapon's skill type must be in the list.
            bool armaValida = permitidas.Count == 0 || (actual != null && permitidas.Contains(actual.m_shared.m_skillType));
            if (!armaValida)
                return Idioma.T($"{def.Dios} exige llevar equipado: {Descripcion(clase)}", $"{def.Dios} requires you to wield: {Descripcion(clase)}");

            // The shield is checked only after the weapon passes, so a wrong weapon is reported
            // first.
            if (RequiereEscudo(clase) && Escudo(jugador) == null)
                return Idioma.T($"{def.Dios} exige llevar equipado: {Descripcion(clase)}", $"{def.Dios} requires you to wield: {Descripcion(clase)}");

            return null;
        }
    }
}
