/*
 * A storm ultimate centred where the caster stands when it fires. Activar plays the burst effects,
 * shakes the camera, sets a temporary snowfall and hands that fixed centre to the Tormenta
 * coroutine. Every half second Tormenta spawns three random ice impacts, deals frost damage to
 * each enemy in the radius, slows it and adds to its time inside. Reaching the freeze threshold
 * applies Congelado and restarts that enemy's count. The storm ends after the configured duration
 * or when the caster is gone.
 */
using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Skadi
{
    public class Ventisca : HabilidadSkadi
    {
        public override string Id => "skadi_ventisca";
        public override string Nombre => T("Ventisca", "Blizzard");
        public override string Descripcion => T("Desatas una tormenta de nieve a tu alrededor: ralentiza y hiela a los enemigos, y congela a quien aguanta dentro.", "You unleash a snowstorm around you: it slows and chills enemies, and freezes anyone who stays inside.");
        public override RanuraHabilidad Ranura => RanuraHabilidad.Definitiva;

        public override float Cooldown => ConfigJuramento.CooldownDefinitivas.Value;
        /// <summary>
        /// The favour lock lasts exactly as long as the storm.
        /// </summary>
        public override float BloqueoFavor => ConfigJuramento.VentiscaDuracion.Value;
        public override Sprite Icono => Recursos.Icono("skadi_ventisca");

        public override string Detalles => "Daño: " + N(ConfigJuramento.VentiscaDanioPorSegundo.Value)
            + " × (arco + flecha) por segundo · " + N(ConfigJuramento.VentiscaDuracion.Value) + " s · Radio "
            + N(ConfigJuramento.VentiscaRadio.Value) + " m · Congela tras " + N(ConfigJuramento.VentiscaTiempoCongelar.Value) + " s dentro";

        public override string MotivoNoUsable(Player jugador)
        {
            // Ventisca solo necesita estar gobernada por Skadi (no exige ningún estado previo)
            return null;
        }

        public override void Activar(Player jugador)
        {
            Vector3 centro = jugador.transform.position;
            // Anillo de nova + nova de escarcha + sonidos de frío
            EfectosRed.Reproducir("fx_DvergerMage_Nova_ring", centro, Quaternion.identity, 2f, EfectosRed.VidaPorDefecto);
            EfectosRed.Reproducir("fx_fenring_icenova", centro, Quaternion.identity, 1.5f, EfectosRed.VidaPorDefecto);
            EfectosRed.Reproducir("sfx_dragon_coldbreath_start", centro);
            EfectosRed.Reproducir("sfx_frozenking_chainflurry_coldvortex", centro);
            Camara.Temblor(centro, 1.5f, 30f);
            // Clima temporal nevado
            ClimaTemporal.Aplicar(ClimaTemporal.Nevada, centro, ConfigJuramento.VentiscaRadio.Value * 4f, ConfigJuramento.VentiscaDuracion.Value);
            Plugin.Instance.StartCoroutine(Tormenta(jugador, centro));
        }

        private static IEnumerator Tormenta(Player jugador, Vector3 centro)
        {
            float fin = Time.time + ConfigJuramento.VentiscaDuracion.Value;
            float radio = ConfigJuramento.VentiscaRadio.Value;
            var tiempoDentro = new Dictionary<Character, float>();
            while (Time.time < fin && jugador != null)
            {
                // Choques de hielo y escarcha aleatorios en el área
                for (int i = 0; i < 3; i++)
                {
                    Vector2 p = Random.insideUnitCircle * radio;
                    Vector3 punto = centro + new Vector3(p.x, 0f, p.y);
                    punto.y = Combate.AlturaSuelo(punto, centro.y);
                    EfectosRed.Reproducir(i == 0 ? "vfx_dragon_ice_hit" : "fx_iceshard_hit",
                        punto, Quaternion.identity, 1f, 2f);
                }

                // Per-second damage is halved for the half-second tick: bow damage 40 with a
                // factor of 1.5 gives 60 per second, 30 per tick.
                float danio = Combate.DanioArco(jugador) * ConfigJuramento.VentiscaDanioPorSegundo.Value * 0.5f; // tick cada 0.5 s
                var enemigos = new List<Character>(Objetivos.EnemigosEnRadio(centro, radio));
                foreach (var e in enemigos)
                {
                    Combate.GolpeHielo(jugador, e, danio, e.transform.position - centro, 0f);
                    EstadosJuramento.Aplicar(e, EstadosJuramento.Ralentizado);

                    // A new enemy has no entry yet, so t starts at 0.
                    tiempoDentro.TryGetValue(e, out float t);
                    t += 0.5f;
                    // With a 2 s threshold an enemy freezes on its fourth tick inside; then the
                    // count resets, and it freezes again four ticks later if it stays.
                    if (t >= ConfigJuramento.VentiscaTiempoCongelar.Value)
                    {
                        EstadosJuramento.Aplicar(e, EstadosJuramento.Congelado);
                        t = 0f;
                    }
                    tiempoDentro[e] = t;
                }
                // Quien sale se libera
                foreach (var clave in new List<Character>(tiempoDentro.Keys))
                {
                    // Any enemy missing from this tick's list loses its count, so leaving the area
                    // and coming back starts from zero.
                    if (clave == null || !enemigos.Contains(clave))
                        tiempoDentro.Remove(clave);
                }

                // The wait must stay at 0.5 s to match the 0.5 used for damage per tick and for
                // time inside.
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
