/*
 * Writes a hand-made config text to a temporary folder, binds the mod's entries to it, runs the
 * migration, and checks both the bound values and the rewritten file. Cargar redirects
 * Console.Error while this runs and returns what was written there, which is where migration
 * messages are read from. Its finally block binds the entries back to the world plug-in's own
 * ConfigFile and deletes the folder. Later cases therefore see the world's values again.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using JuramentoDioses.Configuracion;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The mod's config: each case binds the mod's entries to its own file, then puts them back on the world's.</summary>
    public class ConfigTests
    {
        private static string Cargar(string texto, Action<string> comprobar)
        {
            Mundo.Nuevo();
            // A GUID-named folder keeps each run's file apart from every other run.
            string carpeta = Path.Combine(Path.GetTempPath(), "juramento_cfg_" + Guid.NewGuid().ToString("N"));
            string ruta = Path.Combine(carpeta, "juramentodioses.valheim.cfg");
            Directory.CreateDirectory(carpeta);
            File.WriteAllText(ruta, texto);
            var log = new StringWriter();
            TextWriter antes = System.Console.Error;
            System.Console.SetError(log);
            try
            {
                // Inicializar binds the entries that Migrar then reads and rewrites, so it must
                // run first. The same order is repeated for the world's file.
                var cfg = new ConfigFile(ruta, true);
                ConfigJuramento.Inicializar(cfg);
                ConfigJuramento.Migrar(cfg);
                comprobar(File.ReadAllText(ruta));
            }
            finally
            {
                System.Console.SetError(antes);
                // Single() requires exactly one plug-in in the world.
                ConfigFile delMundo = EngineLoop.FindObjects<BaseUnityPlugin>().Single().Config;
                ConfigJuramento.Inicializar(delMundo);
                ConfigJuramento.Migrar(delMundo);
                Directory.Delete(carpeta, true);
            }
            return log.ToString();
        }

        [Theory]
        [InlineData(5, true)]
        [InlineData(8, false)]
        public void UnArchivoAntiguoSeMigraALaVersion8(int version, bool migra)
        {
            // Version 5 is migrated and version 8 is left as written. Thor's weapons, HUD scale,
            // HudAltura (read back as HudPosicionY) and Oleada_Danio (read as OleadaMultiplicador)
            // change only when migrating.
            string log = Cargar($"[1 - General]\nVersionConfig = {version}\n[16 - Armas obligatorias]\nThor = Swords\nFreyja = Axes\n" +
                "[7 - Interfaz]\nHudEscala = 1\nHudAltura = 10\n[17 - Njord]\nOleada_Danio = 3\n[2 - Clases y ofrendas]\nOfrendaNjord = Flint\n", archivo =>
            {
                Assert.Contains("VersionConfig = 8", archivo);
                Assert.Equal(8, ConfigJuramento.VersionConfig.Value);
                Assert.Equal(migra ? "Axes, Clubs, Unarmed, Pickaxes, Throwing" : "Swords", ConfigJuramento.ArmasThor.Value);
                Assert.Equal(migra ? 0.75f : 1f, ConfigJuramento.HudEscala.Value);
                Assert.Equal(migra ? 45f : 10f, ConfigJuramento.HudPosicionY.Value);
                Assert.Equal(migra ? 1.1f : 3f, ConfigJuramento.OleadaMultiplicador.Value);
                Assert.Contains(migra ? "HudEscala = 0.75" : "HudEscala = 1", archivo);
                // Entries no later step lists keep their custom values.
                Assert.Equal("Axes", ConfigJuramento.ArmasFreyja.Value);
                Assert.Equal("Flint", ConfigJuramento.OfrendaNjord.Value);
            });
            // Migrating from 5 logs three update lines, and a file already at 8 logs none.
            Assert.Equal(migra ? 3 : 0, log.Split('\n').Count(l => l.Contains("Configuración actualizada a la versión")));
            if (migra) Assert.Contains("Configuración actualizada a la versión 8 (Oleada de Njörðr).", log);
        }

        [Fact]
        public void LosValoresFueraDeRangoSeAjustan()
        {
            // Out-of-range values are clamped: a cooldown of 5000 becomes 1000, -3 jumps become 0
            // and a scale of 0.1 becomes 0.4. The unknown language falls back to Auto, and the
            // clamped cooldown is written back to the file.
            Cargar("[1 - General]\nVersionConfig = 8\n[8 - Thor]\nGolpeTronante_Cooldown = 5000\nCargaTronante_Saltos = -3\n" +
                "[7 - Interfaz]\nIdioma = Klingon\nHudEscala = 0.1\n[6 - Teclas]\nHabilidad1 = V\n", archivo =>
            {
                Assert.Equal(1000f, ConfigJuramento.GolpeCooldown.Value);
                Assert.Equal(0, ConfigJuramento.CargaSaltos.Value);
                Assert.Equal("Auto", ConfigJuramento.IdiomaMod.Value);
                Assert.Equal(0.4f, ConfigJuramento.HudEscala.Value);
                Assert.Equal(KeyCode.V, ConfigJuramento.TeclaHabilidad1.Value);
                Assert.Contains("GolpeTronante_Cooldown = 1000", archivo);
            });
            // Once Cargar returns, the world's file is bound again, so the cooldown reads 12.
            Assert.Equal(12f, ConfigJuramento.GolpeCooldown.Value);
        }
    }
}
