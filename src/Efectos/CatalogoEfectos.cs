/*
 * Resolves effect prefabs by name, ignoring case. It looks first in the prefabs registered through
 * RegistrarPropio, then in the live ZNetScene. It also stores the ComportamientoEfecto of each
 * registered prefab. Scene hits are cached for the current scene instance, while misses are logged
 * once per name and looked up again on every later call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JuramentoDioses.Efectos
{
    /// <summary>Busca prefabs de efectos, propios o de Valheim, y guarda cómo se comportan.</summary>
    public static class CatalogoEfectos
    {
        /// <summary>
        /// Names already warned about. The set is never cleared, so each missing name is logged at
        /// most once per run, whatever its casing.
        /// </summary>
        private static readonly HashSet<string> _avisados = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds only successful scene lookups, keyed by trimmed name, and is valid only for the
        /// scene in _escenaCacheada.
        /// </summary>
        private static readonly Dictionary<string, GameObject> _cache =
            new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        private static readonly Dictionary<string, GameObject> _propios = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, ComportamientoEfecto> _comportamientos =
            new Dictionary<string, ComportamientoEfecto>(StringComparer.OrdinalIgnoreCase);
        private static ZNetScene _escenaCacheada;

        public static void RegistrarPropio(GameObject prefab, ComportamientoEfecto comportamiento = null)
        {
            if (prefab == null) return;
            _propios[prefab.name] = prefab;
            // Registering the same name again replaces both entries. A null behaviour becomes a
            // default instance, so Comportamiento is non-null for every registered effect and null
            // for scene-only ones, which EfectosRed uses to decide whether to attach EfectoPropio.
            _comportamientos[prefab.name] = comportamiento ?? new ComportamientoEfecto();
        }

        public static bool TienePropio(string nombre)
            => !string.IsNullOrEmpty(nombre) && _propios.TryGetValue(nombre, out var g) && g != null;
        public static ComportamientoEfecto Comportamiento(string nombre)
            => !string.IsNullOrEmpty(nombre) && _comportamientos.TryGetValue(nombre, out var c) ? c : null;

        public static GameObject Prefab(string nombre)
        {
            // Registered prefabs win over scene prefabs of the same name and are returned even
            // when no scene exists. The name is trimmed here, while TienePropio and Comportamiento
            // use it exactly as given.
            if (!string.IsNullOrWhiteSpace(nombre) && _propios.TryGetValue(nombre.Trim(), out var propio) && propio != null)
                return propio;

            var escena = ZNetScene.instance;
            if (escena == null || string.IsNullOrWhiteSpace(nombre)) return null;
            nombre = nombre.Trim();
            // A new scene instance drops every cached reference, so none of them points into the
            // previous scene.
            if (_escenaCacheada != escena) { _cache.Clear(); _escenaCacheada = escena; }
            if (_cache.TryGetValue(nombre, out var cacheado) && cacheado != null) return cacheado;

            var prefab = escena.GetPrefab(nombre)
                      ?? Buscar(escena.m_nonNetViewPrefabs, nombre)
                      ?? Buscar(escena.m_prefabs, nombre);
            if (prefab != null) _cache[nombre] = prefab;
            else if (_avisados.Add(nombre))
                Registro.Aviso("No existe el prefab de efecto '" + nombre + "' (¿lo ha cambiado una actualización de Valheim?).");
            return prefab;
        }

        public static GameObject Crear(string nombre, Vector3 posicion, Quaternion rotacion)
        {
            GameObject prefab = Prefab(nombre);
            return prefab != null ? UnityEngine.Object.Instantiate(prefab, posicion, rotacion) : null;
        }

        private static GameObject Buscar(List<GameObject> lista, string nombre)
        {
            if (lista == null) return null;
            foreach (var g in lista)
                if (g != null && string.Equals(g.name, nombre, StringComparison.OrdinalIgnoreCase)) return g;
            return null;
        }
    }
}
