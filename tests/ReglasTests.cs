// Divine Favor, Devotion, the element combos, what the states do, and no damage
// between players, through lines typed into the example host and the world they leave.
using System.Linq;
using BepInEx.Configuration;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Estados;
using JuramentoDioses.Habilidades;
using UnityEngine;
using Xunit;
using static Tests.Mundo;

namespace Tests
{
    /// <summary>
    /// Each test drives the example host with typed lines and checks favour, devotion, health,
    /// states and AI targets in the world they leave.
    /// </summary>
    public class ReglasTests
    {
        private static float Favor => FavorDivino.Obtener(Jugador);

        /// <summary>Runs the action with the config entry set to the value, then puts it back.</summary>
        private static void Con<T>(ConfigEntry<T> entrada, T valor, System.Action accion)
        {
            // The value is restored in finally, so a failing assert inside the action can't leave
            // the setting changed for later tests.
            T antes = entrada.Value;
            entrada.Value = valor;
            try { accion(); }
            finally { entrada.Value = antes; }
        }

        private static float Danio(Character c, System.Action golpe)
        {
            // Returns the health lost across the action: positive means damage, 0 means none.
            float antes = c.GetHealth();
            golpe();
            return antes - c.GetHealth();
        }

        // ---- Divine Favor ----

        [Fact]
        public void FavorSubeAlGolpearBloquearRematarYUsarHabilidadesYSeVaciaAlMorir()
        {
            Jurar("ninguna");
            // With no oath, attacking and blocking pay nothing.
            Correr("equip MaceIron", "spawn Troll 0 2", "attack", "block");
            Assert.Equal(0f, Favor);
            // As Thor, an attack pays 2, a block 2 (to 4), and Z 4 (to 8).
            Correr("juramento_clase thor", "key Escape", "wait 1", "attack");
            Assert.Equal(2f, Favor);
            Correr("block");
            Assert.Equal(4f, Favor);
            Correr("key Z");
            Assert.Equal(8f, Favor);
            Correr("spawn Greyling 0 1", "attack");
            Assert.True(Criatura("Greyling").IsDead());
            // The killing attack pays 2 for the hit plus 5 for the kill: 8 → 15.
            Assert.Contains("JuramentoDioses.Favor=15", Correr("status"));
            Correr("hurt 200");
            Assert.Contains("JuramentoDioses.Favor=0", Correr("status"));
        }

        [Fact]
        public void FavorDeHabilidadesUnaVezPorSegundoYEnemigoYSoloConEnemigosCerca()
        {
            Jurar("thor");
            // With no enemy near, Z pays nothing, and the two blocks 0.2 s apart pay 2 only once.
            Correr("equip MaceIron", "key Z", "juramento_cd", "block", "wait 0.2", "block");
            Assert.Equal(2f, Favor);
            Con(ConfigJuramento.FavorPorGolpeHabilidad, 3f, () =>
            {
                Correr("spawn Troll 0 2", "spawn Troll 1.5 2", "juramento_cd", "key Z");
                // Against two Trolls, Z pays 4 for the use plus 3 per enemy hit: 2 + 4 + 6 = 12.
                Assert.Equal(2f + 4f + 2 * 3f, Favor);
                Correr("juramento_cd", "key Z");
                // Within the same second the per-enemy pay is withheld, so only 4 is added, giving
                // 16.
                Assert.Equal(12f + 4f, Favor);
                Correr("wait 1.1", "juramento_cd", "key Z");
                // After 1.1 s both enemies pay again: 16 + 4 + 6 = 26.
                Assert.Equal(16f + 4f + 2 * 3f, Favor);
            });
            // A hit that looks lethal but leaves the enemy alive (spirit on the living) pays the kill once.
            var espiritu = new HitData { m_damage = new HitData.DamageTypes { m_spirit = 1000f } };
            espiritu.SetAttacker(Jugador);
            Criatura("Troll").Damage(espiritu.Clone());
            Criatura("Troll").Damage(espiritu.Clone());
            // Each spirit hit pays 2 and the kill's 5 is paid once: 26 + 2 + 5 + 2 = 35.
            Assert.Equal(26f + 2f + 5f + 2f, Favor);
        }

