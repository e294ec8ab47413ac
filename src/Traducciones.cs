namespace JuramentoDioses
{
    using System.Collections.Generic;
    using Jotunn.Managers;

    /// <summary>
    /// Traducciones enviadas a Jotunn para los textos del mod que no dependen de strings.json.
    /// </summary>
    public static class Traducciones
    {
        private static readonly Dictionary<string, string> _es = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> _en = new Dictionary<string, string>();
        private static bool _enviado;

        /// <summary>
        /// Registra las cadenas en castellano/inglés bajo una misma clave y devuelve el token
        /// «$clave» para que pueda sustituir a cualquier texto estático.
        /// </summary>
        public static string Token(string clave, string espanol, string ingles)
        {
            // Registering the same key again overwrites both texts, and the last call wins.
            _es[clave] = espanol;
            _en[clave] = ingles;
            // Once the first Enviar has run, each new token resends both full dictionaries, so
            // keys added later still reach Jotunn.
            if (_enviado)
            {
                Enviar();
            }

            return "$" + clave;
        }

        /// <summary>
        /// Envía a Jotunn las traducciones pendientes (inglés y castellano).
        /// </summary>
        public static void Enviar()
        {
            // Set first so that any Token call after this point triggers a resend.
            _enviado = true;
            var localizacion = LocalizationManager.Instance.GetLocalization();
            // "Spanish" is also the prefix Idioma checks in the game's selected language.
            string idioma = "English";
            // Copies are sent so that later changes to _en and _es do not alter what was handed
            // over.
            localizacion.AddTranslation(ref idioma, new Dictionary<string, string>(_en));
            idioma = "Spanish";
            localizacion.AddTranslation(ref idioma, new Dictionary<string, string>(_es));
        }
    }
}
