/*
 * Types each juramento_ console command through Mundo.Correr on a fresh world, then checks the
 * text returned, the player data changed and the objects left in the world. Nuevo builds the world
 * and sets Terminal.m_cheat, so each case decides whether cheat commands are allowed before it
 * types any. Several cases change shared state: the local player, ZNetScene's prefab list,
 * ObjectDB's items or a config value. Each of them puts that state back in a finally block, so a
 * failing assert still leaves the next case the same world.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Habilidades;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The console commands, typed into the example.</summary>
    public class ComandosTests
    {
        private static Player Nuevo(bool trucos)
        {
            Player j = Mundo.Nuevo();
            // The flag is set after the world is built, so this case's choice is the one in force
            // for every command it types.
            Terminal.m_cheat = trucos;
            return j;
        }

        [Fact]
        public void LosTrucosPidenDevcommands()
        {
            Player j = Nuevo(false);
            // While cheats are off, each cheat is refused with the same message. The asserts after
            // the loop show none of them took effect, while juramento_info, which is not a cheat,
            // still answers.
            foreach (string truco in new[] { "juramento_clase thor", "juramento_favor 50", "juramento_cd", "juramento_desbloquear", "juramento_estado congelado" })
                Assert.Contains("is a cheat command. Type devcommands first.", Mundo.Correr(truco));
            Assert.Equal(ClaseDios.Ninguna, GestorClases.Obtener(j));
            Assert.False(GestorHabilidades.IgnorarDesbloqueos);
            Assert.Contains("Gods' Oath v1.2.0 activo.", Mundo.Correr("juramento_info"));
            // Typing devcommands first in the same run turns cheats on, and the class command then
            // works.
            Assert.Contains("Ahora eres Thunder Bearer (Thor).", Mundo.Correr("devcommands", "juramento_clase thor"));
        }

        [Fact]
        public void SinJugadorPideEntrarEnUnMundo()
        {
            Player j = Nuevo(true);
            // With no local player, all four player commands answer with the same message, hence
            // the count of 4. The finally restores the player even if an assert fails, because the
            // check below and later cases use it.
            Player.m_localPlayer = null;
            try
            {
                string salida = Mundo.Correr("juramento_clase thor", "juramento_favor 10", "juramento_estado congelado", "juramento_probar vfx_Frost");
                Assert.Equal(4, Regex.Matches(salida, "Entra en un mundo primero.").Count);
            }
            finally { Player.m_localPlayer = j; }
            Assert.Equal(ClaseDios.Ninguna, GestorClases.Obtener(j));
        }

        [Fact]
        public void ClaseSeMuestraCambiaYRechazaNombresDesconocidos()
        {
            Player j = Nuevo(true);
            Assert.Contains("Clase actual: ninguna", Mundo.Correr("juramento_clase"));
            // The class name is matched regardless of case: THOR selects Thor, which is stored in
            // the player's custom data under GestorClases.ClaveDatos.
            Assert.Contains("Ahora eres Thunder Bearer (Thor).", Mundo.Correr("juramento_clase THOR"));
            Assert.Equal("Thor", j.m_customData[GestorClases.ClaveDatos]);
            Assert.Contains("Clase actual: Thunder Bearer (Thor)", Mundo.Correr("juramento_clase"));
            // An unknown name leaves the current class unchanged, as the next assert shows.
            Assert.Contains("Clase desconocida: 'zeus'. Usa thor, skadi, freyja, surtr, odin, loki, njord o ninguna.", Mundo.Correr("juramento_clase zeus"));
            Assert.Equal(ClaseDios.Thor, GestorClases.Obtener(j));
            Assert.Contains("Ya no tienes clase.", Mundo.Correr("juramento_clase ninguna"));
            // Choosing ninguna removes the key rather than storing an empty value.
            Assert.False(j.m_customData.ContainsKey(GestorClases.ClaveDatos));
        }

        [Fact]
        public void FavorSeMuestraYSeFijaEntre0Y100()
        {
            Player j = Nuevo(true);
            Assert.Contains("Favor divino: 0/100", Mundo.Correr("juramento_favor"));
            // Values are clamped to 0..100, so 150 becomes 100 and -5 becomes 0. Text that is not
            // a number, such as mucho, only prints the current 40 and leaves it unchanged.
            Assert.Contains("Favor divino: 100/100", Mundo.Correr("juramento_favor 150"));
            Assert.Contains("Favor divino: 0/100", Mundo.Correr("juramento_favor -5"));
            Assert.Contains("Favor divino: 40/100", Mundo.Correr("juramento_favor 40"));
            Assert.Contains("Favor divino: 40/100", Mundo.Correr("juramento_favor mucho"));
            Assert.Equal(40f, FavorDivino.Obtener(j));
        }

        [Fact]
        public void CdBorraLosCooldownsYDesbloquearAlterna()
        {
            Nuevo(true);
            Habilidad golpe = RegistroHabilidades.Obtener(ClaseDios.Thor, RanuraHabilidad.Primera);
            // Escape comes before the weapon is equipped and Z is pressed. Using Thor's first
            // ability with an axe must leave a cooldown running, so that the reset can be checked.
            Mundo.Correr("juramento_clase thor", "key Escape", "equip AxeBronze", "key Z");
            Assert.True(GestorHabilidades.CooldownRestante(golpe) > 0f);
            Assert.Contains("Cooldowns reiniciados.", Mundo.Correr("juramento_cd"));
            Assert.Equal(0f, GestorHabilidades.CooldownRestante(golpe));

            // juramento_desbloquear toggles. The first call unlocks every slot, Definitiva
            // included, and the second goes back to per-boss unlocks.
            Assert.False(GestorHabilidades.EstaDesbloqueada(RanuraHabilidad.Definitiva));
            Assert.Contains("Todas las habilidades desbloqueadas (truco activo).", Mundo.Correr("juramento_desbloquear"));
            Assert.True(GestorHabilidades.EstaDesbloqueada(RanuraHabilidad.Definitiva));
            Assert.Contains("Desbloqueos normales por jefe.", Mundo.Correr("juramento_desbloquear"));
            Assert.False(GestorHabilidades.EstaDesbloqueada(RanuraHabilidad.Definitiva));
        }

        [Fact]
        public void EstadoCaeSobreLosEnemigosDelRadio()
        {
            Nuevo(true);
            // Within 10 m are the Greyling (3 m), the Troll (about 4.2 m, from 3 and 3) and the
            // Deer (3 m), yet exactly two get Frozen. Only the Greyling and the Troll count as
            // enemies. At 25 m the Greydwarf, 20 m away, joins them for a total of 3.
            string salida = Mundo.Correr("spawn Greyling 0 3", "spawn Troll 3 3", "spawn Greydwarf 0 20", "spawn Deer -3 0", "ally 2 0",
                "juramento_estado congelado 10", "status");
            Assert.Contains("aplicado a 2 enemigo(s) en 10 m.", salida);
            Assert.Matches(@"Greyling#\d+: [^\n]*states \[Frozen", salida);
            Assert.Matches(@"Troll#\d+: [^\n]*states \[Frozen", salida);
            Assert.Equal(2, Regex.Matches(salida, @"states \[Frozen").Count);
            Assert.Contains("aplicado a 3 enemigo(s) en 25 m.", Mundo.Correr("juramento_estado ralentizado 25"));
            // An unknown state name is rejected, and the command with no argument prints the usage
            // line.
            Assert.Contains("Estado desconocido: fuego", Mundo.Correr("juramento_estado fuego"));
            Assert.Contains("juramento_estado <electrificado|congelado|ralentizado> [radio]", Mundo.Correr("juramento_estado"));
        }

        [Fact]
        public void PrefabsMuestraCuarentaEnConsolaYTodosEnElLog()
        {
            Nuevo(false);
            // The filter matches fx anywhere regardless of case, so the expected list uses the
            // same rule. More than 40 matches are needed for the truncation line to appear.
            List<string> fx = ZNetScene.instance.GetPrefabNames().Where(n => n.ToLowerInvariant().Contains("fx")).ToList();
            Assert.True(fx.Count > 40);
            string[] consola = Mundo.Correr("juramento_prefabs FX").Split('\n', StringSplitOptions.RemoveEmptyEntries);
            // The console shows 40 names plus one line counting the rest. The log holds every name
            // under a header with the lowercased query and the total.
            Assert.Equal(41, consola.Length);
            Assert.Equal($"... y {fx.Count - 40} más (lista completa en LogOutput.log).", consola[40]);
            string log = Mundo.Log("juramento_prefabs FX");
            Assert.Contains($"juramento_prefabs 'fx' ({fx.Count}):", log);
            Assert.All(fx, n => Assert.Contains(n, log));
            // A query with only two hits prints both names in order, followed by the count.
            Assert.Contains("vfx_Frost\nvfx_FrostOrbs\n2 resultado(s).", Mundo.Correr("juramento_prefabs vfx_frost"));
            Assert.Contains("Busca prefabs del juego", Mundo.Correr("juramento_prefabs"));
        }

        [Fact]
        public void ProbarCreaElEfectoDelanteYLoBorraALos6s()
        {
            Player j = Nuevo(false);
            // Looking along +x, distance 4 and scale 2 put the clone at (4, 0, 0) with scale x2.
            j.SetLookDir(Vector3.right);
            Assert.Contains("Efecto 'vfx_Frost' creado a 4 m (escala 2).", Mundo.Correr("juramento_probar vfx_Frost 4 2"));
            Assert.Contains("vfx_Frost(Clone) (4.00, 0.00, 0.00) x2", Mundo.Correr("status"));
            // The clone is still there at 5.5 s and gone by 6.5 s, so it is removed at about 6 s.
            Assert.Contains("vfx_Frost(Clone)", Mundo.Correr("wait 5.5", "status"));
            Assert.DoesNotContain("vfx_Frost(Clone)", Mundo.Correr("wait 1", "status"));
            Assert.Contains("No existe el prefab 'nada'.", Mundo.Correr("juramento_probar nada"));
            Assert.Contains("Crea un efecto del juego delante de ti", Mundo.Correr("juramento_probar"));
        }

        [Fact]
        public void InspeccionarEscribeLaEstructuraAcotadaEnElLog()
        {
            Nuevo(false);
            // The structure goes to the log: each transform with its components, and children on
            // indented lines.
            string log = Mundo.Log("juramento_inspeccionar vfx_Frost");
            Assert.Contains("vfx_Frost: Transform, Particulas(bucle=sí, dur=1s), ParticleSystemRenderer", log);
            Assert.Contains("\n  Point light: Transform, Luz(3m)", log);
            Assert.Contains("Audio(ice_hit), ZSFX, TimedDestruction(5s)", Mundo.Log("juramento_inspeccionar sfx_ice_hit"));
            // On the console this command prints only a one-line summary.
            Assert.Contains("fx_Bonemass_aoe_start: red=sí, autodestrucción=5 s, hace daño (Aoe)=sí, partículas en bucle=no. Detalle en el log.",
                Mundo.Correr("juramento_inspeccionar fx_Bonemass_aoe_start"));
            Assert.Contains("No existe el prefab 'nada'.", Mundo.Correr("juramento_inspeccionar nada"));

            // A deep, wide prefab: nothing below level 5, and at most 121 transforms.
            var raiz = new GameObject("prueba_inspeccion");
            Transform t = raiz.transform;
            for (int i = 1; i <= 7; i++) { var h = new GameObject("nivel" + i); h.transform.SetParent(t); t = h.transform; }
            for (int i = 0; i < 200; i++) new GameObject("hoja" + i).transform.SetParent(raiz.transform);
            ZNetScene.instance.m_nonNetViewPrefabs.Add(raiz);
            try { log = Mundo.Log("juramento_inspeccionar prueba_inspeccion"); }
            finally { ZNetScene.instance.m_nonNetViewPrefabs.Remove(raiz); Object.DestroyImmediate(raiz); }
            // The walk stops after nivel5, and the number of transforms listed stays between 100
            // and 121. So not all 200 leaves are written, and the last one, hoja199, is left out.
            Assert.Contains("nivel5: Transform", log);
            Assert.DoesNotContain("nivel6", log);
            Assert.InRange(Regex.Matches(log, ": Transform").Count, 100, 121);
            Assert.DoesNotContain("hoja199", log);
        }

        [Fact]
        public void ArmasAgrupaPorTipoConLosDiosesQueLasPermiten()
        {
            Nuevo(false);
            // Each type line gives its skill in parentheses and the gods allowed to use it. The
            // prefab names follow on indented lines, each with its display name.
            string corto = Mundo.Correr("juramento_armas");
            Assert.Contains("sword (Swords): Freyja, Surtr\n  SwordBronze (Bronze sword)\n  SwordIron (Iron sword)", corto);
            Assert.Contains("axe (Axes): Thor, Freyja\n  AxeBronze (Bronze axe)", corto);
            Assert.Contains("atgeir (Polearms): Njord", corto);
            Assert.Contains("Armas por clase:\n", Mundo.Log("juramento_armas"));
        }

        [Fact]
        public void ArmasTodoListaCadaArmaYLosTiposDeOtrosMods()
        {
            Nuevo(false);
            // Local helper that builds a bare one-handed weapon with the given skill; its name
            // also serves as the display name.
            GameObject Arma(string nombre, Skills.SkillType tipo)
            {
                var go = new GameObject(nombre, typeof(ItemDrop));
                go.GetComponent<ItemDrop>().m_itemData.m_shared = new ItemDrop.ItemData.SharedData
                    { m_name = nombre, m_itemType = ItemDrop.ItemData.ItemType.OneHandedWeapon, m_skillType = tipo };
                return go;
            }
            var extra = Enumerable.Range(1, 6).Select(i => Arma("SwordPrueba" + i, Skills.SkillType.Swords))
                .Append(Arma("HachaArrojadiza", (Skills.SkillType)Math.Abs("Throwing".GetStableHashCode()))).ToList();
            ObjectDB.instance.m_items.AddRange(extra);
            // With ArmasLoki empty, Loki appears beside both swords and the throwing type, unlike
            // the default run in the case above. The finally restores the default, then removes
            // and destroys the extra weapons so the shared ObjectDB is as before.
            ConfigJuramento.ArmasLoki.Value = "";
            string corto, todo;
            try { corto = Mundo.Correr("juramento_armas"); todo = Mundo.Correr("juramento_armas todo"); }
            finally
            {
                ConfigJuramento.ArmasLoki.Value = (string)ConfigJuramento.ArmasLoki.DefaultValue;
                foreach (GameObject go in extra) { ObjectDB.instance.m_items.Remove(go); Object.DestroyImmediate(go); }
            }
            Assert.Contains("sword (Swords): Freyja, Surtr, Loki", corto);
            Assert.Contains("  SwordPrueba3 (SwordPrueba3)\n  ... and 3 more (juramento_armas todo)", corto);
            Assert.DoesNotContain("SwordPrueba4", corto);
            Assert.Contains("throwing axe (Throwing): Thor, Loki\n  HachaArrojadiza", corto);
            Assert.Contains("  SwordPrueba6 (SwordPrueba6)", todo);
            Assert.DoesNotContain("more (juramento_armas todo)", todo);
        }
    }
}