        [Fact]
        public void LaDefinitivaVaciaElFavorLoBloqueaUnTiempoYElCambioDeClaseLoVacia()
        {
            Player j = Jurar("thor");
            float nivel = Devocion.Nivel(j);
            Con(ConfigJuramento.DuracionDefinitivas, 3f, () =>
            {
                // The ultimate runs with its duration set to 3 s.
                Correr("equip MaceIron", "spawn Troll 0 2", "globalkey defeated_dragon", "juramento_favor 100", "key C");
                Assert.Equal(0f, Favor);
                // The ultimate raises Devotion by 6, three times what Z adds.
                Assert.Equal(nivel + 6f, Devocion.Nivel(j), 3);
                // Nothing pays while the lock lasts. It is still on 4.5 s after the press, past
                // the 3 s effect, and over by 5.1 s, when the attack pays 2.
                Correr("attack", "wait 1", "block", "juramento_cd", "key Z", "wait 3.5", "attack");
                Assert.Equal(0f, Favor);
                Correr("wait 0.6", "attack");
                Assert.Equal(2f, Favor);
            });
            // Changing class empties favour.
            Correr("juramento_clase loki");
            Assert.Equal(0f, Favor);
        }

        // ---- Devotion ----

        [Fact]
        public void DevocionSubeConCadaUsoYEscalaElDanioDeLasHabilidades()
        {
            Player j = Jurar("thor");
            float nivel = Devocion.Nivel(j);
            Correr("equip MaceIron", "spawn Troll 0 2");
            // The damage is measured from the first use, at the level read before it.
            float danio = Danio(Criatura("Troll"), () => Correr("key Z"));
            Assert.Contains($"Devotion {nivel + 2f:0.#}", Correr("status"));
            // The mace base of 60 is taken × DanioGlobal × GolpeMultiplicador, then scaled
            // linearly from ×0.75 at level 0 to ×1.5 at 100; e.g. level 50 gives ×1.125.
            float baseArma = 60f * ConfigJuramento.DanioGlobal.Value * ConfigJuramento.GolpeMultiplicador.Value;
            Assert.Equal(baseArma * Mathf.Lerp(0.75f, 1.5f, nivel / 100f), danio, 2);
            // Setting both minimum and maximum to 2 pins the scale at ×2 whatever the level.
            Con(ConfigJuramento.DevocionMinimo, 2f, () => Con(ConfigJuramento.DevocionMaximo, 2f, () =>
                Assert.Equal(baseArma * 2f, Danio(Criatura("Troll"), () => Correr("juramento_cd", "key Z")), 2)));
            // With DevocionPorHabilidad 0 the third use adds nothing, so the total rise stays at 4
            // from the first two uses.
            Con(ConfigJuramento.DevocionPorHabilidad, 0f, () => Correr("juramento_cd", "key Z"));
            Assert.Equal(nivel + 4f, Devocion.Nivel(j), 3);
        }

        // ---- Element combos ----

        [Fact]
        public void ElectrificadoYCongeladoEstallanEnArea()
        {
            Jurar("ninguna");
            Correr("spawn Troll 0 2", "spawn Greydwarf 0 6", "juramento_estado electrificado 3", "juramento_estado congelado 3");
            string estado = Correr("status");
            Assert.Contains("Troll#", estado);
            // Electrified plus Frozen burst on the Troll: it loses 60 of 600, is staggered, and
            // both states are consumed. The Greydwarf 4 m away is also hurt.
            Assert.Matches(@"Troll#\d+: health 540/600 staggered, states \[\]", estado);
            Assert.True(Criatura("Greydwarf").GetHealth() < 60f);
        }

