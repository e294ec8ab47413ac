/*
 * Tests the altar's offering path. Giving an item and offering it either swears the matching god's
 * oath, or leaves the altar's own behaviour in place. Swearing sets the class, clears Divine Favor
 * and opens the Book. Further checks cover the hover text's list of offerings, the current oath
 * and the Spanish wording. Each test starts from Mundo.Nuevo; the one case that builds a plain
 * offering bowl destroys it in finally, so later tests never find it in the world.
 */
using JuramentoDioses.Clases;
using JuramentoDioses.Habilidades;
using JuramentoDioses.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Swearing an oath at a boss altar.</summary>
    public class OfrendaTests
    {
        [Fact]
        public void OfrecerElObjetoDeUnDiosJuraYOtroDiosCambiaLaClase()
        {
            Player j = Mundo.Nuevo();
            // Favour is set to 50 first so the oath's reset to 0 can be seen.
            FavorDivino.Establecer(j, 50f);
            Assert.Contains("The altar takes the offering.", Mundo.Correr("give Flint", "offer Flint"));
            Assert.Equal(ClaseDios.Thor, GestorClases.Obtener(j));
            Assert.Equal(0f, FavorDivino.Obtener(j));
            string estado = Mundo.Correr("status");
            Assert.Contains("JuramentoDioses.Clase=Thor", estado);
            Assert.Contains("You have sworn an oath to Thor: you are now a Thunder Bearer.", estado);
            Assert.True(LibroDioses.Abierto);
            Assert.Contains("Thunder Bearer  · Thor ·", Mundo.Correr("wait 0.1", "screen"));

            // A second god's offering switches the class, and the Book header shows only the new
            // god.
            Assert.Contains("The altar takes the offering.", Mundo.Correr("give Feathers", "offer Feathers"));
            Assert.Equal(ClaseDios.Skadi, GestorClases.Obtener(j));
            string pantalla = Mundo.Correr("wait 0.1", "screen");
            Assert.Contains("Winter Huntress  · Skadi ·", pantalla);
            Assert.DoesNotContain("· Thor ·", pantalla);
        }

        [Theory]
        [InlineData("AxeBronze", false, false)]
        [InlineData("TrophyDeer", false, true)]
        [InlineData("Flint", true, false)]
        public void SinOfrendaOAltarDeJefeElAltarSigueConLoSuyo(string item, bool cuencoComun, bool invocaJefe)
        {
            Player j = Mundo.Nuevo();
            // The test uses either a plain bowl 3 m to the side or the host's altar.
            OfferingBowl altar = cuencoComun
                ? Object.Instantiate(ZNetScene.instance.GetPrefab("offerbowl_plain"), new Vector3(-3f, 0f, 0f), Quaternion.identity).GetComponent<OfferingBowl>()
                : Mundo.Host.Altar;
            try
            {
                Mundo.Correr("give " + item);
                ItemDrop.ItemData objeto = j.GetInventory().GetAllItems()[0];
                // Only the deer trophy on the host altar makes UseItem return true and bring
                // Eikthyr. In every row the class stays Ninguna.
                Assert.Equal(invocaJefe, altar.UseItem(j, objeto));
                Assert.Equal(ClaseDios.Ninguna, GestorClases.Obtener(j));
                string estado = Mundo.Correr("status");
                Assert.Contains(invocaJefe ? "The offering was accepted" : "That's not the right offering", estado);
                Assert.Equal(invocaJefe, estado.Contains("Eikthyr#"));
                if (cuencoComun) Assert.Equal("Offering bowl\n[<color=yellow><b>1-8</b></color>] Offer", altar.GetHoverText());
            }
            finally { if (cuencoComun) Object.DestroyImmediate(altar.gameObject); }
        }

        [Fact]
        public void ElTextoDelAltarNombraLasOfrendasYElJuramento()
        {
            Mundo.Nuevo();
            string texto = Mundo.Correr("hover");
            Assert.Contains("Mystical altar\n", texto);
            Assert.Contains("Offer a god's item to swear an oath to them:\n  Thor: Flint\n  Skadi: Feathers\n  Freyja: Dandelion\n  Surtr: Resin\n" +
                "  Odin: Greydwarf eye\n  Loki: Mushroom\n  Njord: Blueberries", texto);
            Assert.DoesNotContain("Current oath", texto);
            // After swearing, the hover adds the current oath with its colour and god.
            Assert.Contains("Current oath: <color=#73BFFF>Thunder Bearer</color> (Thor)", Mundo.Correr("give Flint", "offer Flint", "hover"));
            // The 1.1 s wait gives time for the game language to be read again before the Spanish
            // hover is checked.
            Assert.Contains("Altar místico", Mundo.Correr("language Spanish", "wait 1.1", "hover"));
            Assert.Contains("Ofrece el objeto de un dios para jurarle lealtad:", Mundo.Correr("hover"));
        }
    }
}
