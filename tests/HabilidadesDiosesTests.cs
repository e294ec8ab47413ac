// The Surtr, Odin, Loki and Njord abilities, pressed as keys in the example's world.
using System;
using System.Linq;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using JuramentoDioses.Habilidades;
using JuramentoDioses.Habilidades.Loki;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each case builds a new world through Jurar, spawns creatures at (x, z) offsets from the
    /// player, presses Z, X or C and advances time with wait. It then reads health, positions and
    /// states. Full health is 600 for a Troll, 60 for a Greydwarf and 40 for a Greyling, as the
    /// asserts show.
    /// </summary>
    public class HabilidadesDiosesTests
    {
        /// <summary>A fresh world where the player has sworn to the god, holds the weapon and has every slot unlocked.</summary>
        private static Player Jurar(string dios, string arma) => Mundo.Jurar(dios, $"equip {arma}", "juramento_desbloquear");

        /// <summary>
        /// The invariant culture writes decimals like 1.5 with a dot. The creature just spawned is
        /// taken to be the last in Character.GetAllCharacters().
        /// </summary>
        private static Character Aparecer(string criatura, float x, float z)
        {
            Mundo.Correr(FormattableString.Invariant($"spawn {criatura} {x} {z}"));
            return Character.GetAllCharacters().Last();
        }

        /// <summary>
        /// Measures distance in the x-z plane only, so changes in height do not count.
        /// </summary>
        private static float Horizontal(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;

        /// <summary>
        /// Counts Loki's copies as skinned renderers whose parent is named JD_CopiaLoki.
        /// </summary>
        private static int Copias() => EngineLoop.FindObjects<SkinnedMeshRenderer>()
            .Count(r => r.transform.parent != null && r.transform.parent.name == "JD_CopiaLoki");

        private static bool Tiene(Character c, StatusEffect estado) => EstadosJuramento.Tiene(c, estado);

        // ---------------------------------------------------------------- Surtr

        [Fact]
        public void BolaDeFuegoQuemaAlPrimeroYASuAlrededor()
        {
            Jurar("surtr", "SwordIron");
            // The Troll at 6 m is struck first and the Greyling 1.5 m beside it is caught around
            // it. The Greydwarf, about 15 m away, keeps its full 60.
            Character troll = Aparecer("Troll", 0f, 6f), greyling = Aparecer("Greyling", 1.5f, 6.5f), lejos = Aparecer("Greydwarf", 6f, 14f);
            Mundo.Correr("key Z", "wait 1");
            Assert.True(troll.GetHealth() < 600f && greyling.GetHealth() < 40f);
            Assert.Equal(60f, lejos.GetHealth());
            // No status line may report an object that could not be created.
            Assert.DoesNotContain("could not be created", Mundo.Correr("status"));
        }

        [Fact]
        public void EmbestidaIgneaCruzaGolpeaEstallaYDejaEstela()
        {
            Player j = Jurar("surtr", "SwordIron");
            Character troll = Aparecer("Troll", 0f, 5f);
            float dano = Combate.DanioArma(j) * ConfigJuramento.EmbestidaMultiplicador.Value;
            Mundo.Correr("key X", "wait 0.4");
            // After 0.4 s the player stands at EmbestidaDistancia along z, to one decimal, past
            // the troll at 5 m.
            Assert.Equal(ConfigJuramento.EmbestidaDistancia.Value, j.transform.position.z, 1);
            float trasEmbestida = troll.GetHealth();
            // The dash hit and the blast at its end (half of it), and the trail's first burn.
            Assert.True(600f - trasEmbestida >= dano * 1.5f - 0.01f, $"{600f - trasEmbestida} < {dano * 1.5f}");
            Mundo.Correr("wait 3");
            // Three seconds later the trail has burned the troll again.
            Assert.True(troll.GetHealth() < trasEmbestida);
        }

        [Fact]
        public void LluviaDeMuspelheimDaFuriaYHaceCaerMeteoros()
        {
            Player j = Jurar("surtr", "SwordIron");
            Character troll = Aparecer("Troll", 0f, 8f);
            // Favor 100 is set before C. Three seconds later the player has Surtr's fury and the
            // troll has taken damage. The 13 s wait follows before the second cast.
            Mundo.Correr("juramento_favor 100", "key C", "wait 3");
            Assert.True(Tiene(j, EstadosJuramento.FuriaDeSurtr));
            Assert.True(troll.GetHealth() < 600f);
            Mundo.Correr("wait 13");

            // A game without any fireball item: the meteors fall as a plain hit where they land.
            ObjectDB juego = ObjectDB.instance;
            // The game's instance is kept aside because the new object becomes ObjectDB.instance,
            // as the restore in finally shows. The fireball items are removed from this new one.
            var sinBastones = new GameObject("ObjectDB", typeof(ObjectDB));
            try
            {
                ObjectDB.instance.m_items.RemoveAll(i => i.name.ToLowerInvariant().Contains("fireball"));
                float antes = troll.GetHealth();
                // juramento_cd clears the first cast's cooldown, and favor is refilled for the
                // second cast.
                Mundo.Correr("juramento_cd", "juramento_favor 100");
                string log = Mundo.Log("key C", "wait 1");
                Assert.Contains("No encuentro ningún proyectil de bola de fuego", log);
                Assert.True(troll.GetHealth() < antes);
                // No Projectile exists, so the damage came from the plain hit where the meteors
                // land.
                Assert.Empty(EngineLoop.FindObjects<Projectile>());
                Mundo.Correr("wait 15");
            }
            finally
            {
                ObjectDB.instance = juego;
                UnityEngine.Object.DestroyImmediate(sinBastones);
            }
        }

        // ---------------------------------------------------------------- Odin

        [Theory]
        [InlineData("Greydwarf", 0f)]
        [InlineData("Draugr", 1f)]
        public void ProyectilRunicoParaEnElPrimeroConEspirituSoloEnNoMuertos(string criatura, float espiritu)
        {
            Player j = Jurar("odin", "SpearBronze");
            Character primero = Aparecer(criatura, 0f, 5f), detras = Aparecer("Troll", 0f, 12f);
            float danio = Combate.DanioArma(j) * ConfigJuramento.ProyectilMultiplicador.Value;
            Mundo.Correr("key Z", "wait 1");
            // Expected damage is weapon damage times the projectile multiplier, raised by
            // OdinBonusEspiritual only when espiritu is 1 (Draugr). The Troll behind at 12 m keeps
            // 600, so the projectile stopped at the first creature.
            float esperado = danio * (1f + espiritu * ConfigJuramento.OdinBonusEspiritual.Value);
            Assert.Equal(primero.GetMaxHealth() - esperado, primero.GetHealth(), 2);
            Assert.Equal(600f, detras.GetHealth());
        }

        [Fact]
        public void GungnirAtraviesaYMarcaATodaLaLinea()
        {
            Jurar("odin", "SpearBronze");
            // Three targets lie roughly along z at 5, 12 and 19 m, and one stands 7 m off the
            // line. Only the three in line are hurt and marked.
            var linea = new[] { Aparecer("Greydwarf", 0f, 5f), Aparecer("Greydwarf", 0.5f, 12f), Aparecer("Draugr", 0f, 19f) };
            Character aparte = Aparecer("Greyling", 7f, 10f);
            Mundo.Correr("key X", "wait 1");
            foreach (Character c in linea)
                Assert.True(c.GetHealth() < c.GetMaxHealth() && Tiene(c, EstadosJuramento.Marcado), c.name);
            Assert.Equal(40f, aparte.GetHealth());
            Assert.False(Tiene(aparte, EstadosJuramento.Marcado));
            Assert.Contains("Marked", Mundo.Correr("status"));
        }

        [Fact]
        public void OcasoRunicoEncierraGolpeaYEstalla()
        {
            Jurar("odin", "SpearBronze");
            Character troll = Aparecer("Troll", 0f, 28f);
            // The centre lies OcasoAlcance ahead along z. After 6 s the troll, spawned 28 m out,
            // is held between 90% and 100% of the radius.
            var centro = new Vector3(0f, 0f, ConfigJuramento.OcasoAlcance.Value);
            float radio = ConfigJuramento.OcasoRadio.Value;
            Mundo.Correr("juramento_favor 100", "key C", "wait 6");
            // Walking at the player, it would have crossed the wall long ago.
            Assert.InRange(Horizontal(troll.transform.position, centro), radio * 0.9f, radio);
            float trasOleadas = troll.GetHealth();
            Assert.True(trasOleadas < 600f);
            // By 15.5 s after the cast a further hit has landed and the troll staggers. Five
            // seconds later it is more than 2 m outside the radius.
            Mundo.Correr("wait 9.5");
            Assert.True(troll.GetHealth() < trasOleadas);
            Assert.True(troll.IsStaggering());
            Mundo.Correr("wait 5");
            Assert.True(Horizontal(troll.transform.position, centro) > radio + 2f);
        }

        // ---------------------------------------------------------------- Loki

        [Fact]
        public void PasoSombrioApunalaPorLaEspaldaOSaltaSinEnemigo()
        {
            Player j = Jurar("loki", "KnifeFlint");
            Character cerca = Aparecer("Greydwarf", 0f, 6f), lejos = Aparecer("Greydwarf", 0f, 10f);
            Mundo.Correr("key Z");
            // Loki lands beyond the near Greydwarf's centre plus its radius, but short of the far
            // one. Only the near Greydwarf loses health, and the state carries the configured
            // bonus.
            Assert.True(j.transform.position.z > cerca.transform.position.z + cerca.GetRadius());
            Assert.True(j.transform.position.z < lejos.transform.position.z);
            Assert.True(cerca.GetHealth() < 60f);
            Assert.Equal(60f, lejos.GetHealth());
            Assert.True(Tiene(j, EstadosJuramento.GolpeSombrio));
            Assert.Equal(ConfigJuramento.GolpeSombrioBonus.Value, GolpeSombrio.Bonus);

            // In a second world with no enemy, the step lands at half of PasoAlcance straight
            // ahead, and the state is still given.
            j = Jurar("loki", "KnifeFlint");
            Mundo.Correr("key Z");
            Assert.Equal(new Vector3(0f, 0f, ConfigJuramento.PasoAlcance.Value * 0.5f), j.transform.position);
            Assert.True(Tiene(j, EstadosJuramento.GolpeSombrio));
        }

        [Fact]
        public void SenueloConfundeOcultaYEstallaEnVeneno()
        {
            Player j = Jurar("loki", "KnifeFlint");
            Character cerca = Aparecer("Greydwarf", 0f, 3f), lejos = Aparecer("Greyling", 0f, 8f);
            Renderer cuerpo = j.GetComponentInChildren<SkinnedMeshRenderer>();
            Material propio = cuerpo.sharedMaterials[0];
            // A new material is set as SombraLoki.MaterialSombra so the body's first material can
            // be compared by reference. The finally sets it back to null.
            SombraLoki.MaterialSombra = new Material();
            try
            {
                Mundo.Correr("key X");
                Assert.Equal(1, Copias());
                // Both enemies, at 3 and 8 m, are confused and the player is hidden, with no
                // damage dealt yet.
                Assert.True(Tiene(cerca, EstadosJuramento.Confundido) && Tiene(lejos, EstadosJuramento.Confundido));
                Assert.True(Tiene(j, EstadosJuramento.Oculto) && SE_JD_Oculto.EstaOculto(j));
                Assert.Equal(60f, cerca.GetHealth());
                // At 2.6 s the near Greydwarf has lost health, the Greyling at 8 m has not, no
                // copy remains and the body wears the shadow material. One second later hiding
                // ends and the original material is back.
                Mundo.Correr("wait 2.6");
                Assert.Same(SombraLoki.MaterialSombra, cuerpo.sharedMaterials[0]);
                Assert.True(cerca.GetHealth() < 60f);
                Assert.Equal(40f, lejos.GetHealth());
                Assert.Equal(0, Copias());
                Mundo.Correr("wait 1");
                Assert.False(SE_JD_Oculto.EstaOculto(j));
                Assert.Same(propio, cuerpo.sharedMaterials[0]);
            }
            finally { SombraLoki.MaterialSombra = null; }
        }

        [Fact]
        public void MilRostrosOcultaConCopiasConfundeYCargaElGolpe()
        {
            Player j = Jurar("loki", "KnifeFlint");
            Character troll = Aparecer("Troll", 0f, 3f);
            string antes = Mundo.Correr("juramento_favor 100", "key C", "status");
            Assert.Contains("Hidden", antes);
            Assert.Equal(ConfigJuramento.RostrosCopias.Value, Copias());
            Assert.Equal(ConfigJuramento.RostrosBonus.Value, GolpeSombrio.Bonus);
            // Waits two seconds past Confundido's own duration.
            Mundo.Correr($"wait {ConfigJuramento.DuracionConfundido.Value + 2f}");
            // Confused outlasts its own duration: the pulses renew it while Loki is hidden.
            Assert.True(Tiene(troll, EstadosJuramento.Confundido) && Tiene(j, EstadosJuramento.Oculto));
            // While confused, the troll has no target.
            Assert.Null(troll.GetComponent<MonsterAI>().GetTargetCreature());
            float vida = troll.GetHealth();
            string golpe = Mundo.Correr("attack", "status");
            float normal = j.GetCurrentWeapon().GetDamage().GetTotalDamage();
            // The attack deals the weapon's total damage scaled by 1 + RostrosBonus, and it ends
            // the hiding.
            Assert.Equal(normal * (1f + ConfigJuramento.RostrosBonus.Value), vida - troll.GetHealth(), 2);
            Assert.Contains("Shadow Strike! ×5", golpe);
            Assert.False(Tiene(j, EstadosJuramento.Oculto));
            // After RostrosDuracionCopias more seconds, no copy remains.
            Mundo.Correr($"wait {ConfigJuramento.RostrosDuracionCopias.Value}");
            Assert.Equal(0, Copias());
        }

        // ---------------------------------------------------------------- Njord

        [Fact]
        public void GeiserDeMareaBrotaTrasElAvisoYLanzaMojado()
        {
            Jurar("njord", "SpearBronze");
            Character greydwarf = Aparecer("Greydwarf", 0f, 8f);
            // At 0.2 s the geyser has not struck. By 1 s it has damaged and wetted the Greydwarf
            // and lifted it above 1 m.
            Mundo.Correr("key Z", "wait 0.2");
            Assert.Equal(60f, greydwarf.GetHealth());
            Mundo.Correr("wait 0.8");
            Assert.True(greydwarf.GetHealth() < 60f && Tiene(greydwarf, EstadosJuramento.Mojado));
            Assert.True(greydwarf.transform.position.y > 1f);
        }

        [Fact]
        public void OleadaArrollaEmpujaMojaYRompe()
        {
            Player j = Jurar("njord", "SpearBronze");
            Character cerca = Aparecer("Troll", 0f, 6f), alFinal = Aparecer("Troll", 0f, 26f);
            Mundo.Correr("key X");
            float mayorSalto = 0f;
            // Samples the near troll's z every 0.02 s for 0.8 s and keeps the largest single-step
            // move. A move over 1 m in one step shows a push rather than walking.
            for (int i = 0; i < 40; i++)
            {
                float z = cerca.transform.position.z;
                Mundo.Correr("wait 0.02");
                mayorSalto = Mathf.Max(mayorSalto, cerca.transform.position.z - z);
            }
            Assert.True(mayorSalto > 1f, $"pushed {mayorSalto} m");
            Mundo.Correr("wait 2");
            // Each troll takes the pass hit once: weapon damage times OleadaMultiplicador. The
            // troll at 26 m also takes weapon damage times OleadaRompiente.
            float arrollar = Combate.DanioArma(j) * ConfigJuramento.OleadaMultiplicador.Value;
            Assert.Equal(600f - arrollar, cerca.GetHealth(), 2);
            // The one still near the end is hit again when the wave breaks.
            Assert.Equal(600f - arrollar - Combate.DanioArma(j) * ConfigJuramento.OleadaRompiente.Value, alFinal.GetHealth(), 2);
            Assert.True(Tiene(cerca, EstadosJuramento.Mojado) && Tiene(alFinal, EstadosJuramento.Mojado));
        }

        [Fact]
        public void FuriaDelMarRemolinoEnTierraVientoEnBarco()
        {
            Jurar("njord", "SpearBronze");
            // Out of the troll's sight, so only the whirlpool moves it.
            Character troll = Aparecer("Troll", 6f, 31f);
            var centro = new Vector3(0f, 0f, ConfigJuramento.FuriaMarAlcance.Value);
            float distancia = Horizontal(troll.transform.position, centro);
            // One second after the cast, the troll is more than 2 m closer to the centre
            // FuriaMarAlcance ahead, and is hurt and wet. It is hurt again 3 s later. The weather
            // also reads ThunderStorm.
            string estado = Mundo.Correr("juramento_favor 100", "key C", "wait 1", "status");
            Assert.Contains("Weather: ThunderStorm", estado);
            Assert.True(Horizontal(troll.transform.position, centro) < distancia - 2f);
            float vida = troll.GetHealth();
            Assert.True(vida < 600f && Tiene(troll, EstadosJuramento.Mojado));
            Mundo.Correr("wait 3");
            Assert.True(troll.GetHealth() < vida);
            Mundo.Correr("wait 12");

            Player j = Jurar("njord", "SpearBronze");
            // On a ship the same key gives the player VientoFavor and speeds the ship up. After 10
            // s the ship reaches VientoVelocidadMaxima, which status shows as 12.0 m/s.
            Mundo.Correr("ship on", "juramento_favor 100", "key C", "wait 1");
            Assert.True(Tiene(j, EstadosJuramento.VientoFavor));
            Assert.True(j.GetStandingOnShip().GetSpeed() > 1f);
            Mundo.Correr("wait 10");
            Assert.Equal(ConfigJuramento.VientoVelocidadMaxima.Value, j.GetStandingOnShip().GetSpeed(), 0);
            Assert.Contains("Ship: speed 12.0 m/s", Mundo.Correr("status"));
        }
    }
}