        [Fact]
        public void CombosRespetanSuEnfriamientoYLosJefes()
        {
            Jurar("ninguna");
            Correr("spawn Troll 0 2", "spawn Eikthyr 0 10");
            Character troll = Criatura("Troll"), jefe = Criatura("Eikthyr");
            void Poner(Character c, params StatusEffect[] estados) { foreach (var e in estados) EstadosJuramento.Aplicar(c, e); }
            bool Tiene(Character c, StatusEffect e) => EstadosJuramento.Tiene(c, e);

            // Estallido: once per enemy within its cooldown; on a boss a quarter of the share, at least the minimum.
            Poner(troll, EstadosJuramento.Electrificado, EstadosJuramento.Congelado);
            Assert.Equal(60f, 600f - troll.GetHealth());
            // A second pair inside the cooldown deals nothing, and both states stay on the Troll.
            Assert.Equal(0f, Danio(troll, () => Poner(troll, EstadosJuramento.Electrificado, EstadosJuramento.Congelado)));
            Assert.True(Tiene(troll, EstadosJuramento.Electrificado) && Tiene(troll, EstadosJuramento.Congelado));
            // The boss takes 30 and is not staggered.
            Assert.Equal(30f, Danio(jefe, () => Poner(jefe, EstadosJuramento.Electrificado, EstadosJuramento.Congelado)));
            Assert.False(jefe.IsStaggering());

            // Descarga: Wet + Electrified consumes Wet, with its own cooldown per enemy.
            Correr("wait 5.1");
            // After 5.1 s the Troll, still electrified, takes 30 from Descarga and loses Wet. Wet
            // applied again stays while that cooldown runs.
            Assert.Equal(30f, Danio(troll, () => Poner(troll, EstadosJuramento.Electrificado, EstadosJuramento.Mojado)));
            Assert.False(Tiene(troll, EstadosJuramento.Mojado));
            Poner(troll, EstadosJuramento.Mojado);
            Assert.True(Tiene(troll, EstadosJuramento.Mojado));

            // Wet + Slowed freezes at once, but not a boss.
            Correr("wait 5.1");
            EstadosJuramento.Quitar(troll, EstadosJuramento.Electrificado);
            EstadosJuramento.Quitar(troll, EstadosJuramento.Congelado);
            // With the other states removed, Slowed on a wet Troll freezes it at once and consumes
            // Wet; the boss keeps Wet and is not frozen.
            Poner(troll, EstadosJuramento.Ralentizado);
            Assert.True(Tiene(troll, EstadosJuramento.Congelado) && !Tiene(troll, EstadosJuramento.Mojado));
            Poner(jefe, EstadosJuramento.Mojado, EstadosJuramento.Ralentizado);
            Assert.True(Tiene(jefe, EstadosJuramento.Mojado) && !Tiene(jefe, EstadosJuramento.Congelado));
        }

        // ---- What the states do ----

        [Fact]
        public void ConfundidoYOcultoHacenPerderElObjetivoSalvoAlJefe()
        {
            Jurar("loki");
            // X hides the player and confuses the nearby Greydwarf, which drops its target
            // ("target -"); Eikthyr keeps the player as its target.
            Correr("globalkey defeated_gdking", "equip KnifeFlint", "spawn Greydwarf 3 3", "spawn Eikthyr -3 3", "wait 1", "key X", "wait 0.5");
            string estado = Correr("status");
            Assert.Matches(@"states \[Hidden [\d.]+s\]", estado);
            Assert.Matches(@"Greydwarf#\d+: .*states \[Confused [\d.]+s\].*target -", estado);
            Assert.Matches(@"Eikthyr#\d+: .*target Viking", estado);
        }

