using System.Text;

namespace JuramentoDioses.Clases
{
    /// <summary>
    /// Jurar lealtad a un dios: se ofrece su objeto en cualquier altar de invocación de jefe. Ofrecer
    /// el de otro dios cambia la clase.
    /// </summary>
    public static class Ofrenda
    {
        /// <summary>Un altar de jefe es el que invoca a un jefe; los demás cuencos no sirven para jurar.</summary>
        public static bool EsAltarDeJefe(OfferingBowl altar) => altar != null && altar.m_bossPrefab != null;

        /// <summary>
        /// Jura lealtad al dios cuyo objeto se ofrece. False si el objeto no es la ofrenda de ningún
        /// dios, para que el altar siga con lo suyo.
        /// </summary>
        public static bool IntentarOfrenda(Player jugador, ItemDrop.ItemData item, OfferingBowl altar)
        {
            string prefab = item != null && item.m_dropPrefab != null ? item.m_dropPrefab.name : null;
            DefinicionClase definicion = CatalogoClases.BuscarPorOfrenda(prefab);
            if (jugador == null || definicion == null) return false;

            // Asignar avisa con ClaseCambiada: se reinician los cooldowns, se vacía el favor y se abre
            // el Libro en el dios nuevo.
            GestorClases.Asignar(jugador, definicion.Clase);
            jugador.Message(MessageHud.MessageType.Center, Idioma.T(
                $"Has jurado lealtad a {definicion.Dios}: ahora eres {definicion.NombreColoreado}.",
                $"You have sworn an oath to {definicion.Dios}: you are now a {definicion.NombreColoreado}."));
            return true;
        }

        /// <summary>Línea que se añade al texto del altar: las ofrendas de cada dios y el juramento actual.</summary>
        public static string TextoHover(Player jugador)
        {
            StringBuilder texto = new StringBuilder("\n");
            texto.Append(Idioma.T("Ofrece el objeto de un dios para jurarle lealtad:", "Offer a god's item to swear an oath to them:"));
            foreach (DefinicionClase definicion in CatalogoClases.Todas)
            {
                texto.Append($"\n  {definicion.Dios}: {CatalogoClases.NombreVisibleOfrenda(definicion)}");
            }

            DefinicionClase actual = CatalogoClases.Obtener(GestorClases.Obtener(jugador));
            if (actual != null)
            {
                texto.Append('\n').Append(Idioma.T("Juramento actual: ", "Current oath: ")).Append($"{actual.NombreColoreado} ({actual.Dios})");
            }
            return texto.ToString();
        }
    }
}
