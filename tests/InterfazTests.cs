// The abilities HUD, the Book of the Gods and the language, read from the example's
// `screen` and `status` lines.
using JuramentoDioses;
using JuramentoDioses.Configuracion;
using UnityEngine;
using Xunit;
using static Tests.Mundo;

namespace Tests
{
    /// <summary>
    /// Reads the example's screen dump, where text shows as "[text] …" and a chosen tab as
    /// "[button, selected]", and checks what is drawn.
    /// </summary>
    public class InterfazTests
    {
        /// <summary>
        /// Splitting on the part gives one more piece than it has occurrences; e.g. two "[text]
        /// Lock" split the text into three pieces, giving 2.
        /// </summary>
        private static int Veces(string texto, string parte) => texto.Split(parte).Length - 1;

        // ---- The abilities HUD ----

        [Fact]
        public void ElHudMuestraRanurasTeclasEnfriamientoYFavorSoloConJuramento()
        {
            Nuevo();
            // Before any oath the HUD draws no text at all.
            Assert.DoesNotContain("[text]", Correr("screen"));
            Jurar("thor");
            Correr("equip MaceIron");
            string hud = Correr("screen");
            foreach (string parte in new[] { "IconoClase: JD_clase_thor", "Icono: JD_thor_golpe", "Icono: JD_thor_ira", "[text] Z", "[text] X", "[text] C", "[text] 0 / 100" })
                Assert.Contains(parte, hud);
            // With only the mace, X and C are still locked, so two Lock labels show.
            Assert.Equal(2, Veces(hud, "[text] Lock"));
            Correr("key Z", "wait 0.5");
            float cd = ConfigJuramento.GolpeCooldown.Value;
            // Half a second into the cooldown the label rounds the time left up; e.g. 12 − 0.5 =
            // 11.5 shows as 12.
            Assert.Contains($"[text] {Mathf.CeilToInt(cd - 0.5f)}\n", Correr("screen"));
            // The fill shows the remaining fraction to two decimals; e.g. after 0.52 s of a 12 s
            // cooldown, 11.48 / 12 shows as 0.96.
            Assert.Contains($"Cooldown: JD_blanco {(cd - 0.52f) / cd:0.00}", Correr("wait 0.02", "screen"));
            Correr("globalkey defeated_gdking", "juramento_favor 100", "wait 0.1");
            hud = Correr("screen");
            // The Elder's key removes one Lock, and full favour switches the favour text to its
            // ready message.
            Assert.Equal(1, Veces(hud, "[text] Lock"));
            Assert.Contains("[text] Divine Favor ready!", hud);
            // Clearing the class hides the HUD again.
            Correr("juramento_clase ninguna", "wait 0.1");
            Assert.DoesNotContain("[text]", Correr("screen"));
        }

        // ---- The Book of the Gods ----

        [Fact]
        public void ElLibroAbreConLCambiaDePestanaYCierraConEscape()
        {
            Nuevo();
            Correr("key L");
            string libro = Correr("screen");
            Assert.Contains("[text] Book of the Gods", libro);
            Assert.Matches(@"\[button, selected\]\s+\[text\] Guide", libro);
            Assert.Contains("[text] Getting started", libro);
            // Clicking Loki selects that tab and replaces the guide content with the god's page.
            Correr("click Loki");
            libro = Correr("screen");
            Assert.Matches(@"\[button, selected\]\s+\[text\] Loki", libro);
            Assert.Contains("Trickster", libro);
            Assert.Contains("Unlocked by defeating The Elder", libro);
            Assert.DoesNotContain("Getting started", libro);
            // Escape closes the Book without leaving the game menu visible.
            Correr("key Escape");
            Assert.DoesNotContain("Book of the Gods", Correr("screen"));
            Assert.False(Menu.IsVisible());
        }

        [Fact]
        public void ElLibroSeCierraConCerrarOLYNoAbreConOtraVentana()
        {
            Nuevo();
            Correr("key L", "click Close");
            Assert.False(JuramentoDioses.UI.LibroDioses.Abierto);
            // Two L presses 0.3 s apart open and then close the Book.
            Correr("wait 0.3", "key L", "wait 0.3", "key L");
            Assert.False(JuramentoDioses.UI.LibroDioses.Abierto);
            // While the Tab window is open, L does not open the Book.
            Correr("key Tab", "wait 0.3", "key L");
            Assert.False(JuramentoDioses.UI.LibroDioses.Abierto);
            // An accepted offering opens the Book on the sworn god's tab.
            Correr("key Tab", "give Flint", "offer Flint");
            string libro = Correr("screen");
            Assert.Matches(@"\[button, selected\]\s+\[text\] Thor", libro);
            Assert.Contains("This is your current oath", libro);
            Correr("click Freyja");
            Assert.Contains("Valkyrie's Retaliation", Correr("screen"));
        }

        // ---- The language ----

        [Fact]
        public void LosTextosSiguenLaOpcionIdiomaOElIdiomaDelJuego()
        {
            Jurar("thor");
            Correr("equip MaceIron", "juramento_favor 100", "spawn Troll 0 3", "juramento_estado electrificado 5", "key Z", "wait 0.1");
            Assert.Contains("[text] Divine Favor ready!", Correr("screen"));
            Assert.Matches(@"skills \[Devotion [\d.]+\]", Correr("status"));
            // The mod option overrides the game: Spanish HUD and Book texts show while the game is
            // still English.
            ConfigJuramento.IdiomaMod.Value = "Español";
            Correr("wait 0.1", "key L");
            string pantalla = Correr("screen");
            foreach (string parte in new[] { "[text] Favor divino ¡listo!", "[text] Bloq.", "[text] Libro de los Dioses", "Es tu juramento actual" })
                Assert.Contains(parte, pantalla);
            // With the game in Spanish and the option back on English, the Book is English again.
            // The skill and state names in status follow the game language: Devoción,
            // Electrificado.
            Correr("language Spanish", "key Escape");
            ConfigJuramento.IdiomaMod.Value = "English";
            Correr("wait 0.3", "key L");
            Assert.Contains("[text] Book of the Gods", Correr("screen"));
            string estado = Correr("status");
            Assert.Matches(@"skills \[Devoción [\d.]+\]", estado);
            Assert.Contains("states [Electrificado", estado);
        }

        [Fact]
        public void ConIdiomaAutoElDelJuegoSeReleeComoMuchoUnaVezPorSegundo()
        {
            Jurar("thor");
            ConfigJuramento.IdiomaMod.Value = "English";
            // The option is English for 1.1 s before Auto is set, so Auto starts out reading
            // English.
            Correr("wait 1.1");
            ConfigJuramento.IdiomaMod.Value = "Auto";
            Assert.False(Idioma.EsEspanol);
            // Half a second after the game switches to Spanish, the old reading still holds. After
            // 0.6 s more it is reread and the HUD shows Bloq.
            Correr("language Spanish", "wait 0.5");
            Assert.False(Idioma.EsEspanol);
            Assert.Contains("[text] Lock", Correr("screen"));
            Correr("wait 0.6");
            Assert.True(Idioma.EsEspanol);
            Assert.Contains("[text] Bloq.", Correr("screen"));
        }
    }
}