        [Fact]
        public void CongeladoYConfundidoParanLaIAPeroNoLaDeLosJefes()
        {
            Jurar("ninguna");
            // congelado is applied after the Greydwarf and Eikthyr spawn but before the Greyling,
            // so only the first two are given the freeze.
            Correr("spawn Greydwarf 0 8", "spawn Eikthyr 4 8", "juramento_estado congelado 20", "spawn Greyling -4 8", "wait 1");
            MonsterAI Ia(string n) => Criatura(n).GetComponent<MonsterAI>();
            Assert.Null(Ia("Greydwarf").GetTargetCreature());
            // The frozen Greydwarf has no target and hasn't moved from z 8. Eikthyr still targets
            // the player. The unfrozen Greyling has walked toward the player.
            Assert.Equal(8f, Criatura("Greydwarf").transform.position.z, 3);
            Assert.Equal(Jugador, Ia("Eikthyr").GetTargetCreature());
            Assert.True(Criatura("Greyling").transform.position.z < 7f);
            EstadosJuramento.Aplicar(Criatura("Greyling"), EstadosJuramento.Confundido);
            EstadosJuramento.Aplicar(Criatura("Eikthyr"), EstadosJuramento.Confundido);
            Correr("wait 0.1");
            Assert.Null(Ia("Greyling").GetTargetCreature());
            Assert.Equal(Jugador, Ia("Eikthyr").GetTargetCreature());
        }

        [Fact]
        public void OcultoEscondeDeTodosSalvoDeLosJefesSiLaOpcionLoDice()
        {
            Player j = Jurar("ninguna");
            Correr("spawn Greydwarf 0 6", "spawn Eikthyr 3 6");
            EstadosJuramento.AplicarAJugador(j, EstadosJuramento.Oculto, 5f);
            Correr("wait 0.1");
            // Hidden drops the Greydwarf's target. Eikthyr keeps the player while JefesVenOcultos
            // is on and loses them when it is off.
            Assert.Null(Criatura("Greydwarf").GetComponent<MonsterAI>().GetTargetCreature());
            Assert.Equal(j, Criatura("Eikthyr").GetComponent<MonsterAI>().GetTargetCreature());
            Con(ConfigJuramento.JefesVenOcultos, false, () =>
            {
                Correr("wait 0.1");
                Assert.Null(Criatura("Eikthyr").GetComponent<MonsterAI>().GetTargetCreature());
            });
        }

        [Fact]
        public void LosEstadosCambianVelocidadYDanio()
        {
            Player j = Jurar("ninguna");
            Correr("equip MaceIron", "spawn Troll 0 2", "spawn Eikthyr 0 30");
            Character troll = Criatura("Troll"), jefe = Criatura("Eikthyr");
            float Velocidad(Character c, StatusEffect e)
            {
                // All effects are cleared first so only the given state counts. The result is the
                // ratio to base m_speed.
                c.GetSEMan().RemoveAllStatusEffects();
                if (e != null) EstadosJuramento.Aplicar(c, e);
                return c.GetMoveSpeed() / c.m_speed;
            }
            // Slowed gives 0.6 (0.8 on a boss); Frozen gives 0 (0.7 on a boss).
            Assert.Equal(0.6f, Velocidad(troll, EstadosJuramento.Ralentizado), 3);
            Assert.Equal(0.8f, Velocidad(jefe, EstadosJuramento.Ralentizado), 3);
            Assert.Equal(0f, Velocidad(troll, EstadosJuramento.Congelado), 3);
            Assert.Equal(0.7f, Velocidad(jefe, EstadosJuramento.Congelado), 3);

            // Marked: players' hits do more, less on a boss; Wrath and Fury: the player moves and hits harder.
            troll.GetSEMan().RemoveAllStatusEffects();
            Assert.Equal(60f, Danio(troll, () => Correr("attack")), 3);
            EstadosJuramento.Aplicar(troll, EstadosJuramento.Marcado);
            // Marked multiplies a player's 60 hit by 1.35.
            Assert.Equal(60f * 1.35f, Danio(troll, () => Correr("attack")), 3);
            EstadosJuramento.AplicarAJugador(j, EstadosJuramento.IraDeThor, 5f);
            // Wrath stacks multiplicatively: 60 × 1.35 × 1.2 = 97.2.
            Assert.Equal(60f * 1.35f * 1.2f, Danio(troll, () => Correr("attack")), 3);
            Assert.Equal(1.2f, Velocidad(j, EstadosJuramento.IraDeThor), 3);
            EstadosJuramento.Quitar(troll, EstadosJuramento.Marcado);
            Assert.Equal(60f * 1.2f, Danio(troll, () => Correr("attack")), 3);
            // This call clears the player's effects and applies only Fury, so the 1.2 in the boss
            // hit below comes from Fury.
            Assert.Equal(1.1f, Velocidad(j, EstadosJuramento.FuriaDeSurtr), 3);
            Object.DestroyImmediate(troll.gameObject);
            // The Troll is removed and the boss moved 2 m ahead so the attack lands on it.
            jefe.transform.position = new Vector3(0f, 0f, 2f);
            EstadosJuramento.Aplicar(jefe, EstadosJuramento.Marcado);
            // On a boss, Marked's 0.35 bonus is scaled by JefesBonusDanio; e.g. 0.5 gives 60 × 1.2
            // × 1.175.
            Assert.Equal(60f * 1.2f * (1f + 0.35f * ConfigJuramento.JefesBonusDanio.Value), Danio(jefe, () => Correr("attack")), 3);
        }

