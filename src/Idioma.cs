namespace JuramentoDioses
{
    using System;
    using JuramentoDioses.Configuracion;
    using UnityEngine;

    /// <summary>
    /// Idioma efectivo del mod. Sigue el de Valheim salvo que la configuración fuerce otro.
    /// </summary>
    public static class Idioma
    {
        private static string _idiomaJuego;
        /// <summary>
        /// Starting at -10 makes the first read always refresh, because the elapsed time already
        /// exceeds 1 second at startup.
        /// </summary>
        private static float _ultimaComprobacion = -10f;

        /// <summary>
        /// True si el idioma efectivo es español.
        /// </summary>
        public static bool EsEspanol
            {
                get
                {
                    // A forced "Español" or "English" wins over the game's language. Any other
                    // value, or a config entry not yet bound, behaves as "Auto".
                    var config = ConfigJuramento.IdiomaMod?.Value ?? "Auto";
                    if (config == "Español")
                    {
                        return true;
                    }

                    if (config == "English")
                    {
                        return false;
                    }

                    // Localization.instance se consulta varias veces por cuadro (tooltip, textos, iconos):
                    // su idioma solo se relee una vez por segundo de tiempo real.
                    if (Time.realtimeSinceStartup - _ultimaComprobacion > 1f)
                    {
                        _ultimaComprobacion = Time.realtimeSinceStartup;
                        _idiomaJuego = Localization.instance != null ? Localization.instance.GetSelectedLanguage() : null;
                    }

                    // Any language name starting with "Spanish" counts. A null language, meaning
                    // there was no Localization when last checked, counts as English.
                    return _idiomaJuego != null && _idiomaJuego.StartsWith("Spanish");
                }
            }

        /// <summary>
        /// Devuelve <paramref name="espanol"/> o <paramref name="ingles"/> según el idioma activo.
        /// </summary>
        public static string T(string espanol, string ingles) => EsEspanol ? espanol : ingles;
    }
}
