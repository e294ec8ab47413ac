/*
 * Groups the mod's testing and diagnostic console commands: spawning an effect in front of the
 * player, dumping a prefab's hierarchy, reading or setting divine favor, resetting cooldowns,
 * toggling unlocks, applying a status to nearby enemies and searching prefab names. Each command
 * checks its own preconditions, such as a loaded world, a local player or a required argument, and
 * prints a message and returns early when one is missing. Long output goes to the log through
 * Registro.Info while the console gets a short summary, and console text goes through the small
 * Consola helper at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BepInEx;
using UnityEngine;
using Jotunn.Entities;
using Jotunn.Managers;
using JuramentoDioses.Estados;
using JuramentoDioses.Efectos;

namespace JuramentoDioses.Comandos
{
    class ComandoProbarEfecto : ConsoleCommand
    {
        public override string Name => "juramento_probar";
        public override string Help => "Crea un efecto del juego delante de ti (se borra a los 6 s): juramento_probar <prefab> [distancia=4] [escala=1]";

        public override void Run(string[] args)
        {
            Player jugador = Player.m_localPlayer;
            if (jugador == null) { Consola.Escribir("Entra en un mundo primero."); return; }
            if (args.Length == 0) { Consola.Escribir(Help); return; }

            float distancia = 4f, escala = 1f;
            // Invariant culture makes "1.5" parse with a decimal point whatever the game's locale.
            // A value that doesn't parse keeps its default.
            if (args.Length > 1 && float.TryParse(args[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float d)) distancia = d;
            if (args.Length > 2 && float.TryParse(args[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float e)) escala = e;

            // Checked before computing the position so an unknown name only prints a message and
            // spawns nothing.
            if (CatalogoEfectos.Prefab(args[0]) == null) { Consola.Escribir($"No existe el prefab '{args[0]}'."); return; }

            Vector3 frente = jugador.transform.forward;
            // The point lies distancia metres along the player's facing: with the default 4 and
            // the player at the origin facing +Z, it lands at (0, 0, 4); a negative distance puts
            // it behind.
            Vector3 pos = jugador.transform.position + frente * distancia;
            // Rotated to look back along -forward, so the effect faces the player.
            EfectosRed.Reproducir(args[0], pos, Quaternion.LookRotation(-frente), escala, EfectosRed.VidaPorDefecto);
            Consola.Escribir($"Efecto '{args[0]}' creado a {distancia:0.#} m (escala {escala:0.#}).");
        }
    }

    /// <summary>
    /// Writes a prefab's transform tree, with a short description of every component, to the log
    /// and a one-line summary to the console.
    /// </summary>
    class ComandoInspeccionar : ConsoleCommand
    {
        public override string Name => "juramento_inspeccionar";
        public override string Help => "Escribe en el log la estructura de un prefab: juramento_inspeccionar <prefab>";

        public override void Run(string[] args)
        {
            if (args.Length == 0) { Consola.Escribir(Help); return; }
            GameObject prefab = CatalogoEfectos.Prefab(args[0]);
            if (prefab == null) { Consola.Escribir($"No existe el prefab '{args[0]}'."); return; }

            // La estructura completa va al log; en la consola solo un resumen.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"juramento_inspeccionar '{prefab.name}':");
            // The counter belongs to the command instance and must be reset before each walk, or a
            // second run would start past the limit.
            _lineas = 0;
            Recorrer(prefab.transform, 0, sb);
            Registro.Info(sb.ToString());

            // Only the root is checked for ZNetView; the other checks include inactive children.
            bool red = prefab.GetComponent<ZNetView>() != null;
            TimedDestruction td = prefab.GetComponentInChildren<TimedDestruction>(true);
            bool dano = prefab.GetComponentInChildren<Aoe>(true) != null;
            bool loop = prefab.GetComponentsInChildren<ParticleSystem>(true).Any(p => p.main.loop);
            Consola.Escribir($"{prefab.name}: red={Si(red)}, autodestrucción={(td != null ? td.m_timeout.ToString("0.#") + " s" : "no")}, hace daño (Aoe)={Si(dano)}, partículas en bucle={Si(loop)}. Detalle en el log.");
        }

        /// <summary>
        /// Counts visited transforms across the whole recursive walk of one Run call.
        /// </summary>
        private int _lineas;

        private void Recorrer(Transform t, int nivel, StringBuilder sb)
        {
            // Post-increment: the check sees 0 to 120 for the first 121 transforms, so at most 121
            // lines are written; depths 0 to 5 are printed and anything deeper is skipped along
            // with its subtree.
            if (_lineas++ > 120 || nivel > 5) return;

            IEnumerable<string> componentes = t.GetComponents<Component>().Select(Describir);
            sb.AppendLine($"{new string(' ', nivel * 2)}{t.name}: {string.Join(", ", componentes)}");
            // Depth-first: a child's whole subtree is written before its next sibling.
            foreach (Transform hijo in t) Recorrer(hijo, nivel + 1, sb);
        }

        private static string Describir(Component c)
        {
            // Null entries are handled first so GetType is never called on them; known types get
            // details, Transform just its name, and anything else its runtime type name.
            switch (c)
            {
                case null: return "(nulo)";
                case Transform _: return "Transform";
                case TimedDestruction td: return $"TimedDestruction({td.m_timeout:0.#}s)";
                case ParticleSystem ps: return $"Particulas(bucle={Si(ps.main.loop)}, dur={ps.main.duration:0.#}s)";
                case AudioSource au: return $"Audio({(au.clip != null ? au.clip.name : "-")})";
                case Light l: return $"Luz({l.range:0.#}m)";
                default: return c.GetType().Name;
            }
        }

        private static string Si(bool b) => b ? "sí" : "no";
    }

    class ComandoFavor : ConsoleCommand
    {
        public override string Name => "juramento_favor";
        public override string Help => "Muestra o fija tu Favor divino: juramento_favor [0-100]";
        public override bool IsCheat => true;

        public override void Run(string[] args)
        {
            Player jugador = Player.m_localPlayer;
            if (jugador == null) { Consola.Escribir("Entra en un mundo primero."); return; }
            // Without a parseable argument the command only reports the current value; the number
            // is read with invariant culture like the other commands.
            if (args.Length > 0 && float.TryParse(args[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v))
                JuramentoDioses.Habilidades.FavorDivino.Establecer(jugador, v);
            // The ":0" format rounds both values to whole numbers for display.
            Consola.Escribir($"Favor divino: {JuramentoDioses.Habilidades.FavorDivino.Obtener(jugador):0}/{JuramentoDioses.Habilidades.FavorDivino.Maximo:0}");
        }
    }

    class ComandoCooldown : ConsoleCommand
    {
        public override string Name => "juramento_cd";
        public override string Help => "Reinicia los cooldowns de tus habilidades.";
        public override bool IsCheat => true;

        public override void Run(string[] args)
        {
            // No world or player check is made before the reset.
            JuramentoDioses.Habilidades.GestorHabilidades.ReiniciarCooldowns();
            Consola.Escribir("Cooldowns reiniciados.");
        }
    }

    class ComandoDesbloquear : ConsoleCommand
    {
        public override string Name => "juramento_desbloquear";
        public override string Help => "Activa/desactiva tener todas las habilidades desbloqueadas (solo para pruebas).";
        public override bool IsCheat => true;

        public override void Run(string[] args)
        {
            // The assignment flips the static flag and stores the new value in activo, so the message
            // reflects the state after the toggle.
            var activo = JuramentoDioses.Habilidades.GestorHabilidades.IgnorarDesbloqueos = !JuramentoDioses.Habilidades.GestorHabilidades.IgnorarDesbloqueos;
            Consola.Escribir(activo ? "Todas las habilidades desbloqueadas (truco activo)." : "Desbloqueos normales por jefe.");
        }
    }

    class ComandoEstado : ConsoleCommand
    {
        public override string Name => "juramento_estado";
        public override string Help => "Aplica un estado a los enemigos cercanos: juramento_estado <electrificado|congelado|ralentizado> [radio]";
        public override bool IsCheat => true;

        public override void Run(string[] args)
        {
            Player jugador = Player.m_localPlayer;
            if (jugador == null) { Consola.Escribir("Entra en un mundo primero."); return; }
            if (args.Length == 0) { Consola.Escribir(Help); return; }

            StatusEffect estado;
            // Only these three names are accepted; any other word prints a message and applies
            // nothing.
            switch (args[0].ToLowerInvariant())
            {
                case "electrificado": estado = EstadosJuramento.Electrificado; break;
                case "congelado":     estado = EstadosJuramento.Congelado; break;
                case "ralentizado":   estado = EstadosJuramento.Ralentizado; break;
                default:              Consola.Escribir($"Estado desconocido: {args[0]}"); return;
            }

            // The default radius is 10 m when no second argument is given or it doesn't parse.
            float radio = 10f;
            if (args.Length > 1 && float.TryParse(args[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float r)) radio = r;

            // Copied into a list so the search completes before any state is applied and the count
            // can be printed.
            var objetivos = new List<Character>(JuramentoDioses.Habilidades.Objetivos.EnemigosEnRadio(jugador.transform.position, radio));
            foreach (var c in objetivos) EstadosJuramento.Aplicar(c, estado);
            Consola.Escribir($"{estado.m_name} aplicado a {objetivos.Count} enemigo(s) en {radio:0} m.");
        }

        public override List<string> CommandOptionList() => new List<string> { "electrificado", "congelado", "ralentizado" };
    }

    class ComandoPrefabs : ConsoleCommand
    {
        public override string Name => "juramento_prefabs";
        public override string Help => "Busca prefabs del juego que contengan un texto: juramento_prefabs <texto>. La lista completa va al log.";

        public override void Run(string[] args)
        {
            if (ZNetScene.instance == null) { Consola.Escribir("Entra en un mundo primero."); return; }
            if (args.Length == 0) { Consola.Escribir(Help); return; }

            // All arguments are joined with spaces, so multi-word filters work, and the match is a
            // case-insensitive substring test.
            string filtro = string.Join(" ", args).ToLowerInvariant();
            // Null names are skipped before lowering; results are sorted alphabetically.
            var encontrados = ZNetScene.instance.GetPrefabNames().Where(n => n != null && n.ToLowerInvariant().Contains(filtro)).OrderBy(n => n).ToList();

            Registro.Info($"juramento_prefabs '{filtro}' ({encontrados.Count}):\n" + string.Join("\n", encontrados));
            foreach (string nombre in encontrados.Take(40)) Consola.Escribir(nombre);
            // With 55 matches the console shows the first 40 and then "... y 15 más"; with 40 or
            // fewer it shows the count.
            Consola.Escribir(encontrados.Count > 40 ? $"... y {encontrados.Count - 40} más (lista completa en LogOutput.log)." : $"{encontrados.Count} resultado(s).");
        }
    }

    /// <summary>Escribir en la consola del juego.</summary>
    static class Consola
    {
        /// <summary>
        /// Every console message in this file except the command's own help goes through here; it
        /// expects Console.instance to exist.
        /// </summary>
        public static void Escribir(string texto) => Console.instance.Print(texto);
    }
}