        [Fact]
        public void BendicionImpideQueBajeLaVida()
        {
            Player j = Jurar("ninguna");
            Correr("spawn Troll 0 2", "hurt 30");
            Assert.Equal(70f, j.GetHealth());
            EstadosJuramento.AplicarAJugador(j, EstadosJuramento.Bendicion, 5f);
            // While blessed, the hit and the SetHealth to 10 both leave 70, but healing still
            // raises it to 80.
            Correr("hurt 50");
            j.SetHealth(10f);
            Assert.Equal(70f, j.GetHealth());
            j.Heal(10f);
            Assert.Equal(80f, j.GetHealth());
        }

        // ---- No damage between players ----

        [Fact]
        public void ElGolpeDeUnAliadoConElPvpApagadoNoHaceNada()
        {
            Player j = Jurar("ninguna");
            Correr("ally 0 2", "hurt 10 ally");
            // With PvP off, the ally's 10 hit does nothing; once it is on, it takes 10.
            Assert.Contains("health 100/100", Correr("status"));
            Correr("pvp on", "hurt 10 ally");
            Assert.Contains("health 90/100", Correr("status"));
        }

        [Theory]
        [InlineData(true, false, true, false)]
        [InlineData(false, true, true, false)]
        [InlineData(true, true, true, true)]
        [InlineData(false, false, false, true)]
        public void ElDanioEntreJugadoresPideElPvpDeAmbos(bool pvpJugador, bool pvpAliado, bool opcion, bool hiere)
        {
            Player j = Jurar("ninguna");
            Con(ConfigJuramento.SinDanioEntreJugadores, opcion, () =>
            {
                Correr("equip AxeBronze", "ally 0 2", "spawn Greydwarf 3 0", pvpJugador ? "pvp on" : "pvp off");
                // The ally is picked as the last player other than j.
                Player aliado = Player.GetAllPlayers().Last(p => p != j);
                aliado.SetPVP(pvpAliado);
                // Damage flows between players only when both have PvP on or the option is off,
                // and this holds in both directions.
                Assert.Equal(hiere, Danio(aliado, () => Correr("attack")) > 0f);
                Assert.Equal(hiere, Danio(j, () => Correr("hurt 10 ally")) > 0f);
                // A plain hurt line always lands in full.
                Assert.Equal(10f, Danio(j, () => Correr("hurt 10")));
                var propio = new HitData { m_damage = new HitData.DamageTypes { m_blunt = 10f } };
                propio.SetAttacker(j);
                // A hit whose attacker is the player herself is blocked only when the option is
                // on.
                Assert.Equal(!opcion, Danio(j, () => j.Damage(propio)) > 0f);
            });
        }
    }
}
