using System.IO;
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
        }
    }
}
