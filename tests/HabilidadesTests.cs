// Abilities used from the keys Z, X and C in the example, their gates, and the Thor,
// Skadi and Freyja abilities with their results on the creatures and players of the world.
using System.Linq;
using JuramentoDioses.Estados;
using JuramentoDioses.Habilidades;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test swears an oath through Jurar, drives the abilities with key lines, and then reads
    /// health, states, favour and stamina on the player and on the creatures it spawned.
    /// </summary>
    public class HabilidadesTests
    {
        /// <summary>A cleared world, the oath to that god sworn from the console (the Book closed), then the lines.</summary>
        private static Player Jurar(string dios, params string[] lineas)
        {
            // The status output is discarded here; the call only runs one more line before the
            // sworn player is returned.
            Player j = Mundo.Jurar(dios, lineas);
            Mundo.Correr("status");
            return j;
        }

        /// <summary>Presses the key, lets a second pass and returns the messages shown meanwhile.</summary>
        private static string Pulsar(string tecla)
        {
            // status comes last so its output holds the Messages section. Cutting at the last
            // "Messages:" keeps only what this press produced. If the marker were absent,
            // LastIndexOf gives -1 and Substring throws.
            string salida = Mundo.Correr($"key {tecla}", "wait 1", "status");
            return salida.Substring(salida.LastIndexOf("Messages:"));
        }

        /// <summary>
        /// Within one sworn world each test spawns one creature per prefab name, and C relies on
        /// that to pick it out.
        /// </summary>
        private static Character C(string prefab) => Mundo.Criatura(prefab);
        private static bool Tiene(Character c, StatusEffect estado) => EstadosJuramento.Tiene(c, estado);
        /// <summary>
        /// Any health below the maximum counts as hurt, so even a tiny hit passes.
        /// </summary>
        private static bool Herido(Character c) => c.GetHealth() < c.GetMaxHealth();

        [Fact]
        public void LasPuertasRechazanEnOrdenYElUsoGastaYSube()
        {
            // Stamina then reads 75, which is 25 spent from the full 100 that Freyja still has at
            // the end of the test.
            Player j = Jurar("thor", "equip MaceIron");
            // With no enemy within 25 m the use pays no favour, but spends stamina and raises Devotion.
            float devocion = Devocion.Nivel(j);
            Mundo.Correr("key Z");
            Assert.Equal(75f, j.GetStamina(), 1);
            Assert.Equal(0f, FavorDivino.Obtener(j));
            Assert.True(Devocion.Nivel(j) > devocion);
            // The cooldown has just started, so the time left sits just under its full 12 s.
            Assert.InRange(GestorHabilidades.CooldownRestante(RegistroHabilidades.Obtener(JuramentoDioses.Clases.ClaseDios.Thor, RanuraHabilidad.Primera)), 11.9f, 12f);

            // juramento_cd clears the cooldown. The Greyling at 20 m puts an enemy in range, so
            // this use pays 4 favour.
            Mundo.Correr("juramento_cd", "spawn Greyling 0 20", "wait 1");
            Mundo.Correr("key Z");
            Assert.Equal(4f, FavorDivino.Obtener(j));

            // Each pair of failing gates shows the earlier one: state before lock, lock before
            // favour, cooldown before weapon, favour before weapon, weapon before stamina.
            Mundo.Correr("ship on");
            Assert.Contains("You can't use abilities right now", Pulsar("X"));
            Mundo.Correr("ship off");
            // After ship off, X fails on its unlock. C fails on its own unlock before its favour,
            // although both are lacking.
            Assert.Contains("Thunder Charge: unlocked by defeating The Elder", Pulsar("X"));
            Assert.Contains("Wrath of Thor: unlocked by defeating Moder", Pulsar("C"));
            // The spear is not an accepted weapon, but Z is still cooling down, so the cooldown
            // message wins.
            Mundo.Correr("equip SpearBronze");
            Assert.Matches(@"Thunder Strike: \d+ s", Pulsar("Z"));
            // The dragon key unlocks C, which now fails on favour (4 of 100) before the wrong
            // spear is noticed.
            Mundo.Correr("globalkey defeated_dragon");
            Assert.Contains("Not enough Divine Favor (4/100)", Pulsar("C"));
            // With the cooldown cleared and stamina drained, the weapon message shows before
            // stamina. Re-equipping the mace leaves only stamina failing.
            Mundo.Correr("juramento_cd");
            j.UseStamina(100f);
            Assert.Contains("Thor requires you to wield", Pulsar("Z"));
            Mundo.Correr("equip MaceIron");
            Assert.Contains("Not enough stamina", Pulsar("Z"));

            // A lone sword lacks the shield Freyja needs. A refused use spends nothing, so stamina
            // stays at 100.
            j = Jurar("freyja", "equip SwordIron");
            Assert.Matches(@"Freyja requires you to wield: .* \+ shield", Pulsar("Z"));
            Assert.Equal(100f, j.GetStamina());
        }

        [Fact]
        public void GolpeTronanteElectrificaYDerribaEnSuRadio()
        {
            // The Greyling and Troll stand 3 m away on opposite sides, inside the radius. The
            // Greydwarf at 9 m is outside it. The Deer at 2 m is in reach but is not an enemy.
            Jurar("thor", "equip MaceIron", "spawn Greyling 0 3", "spawn Troll 0 -3", "spawn Greydwarf 0 9", "spawn Deer 2 0");
            Mundo.Correr("key Z");
            foreach (Character c in new[] { C("Greyling"), C("Troll") })
                Assert.True(Herido(c) && Tiene(c, EstadosJuramento.Electrificado) && c.IsStaggering(), c.name);
            // Out of reach, or no enemy.
            Assert.False(Herido(C("Greydwarf")) || Tiene(C("Greydwarf"), EstadosJuramento.Electrificado));
            Assert.False(Herido(C("Deer")));
        }

        [Fact]
        public void CargaTronanteLlevaAlJugadorGolpeaAlPasoYSaltaElRayo()
        {
            // The Elder's key unlocks X. The Greyling sits on the straight path along +z, and the
            // Troll stands off to the side at (5, 10).
            Player j = Jurar("thor", "equip MaceIron", "globalkey defeated_gdking", "spawn Greyling 0 4", "spawn Troll 5 10");
            Mundo.Correr("key X", "wait 0.6");
            // After 0.6 s the player has been carried to z ≈ 8, past the Greyling at z 4. From (0,
            // 8) the Troll is about 5.4 m away.
            Assert.Equal(8f, j.transform.position.z, 1);
            Character greyling = C("Greyling"), troll = C("Troll");
            Assert.True(Herido(greyling) && Tiene(greyling, EstadosJuramento.Electrificado));
            // The Troll was never on the path: the bolt jumped to it from the end of the charge.
            Assert.True(Herido(troll) && Tiene(troll, EstadosJuramento.Electrificado));
        }

        [Fact]
        public void IraDeThorTraeTormentaYRayosMientrasDura()
        {
            // Both keys unlock C, and favour is set to the full 100.
            Player j = Jurar("thor", "equip MaceIron", "globalkey defeated_gdking", "globalkey defeated_dragon", "juramento_favor 100", "spawn Troll 0 10");
            string salida = Mundo.Correr("key C", "status");
            Assert.Contains("Wrath of Thor 15.0s", salida);
            Assert.Contains("Weather: ThunderStorm", salida);
            Assert.Equal(0f, FavorDivino.Obtener(j));
            // Wrath gives 1.2 × base m_speed, and ModifyAttack scales a 10 slash hit to 12.
            Assert.Equal(j.m_speed * 1.2f, j.GetMoveSpeed(), 3);
            var hit = new HitData { m_damage = new HitData.DamageTypes { m_slash = 10f } };
            j.GetSEMan().ModifyAttack(Skills.SkillType.Clubs, ref hit);
            Assert.Equal(12f, hit.GetTotalDamage(), 3);

            // The Troll 10 m away is hit by bolts: it is hurt and electrified after 3 s, and it
            // has lost more by 8 s.
            Character troll = C("Troll");
            Mundo.Correr("wait 3");
            float tras3 = troll.GetHealth();
            Assert.True(tras3 < troll.GetMaxHealth() && Tiene(troll, EstadosJuramento.Electrificado));
            Mundo.Correr("wait 5");
            Assert.True(troll.GetHealth() < tras3);

            // Past its duration (and the favour lock): the weather is back and no bolt falls.
            Mundo.Correr("wait 8");
            // Health is sampled 16 s after the press and must stay the same through two more
            // seconds while the weather reads Clear.
            float alFinal = troll.GetHealth();
            Assert.Contains("Weather: Clear", Mundo.Correr("wait 2", "status"));
            Assert.Equal(alFinal, troll.GetHealth());
            Assert.False(Tiene(j, EstadosJuramento.IraDeThor));
        }

        [Fact]
        public void FlechaGlacialGastaUnaFlechaCongelaAlBlancoYRalentizaAlLado()
        {
            // With a bow but no arrows the use is refused at once.
            Player j = Jurar("skadi", "equip Bow");
            Assert.Contains("You need arrows", Pulsar("Z"));
            // The Greydwarf 10 m ahead is the target. The Greyling at (2, 11) is about 2.2 m from
            // it.
            Mundo.Correr("give ArrowWood 3", "spawn Greydwarf 0 10", "spawn Greyling 2 11", "key Z");
            // One arrow is spent per use: 3 become 2.
            Assert.Equal(2, j.GetAmmoItem().m_stack);
            Mundo.Correr("wait 1.5");
            // After 1.5 s the arrow has landed. The neighbour is only slowed, with no damage and
            // no freeze.
            Character blanco = C("Greydwarf"), vecino = C("Greyling");
            Assert.True(Herido(blanco) && Tiene(blanco, EstadosJuramento.Congelado));
            Assert.True(!Herido(vecino) && Tiene(vecino, EstadosJuramento.Ralentizado) && !Tiene(vecino, EstadosJuramento.Congelado));
            // Frozen, the target stands still once the arrow's push has died down.
            Vector3 quieto = blanco.transform.position;
            Mundo.Correr("wait 0.5");
            // Less than 5 cm of drift over half a second counts as standing still.
            Assert.True(Vector3.Distance(quieto, blanco.transform.position) < 0.05f);
        }

        [Fact]
        public void TrampasEsperanHastaQueLlegaUnEnemigoYNoPasanDelMaximo()
        {
            Player j = Jurar("skadi", "equip Bow", "give ArrowWood 5", "globalkey defeated_gdking");
            // Three traps, with a maximum of 2: the oldest is dropped.
            Mundo.Correr("key X", "juramento_cd", "key X", "juramento_cd", "key X", "wait 3", "spawn Troll 0 12", "wait 1");
            Character troll = C("Troll");
            // One second after spawning, the Troll is still unhurt.
            Assert.False(Herido(troll));
            Mundo.Correr("wait 3");
            // Each trap deals bow damage × TrampaMultiplicador. Losing exactly twice that amount
            // shows two traps remained and both fired.
            float porTrampa = Combate.DanioArco(j) * JuramentoDioses.Configuracion.ConfigJuramento.TrampaMultiplicador.Value;
            Assert.Equal(troll.GetMaxHealth() - 2 * porTrampa, troll.GetHealth(), 2);
            Assert.True(Tiene(troll, EstadosJuramento.Congelado));
        }

        [Fact]
        public void VentiscaRalentizaYLuegoCongela()
        {
            // The Greydwarf stands behind the player at z −8 and is still caught.
            Jurar("skadi", "equip Bow", "give ArrowWood 5", "globalkey defeated_gdking", "globalkey defeated_dragon", "juramento_favor 100", "spawn Greydwarf 0 -8");
            string salida = Mundo.Correr("key C", "wait 1", "status");
            Assert.Contains("Weather: SnowStorm", salida);
            Character enano = C("Greydwarf");
            // After 1 s it is hurt and slowed but not frozen; another 2.5 s turns the slow into a
            // freeze.
            Assert.True(Herido(enano) && Tiene(enano, EstadosJuramento.Ralentizado) && !Tiene(enano, EstadosJuramento.Congelado));
            Mundo.Correr("wait 2.5");
            Assert.True(Tiene(enano, EstadosJuramento.Congelado));
            // Fourteen more seconds bring the weather back to Clear.
            Assert.Contains("Weather: Clear", Mundo.Correr("wait 14", "status"));
        }

        [Fact]
        public void LuzDeFreyjaCuraEInspiraALosAliadosYQuemaALosEnemigos()
        {
            // An ally 4 m ahead and a Greyling 3 m to the side. Both players start hurt so the
            // healing can be measured.
            Player j = Jurar("freyja", "equip SwordIron", "equip ShieldWood", "ally 0 4", "spawn Greyling 3 0");
            Player aliado = Player.GetAllPlayers().Single(p => p != j);
            aliado.SetHealth(40f);
            j.SetHealth(50f);
            Mundo.Correr("key Z");
            // Each player is healed by 20: the ally goes 40 → 60 and the caster 50 → 70.
            Assert.Equal(60f, aliado.GetHealth(), 2);
            Assert.Equal(70f, j.GetHealth(), 2);
            foreach (Player p in new[] { j, aliado })
                Assert.True(Tiene(p, EstadosJuramento.LuzRegeneracion) && Tiene(p, EstadosJuramento.LuzInspiradora));
            Assert.True(Herido(C("Greyling")) && C("Greyling").IsStaggering());
            // FavorPorApoyo for the one ally, FavorPorUsoHabilidad for the enemy near.
            Assert.Equal(9f, FavorDivino.Obtener(j));
            Mundo.Correr("wait 2.1");
            // Regeneration adds 4 over the 2.1 s wait: 60 → 64.
            Assert.Equal(64f, aliado.GetHealth(), 2);
        }

        [Fact]
        public void EgidaProtegeAlApuntadoOASiMismaAbsorbeDevuelveYEstalla()
        {
            // Allies stand at (0, 5), straight ahead, and at (6, 0), to the side. The Troll at (1,
            // 2) is the source of the hurt lines.
            Player j = Jurar("freyja", "equip SwordIron", "equip ShieldWood", "globalkey defeated_gdking", "ally 0 5", "ally 6 0", "spawn Troll 1 2");
            // The allies are told apart by position: z above 1 means ahead, x above 1 means to the
            // side.
            Player delante = Player.GetAllPlayers().Single(p => p.transform.position.z > 1f), lado = Player.GetAllPlayers().Single(p => p.transform.position.x > 1f);
            Assert.Contains("Aegis on " + delante.GetPlayerName(), Pulsar("X"));
            Assert.True(Tiene(delante, EstadosJuramento.Egida) && !Tiene(lado, EstadosJuramento.Egida) && !Tiene(j, EstadosJuramento.Egida));

            // No ally in front: she shields herself. The shield holds 25 % of her health.
            Object.DestroyImmediate(delante.gameObject);
            // Once the front ally is destroyed no ally is ahead, so after a cooldown reset X
            // shields the caster.
            Mundo.Correr("juramento_cd", "key X");
            Assert.True(Tiene(j, EstadosJuramento.Egida));
            Character troll = C("Troll");
            // The first 15 is absorbed in full, leaving health at 100, and the Troll takes back 30
            // % of it: 4.5.
            Mundo.Correr("hurt 15");
            Assert.Equal(100f, j.GetHealth());
            Assert.Equal(600f - 15f * 0.3f, troll.GetHealth(), 2);
            // The second 15 exceeds the 10 left in the shield, so 5 reaches her health (100 → 95).
            Mundo.Correr("hurt 15");
            Assert.Equal(95f, j.GetHealth(), 2);
            // Broken: it bursts with half of the 25 absorbed, and is gone.
            Assert.Equal(600f - 4.5f - 12.5f, troll.GetHealth(), 2);
            // With the shield gone, a 10 hit lands in full: 95 → 85.
            Mundo.Correr("wait 0.1", "hurt 10");
            Assert.False(Tiene(j, EstadosJuramento.Egida));
            Assert.Equal(85f, j.GetHealth(), 2);
        }

        [Fact]
        public void BendicionMantieneLaVidaRegeneraYQuemaConNovaYPulsos()
        {
            Player j = Jurar("freyja", "equip SwordIron", "equip ShieldWood", "globalkey defeated_gdking", "globalkey defeated_dragon",
                "juramento_favor 100", "ally 0 5", "spawn Troll 2 2");
            Player aliado = Player.GetAllPlayers().Single(p => p != j);
            // Health starts at 60 so the floor kept during the effect can be seen.
            j.SetHealth(60f);
            Mundo.Correr("key C");
            Assert.True(Tiene(j, EstadosJuramento.Bendicion) && Tiene(aliado, EstadosJuramento.Bendicion));
            Character troll = C("Troll");
            float trasNova = troll.GetHealth();
            Assert.True(trasNova < troll.GetMaxHealth() && troll.IsStaggering());
            // A 40 hit leaves health at 60: it can't drop while blessed.
            Mundo.Correr("hurt 40");
            Assert.Equal(60f, j.GetHealth(), 2);
            Mundo.Correr("wait 2.1");
            // Regeneration lifts health above 60, and the pulses keep hurting the Troll below its
            // post-nova health.
            Assert.True(j.GetHealth() > 60f);
            Assert.True(troll.GetHealth() < trasNova);
            // Once it is over, hits hurt again.
            Mundo.Correr("wait 15", "hurt 10");
            Assert.False(Tiene(j, EstadosJuramento.Bendicion));
            Assert.Equal(90f, j.GetHealth(), 2);
        }

        [Fact]
        public void RepresaliaDestellaAlBloquearSoloComoFreyjaYConEnfriamiento()
        {
            // As Thor, blocking next to a Greyling hurts nothing.
            Jurar("thor", "equip MaceIron", "equip ShieldWood", "spawn Greyling 0 2");
            Mundo.Correr("block");
            Assert.False(Herido(C("Greyling")));

            // The Greyling at 2 m and the Troll at 2.5 m are caught; the Greydwarf 8 m behind is
            // not.
            Jurar("freyja", "equip SwordIron", "equip ShieldWood", "spawn Greyling 0 2", "spawn Troll 2.5 0", "spawn Greydwarf 0 -8");
            Mundo.Correr("block");
            Character greyling = C("Greyling"), troll = C("Troll");
            Assert.True(Herido(greyling) && Herido(troll) && !Herido(C("Greydwarf")));
            float vida = troll.GetHealth();
            // A second block 1 s later falls inside the cooldown, so the Troll's health is
            // unchanged.
            Mundo.Correr("wait 1", "block");
            Assert.Equal(vida, troll.GetHealth());
        }
    }
}
