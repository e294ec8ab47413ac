/*
 * Runs a timed fire charge. Activar fixes the look direction and hands it to a coroutine, which
 * moves the player along a precomputed path one physics step at a time, drops trail points, and
 * hits each enemy it passes once. When the charge ends, the coroutine sets off a half-damage
 * explosion at the stopping point. It then burns enemies near the recorded trail points every half
 * second until the trail duration runs out. All per-charge state (hit set, trail points, position)
 * lives inside the coroutine, so overlapping charges do not share it.
 */
using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Surtr
{
    /// <summary>
    /// Embestida Ígnea: te lanzas envuelto en llamas. Quien atraviesas se quema y deja una
    /// estela de fuego; al terminar estalla y esparce más.
    /// </summary>
    public class EmbestidaIgnea : HabilidadSurtr
    {
        public override string Id => "surtr_embestida_ignea";
        public override string Nombre => Habilidad.T("Embestida Ígnea", "Blazing Charge");
        public override string Descripcion =>
            Habilidad.T("Embistes envuelto en llamas: quemas a quien atraviesas, dejas una estela de fuego y explotas al final.",
                        "You charge wrapped in flames: you burn everyone you pass through, leave a trail of fire and explode at the end.");
        public override RanuraHabilidad Ranura => RanuraHabilidad.Segunda;
        public override float Cooldown => ConfigJuramento.EmbestidaCooldown.Value;
        public override float CosteEstamina => ConfigJuramento.EmbestidaCoste.Value;
        public override Sprite? Icono => Recursos.Icono("surtr_embestida");

        public override string Detalles =>
            $"Daño: {N(ConfigJuramento.EmbestidaMultiplicador.Value)} × arma (fuego) · {N(ConfigJuramento.EmbestidaDistancia.Value)} m · Estela {N(ConfigJuramento.EmbestidaDuracionEstela.Value)} s · Explosión final {N(ConfigJuramento.EmbestidaRadioExplosion.Value)} m";

        public override void Activar(Player jugador)
        {
            var dir = Combate.DireccionMirada(jugador);
            jugador.SetLookDir(dir);
            Plugin.Instance.StartCoroutine(Embestida(jugador, dir));
        }

        private static IEnumerator Embestida(Player jugador, Vector3 dir)
        {
            var cuerpo = Combate.Cuerpo(jugador);
            var origen = jugador.transform.position;
            var orientacion = Quaternion.LookRotation(dir);
            float distancia = ConfigJuramento.EmbestidaDistancia.Value;
            // The 0.05 s floor keeps t / duracion from dividing by zero and guarantees a few
            // steps: a configured 0 becomes 0.05 s, which is three steps at a 0.02 s fixed delta.
            float duracion = Mathf.Max(0.05f, ConfigJuramento.EmbestidaDuracion.Value);
            // Charge damage is taken once here, so changing weapons mid-charge does not alter it;
            // the trail damage below is recomputed on every tick instead.
            float dano = Combate.DanioArma(jugador) * ConfigJuramento.EmbestidaMultiplicador.Value;
            var trayecto = Combate.Trayecto(origen, dir, distancia, 0.5f, 1.1f);

            EfectosRed.Reproducir("sfx_fader_firewall_start", origen);
            EfectosRed.Reproducir("fx_fenring_burning_hand", origen + Vector3.up);
            Camara.Temblor(origen, 0.6f, 20f);

            var golpeados = new HashSet<Character>();
            var estela = new List<Vector3>();
            float t = 0f;
            float siguienteEstela = 0f;
            var posicion = origen;
            while (t < duracion && jugador != null && !jugador.IsDead())
            {
                t += Time.fixedDeltaTime;
                // The path is sampled by elapsed fraction; for example, a 0.4 s charge with a 0.02
                // s fixed delta advances 0.05 of the path per step over 20 steps.
                posicion = Combate.PuntoDeTrayecto(trayecto, t / duracion);

                if (cuerpo != null)
                {
                    cuerpo.position = posicion;
                    cuerpo.rotation = orientacion;
                    // Velocity is zeroed each step so physics adds no motion on top of the
                    // position written directly.
                    cuerpo.linearVelocity = Vector3.zero;
                }
                else
                {
                    // Without a rigidbody, the transform is moved instead.
                    jugador.transform.position = posicion;
                }
                jugador.transform.rotation = orientacion;

                // La estela de fuego se va dejando cada poco.
                if (t >= siguienteEstela)
                {
                    // A trail point is recorded about every 0.07 s of charge, which gives roughly
                    // five points for a 0.4 s charge; these points are reused later for the
                    // burning phase.
                    siguienteEstela = t + 0.07f;
                    estela.Add(posicion);
                    EfectosRed.Reproducir("fx_fenring_flames", posicion, Quaternion.identity, 1f,
                        ConfigJuramento.EmbestidaDuracionEstela.Value);
                }

                foreach (var enemigo in new List<Character>(Objetivos.EnemigosEnRadio(posicion, 1.8f)))
                {
                    // HashSet.Add returns false for an enemy already struck, so each enemy takes
                    // the charge hit once even if it stays within 1.8 m across several steps.
                    if (!golpeados.Add(enemigo)) continue;
                    Combate.Golpe(jugador, enemigo, dir, 60f, hit => hit.m_damage.m_fire = dano * Combate.MultiplicadorHabilidad(jugador));
                    Combate.Derribar(enemigo, dir);
                }

                yield return new WaitForFixedUpdate();
            }

            // The velocity is cleared again so the body does not keep momentum after the last
            // step.
            if (cuerpo != null)
            {
                cuerpo.linearVelocity = Vector3.zero;
                cuerpo.rotation = orientacion;
            }
            // If the player is gone or dead, both the explosion and the burning trail are skipped.
            if (jugador == null || jugador.IsDead()) yield break;
            jugador.transform.rotation = orientacion;
            jugador.SetLookDir(dir);

            // Explosión final donde se deja de avanzar.
            EfectosRed.Reproducir("fx_fireball_staff_explosion", posicion + Vector3.up * 0.5f);
            EfectosRed.Reproducir("sfx_imp_fireball_explode", posicion);
            Camara.Temblor(posicion, 1f, 20f);
            // Enemies already hit during the charge are struck again here, at half damage and
            // pushed away from the end point.
            foreach (var enemigo in new List<Character>(Objetivos.EnemigosEnRadio(posicion, ConfigJuramento.EmbestidaRadioExplosion.Value)))
            {
                var alejarse = enemigo.transform.position - posicion;
                Combate.Golpe(jugador, enemigo, alejarse, 40f, hit => hit.m_damage.m_fire = dano * 0.5f * Combate.MultiplicadorHabilidad(jugador));
            }

            // La estela sigue ardiendo un rato.
            float fin = Time.time + ConfigJuramento.EmbestidaDuracionEstela.Value;
            // This loop checks only that the player still exists, not whether they are alive.
            while (Time.time < fin && jugador != null)
            {
                float danoEstela = Combate.DanioArma(jugador) * ConfigJuramento.EmbestidaDanioEstela.Value;
                // The set is rebuilt on every tick, so an enemy near several trail points burns
                // once per 0.5 s tick, not once per point.
                var yaQuemados = new HashSet<Character>();
                foreach (var punto in estela)
                {
                    foreach (var enemigo in new List<Character>(Objetivos.EnemigosEnRadio(punto, 1.3f)))
                    {
                        if (!yaQuemados.Add(enemigo)) continue;
                        Combate.Golpe(jugador, enemigo, Vector3.up, 0f, hit => hit.m_damage.m_fire = danoEstela);
                    }
                }
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
