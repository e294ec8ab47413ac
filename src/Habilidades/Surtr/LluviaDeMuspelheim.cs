using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Surtr
{
    /// <summary>
    /// Lluvia de Muspelheim: tu ultimate. Unos segundos de furia y meteoros de fuego que
    /// caen cerca de los enemigos.
    /// </summary>
    public class LluviaDeMuspelheim : HabilidadSurtr
    {
        public override string Id => "surtr_lluvia";
        public override string Nombre => Habilidad.T("Lluvia de Muspelheim", "Rain of Muspelheim");
        public override string Descripcion =>
            Habilidad.T("Abres el cielo de Muspelheim: caen meteoros de fuego sobre los enemigos cercanos y la furia de Surtr te hace más fuerte.",
                        "You tear open the sky of Muspelheim: fiery meteors fall on nearby enemies and Surtr's fury makes you stronger.");
        public override RanuraHabilidad Ranura => RanuraHabilidad.Definitiva;
        public override float Cooldown => ConfigJuramento.CooldownDefinitivas.Value;
        public override float BloqueoFavor => ConfigJuramento.LluviaDuracion.Value;
        public override Sprite? Icono => Recursos.Icono("surtr_lluvia");

        public override string Detalles =>
            $"Daño: {N(ConfigJuramento.LluviaMultiplicador.Value)} × arma por meteoro · Uno cada {N(ConfigJuramento.LluviaIntervalo.Value)} s durante {N(ConfigJuramento.LluviaDuracion.Value)} s · Radio {N(ConfigJuramento.LluviaRadio.Value)} m · +{N(ConfigJuramento.FuriaBonus.Value * 100f)} % daño";

        // Esta habilidad no necesita ningún requisito más allá del juramento.
        public override string? MotivoNoUsable(Player jugador) => null;

        public override void Activar(Player jugador)
        {
            EstadosJuramento.AplicarAJugador(jugador, EstadosJuramento.FuriaDeSurtr, ConfigJuramento.LluviaDuracion.Value);
            EfectosRed.Reproducir("fx_GP_Activation", jugador.transform.position);
            EfectosRed.Reproducir("sfx_fader_firewall_start", jugador.transform.position);
            EfectosRed.Reproducir("sfx_fader_spawn_meteor_arrival", jugador.transform.position);
            Camara.Temblor(jugador.transform.position, 2f, 30f);
            Plugin.Instance.StartCoroutine(Lluvia(jugador));
        }

        /// <summary>Va soltando meteoros durante toda la duración, cayendo cerca de los enemigos.</summary>
        private static IEnumerator Lluvia(Player jugador)
        {
            // The end time is fixed at activation; changing the config later does not lengthen a
            // rain that is already running.
            float fin = Time.time + ConfigJuramento.LluviaDuracion.Value;
            // Alterna los turnos en los que cae además un meteoro "de adorno".
            bool turnoDecorativo = false;

            while (Time.time < fin && jugador != null && !jugador.IsDead())
            {
                // Center and radius are read again every tick, so the rain follows the player as
                // they move.
                var centro = jugador.transform.position;
                float radio = ConfigJuramento.LluviaRadio.Value;
                var enemigos = new List<Character>(Objetivos.EnemigosEnRadio(centro, radio));

                if (enemigos.Count > 0)
                {
                    // Un meteoro que sí quema cae sobre un enemigo al azar.
                    var objetivo = enemigos[Random.Range(0, enemigos.Count)];
                    Meteoro(jugador, objetivo.transform.position, Combate.DanioArma(jugador) * ConfigJuramento.LluviaMultiplicador.Value);
                }

                // En turnos alternos (o si no hay enemigos) cae otro sin daño en un punto al azar,
                // para que el cielo se vea lleno incluso cuando los enemigos están dispersos.
                turnoDecorativo = !turnoDecorativo;
                if (turnoDecorativo || enemigos.Count == 0)
                {
                    // Stays within 80 % of the radius, so a 10 m radius gives points up to 8 m
                    // away.
                    var offset = Random.insideUnitCircle * radio * 0.8f;
                    var puntoDecorativo = centro + new Vector3(offset.x, 0f, offset.y);
                    // Snaps the point to the ground so the meteor aims at the terrain, not at the
                    // player's height.
                    puntoDecorativo.y = Combate.AlturaSuelo(puntoDecorativo, centro.y);
                    Meteoro(jugador, puntoDecorativo, 0f);
                }

                // In Unity a zero interval still waits one frame, so the loop would drop meteors
                // every frame.
                yield return new WaitForSeconds(ConfigJuramento.LluviaIntervalo.Value);
            }
        }

        /// <summary>
        /// Un meteoro de verdad: lanzamos una bola de fuego real desde arriba, con trayectoria
        /// y velocidad propias (ver <see cref="BolaDeFuegoProyectil"/>), que estalla y quema a
        /// quien acierte.
        /// </summary>
        private static void Meteoro(Player jugador, Vector3 destino, float danio)
        {
            // Aparece 28 m por encima del destino, con un poco de desfase lateral para que
            // caiga escalonado y no todo a la vez.
            var desfase = Random.insideUnitCircle * 4f;
            // Start point is 28 m up, with up to 4 m of sideways offset. At 35 m/s it reaches the
            // target in about 0.8 s.
            var origen = destino + new Vector3(desfase.x, 28f, desfase.y);
            var direccion = (destino - origen).normalized;
            // Cae rápido, para que se note que es un meteoro.
            const float velocidad = 35f;

            // Siempre suena la caída.
            EfectosRed.Reproducir("sfx_fader_spawn_meteor_arrival", destino);

            // When no projectile can be launched, the impact effect still plays at the target.
            // Damage is applied instantly only for meteors with damage above 0; decorative ones
            // hurt no one either way.
            if (!BolaDeFuegoProyectil.Lanzar(jugador, origen, direccion * velocidad, danio, ConfigJuramento.LluviaRadioMeteoro.Value))
            {
                // Sin proyectil disponible (caso raro): al menos el impacto se queda donde iría.
                EfectosRed.Reproducir("fx_goblinking_meteor_hit", destino);
                if (danio > 0f)
                {
                    // Uses the same radius as the projectile's blast, so both paths hit the same
                    // area.
                    foreach (var enemigo in new List<Character>(Objetivos.EnemigosEnRadio(destino, ConfigJuramento.LluviaRadioMeteoro.Value)))
                    {
                        var alejarse = enemigo.transform.position - destino;
                        Combate.Golpe(jugador, enemigo, alejarse, 30f, hit => hit.m_damage.m_fire = danio);
                    }
                }
            }
        }
    }
}
