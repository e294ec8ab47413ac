/*
 * Loads the mod into a fresh world and checks, in one case, that its config file, status effects,
 * console commands, load message and Harmony patches are all in place.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using Jotunn.Managers;
using Xunit;

namespace Tests
{
    public class CargaTests
    {
        [Fact]
        public void CargarElModRegistraTodo()
        {
            Mundo.Nuevo();
            string cfg = File.ReadAllText(Path.Combine(Mundo.Config, "juramentodioses.valheim.cfg"));
            Assert.Contains("VersionConfig = 8", cfg);
            foreach (string seccion in new[] { "[1 - General]", "[8 - Thor]", "[17 - Njord]", "[18 - Jefes]" }) Assert.Contains(seccion, cfg);
            Assert.Equal(15, ItemManager.Instance.StatusEffects.Count);
            Assert.Equal(10, CommandManager.Instance.CustomCommands.Count);
            Assert.Contains("cargado correctamente", Mundo.UltimoLog);
            Assert.Contains("Gods' Oath v1.2.0", Mundo.Correr("juramento_info"));

            // Every patch class of the mod is applied, under the plug-in's Harmony ID.
            var aplicadas = Harmony.GetAllPatchedMethods().Select(Harmony.GetPatchInfo)
                .SelectMany(i => i.Prefixes.Concat(i.Postfixes).Concat(i.Transpilers).Concat(i.Finalizers))
                .Where(p => p.owner == "juramentodioses.valheim").Select(p => p.PatchMethod.DeclaringType).ToHashSet();
            // Every type in the mod's assembly that carries a HarmonyPatch attribute must be among
            // the declaring types of patches owned by the plug-in's ID. The NotEmpty check stops
            // Assert.All from passing when the list is empty.
            var clases = typeof(JuramentoDioses.Clases.Ofrenda).Assembly.GetTypes()
                .Where(t => t.GetCustomAttributes(typeof(HarmonyPatch), false).Length > 0).ToList();
            Assert.NotEmpty(clases);
            Assert.All(clases, c => Assert.Contains(c, aplicadas));
        }
    }
}
