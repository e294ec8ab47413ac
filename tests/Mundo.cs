// The one world of the test run: the mod keeps static state and patches once per process, so it
// is loaded once, through the example's host, and each test starts from a cleared world.
using System.IO;
using System.Linq;
using Example;
using JuramentoDioses.Habilidades;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Mundo
    {
        private static Host _host;
        public static readonly string Config = Path.Combine(Path.GetTempPath(), "juramento_tests_" + System.Environment.ProcessId);

        public static Host Host => _host ??= Crear();
        public static Player Jugador => Player.m_localPlayer;
        public static string UltimoLog { get; private set; } = "";

        private static Host Crear()
        {
            if (Directory.Exists(Config)) Directory.Delete(Config, true);
            Host host = null;
            UltimoLog = Capturar(() => host = new Host(Config), error: true);
            return host;
        }

        /// <summary>
        /// A cleared world: no creatures, allies or ship, whatever was running has run out, and a new
        /// player (unsworn, whole, no items or skills) at the origin facing +z.
        /// </summary>
        public static Player Nuevo()
        {
            _ = Host;
            Correr("ship off", "pvp off", "language English");
            if (JuramentoDioses.UI.LibroDioses.Abierto) JuramentoDioses.UI.LibroDioses.Cerrar();
            foreach (Character c in Character.GetAllCharacters().ToList().Where(c => c != null)) Object.DestroyImmediate(c.gameObject);
            ZoneSystem.instance.ResetGlobalKeys();
            GestorHabilidades.ReiniciarCooldowns();
            GestorHabilidades.IgnorarDesbloqueos = false;
            JuramentoDioses.Configuracion.ConfigJuramento.IdiomaMod.Value = "Auto";
            Correr("wait 20");
            Player j = Game.instance.SpawnPlayer(Vector3.zero);
            j.m_name = "Viking";
            Correr("wait 0.1");
            return j;
        }

        /// <summary>A cleared world with cheats on and, unless "ninguna", the oath to that god sworn from the console (the Book it opens closed); then the lines.</summary>
        public static Player Jurar(string dios, params string[] lineas)
        {
            Player j = Nuevo();
            if (!Terminal.m_cheat) Correr("devcommands");
            if (dios != "ninguna") Correr($"juramento_clase {dios}", "key Escape");
            Correr(lineas);
            return j;
        }

        /// <summary>Runs the lines as typed into the example and returns what it printed.</summary>
        public static string Correr(params string[] lineas) => Capturar(() =>
        {
            foreach (string linea in lineas) Host.Run(linea);
        }, error: false);

        /// <summary>Runs the lines and returns the log they wrote.</summary>
        public static string Log(params string[] lineas) => Capturar(() =>
        {
            foreach (string linea in lineas) Host.Run(linea);
        }, error: true);

        private static string Capturar(System.Action accion, bool error)
        {
            var escritor = new StringWriter();
            TextWriter antes = error ? System.Console.Error : System.Console.Out;
            if (error) System.Console.SetError(escritor); else System.Console.SetOut(escritor);
            try { accion(); }
            finally { if (error) System.Console.SetError(antes); else System.Console.SetOut(antes); }
            return escritor.ToString();
        }

        public static Character Criatura(string prefab) =>
            Character.GetAllCharacters().Last(c => c != null && !c.IsPlayer() && c.gameObject.name.StartsWith(prefab));
    }
}
