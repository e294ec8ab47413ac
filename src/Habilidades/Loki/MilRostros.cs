/*
 * Loki's ultimate hides the caster by applying the Oculto state for RostrosDuracion. It grants a
 * shadow strike bonus whose window outlasts the hiding by two seconds. It spawns illusory copies
 * on a circle around the starting point and starts the Desorientar coroutine. That coroutine calls
 * Confundir on the starting point every 1.5 s and stops once the time runs out, the caster dies or
 * the Oculto state is gone.
 */
using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using JuramentoDioses.Habilidades;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Loki
{
    /// <summary>
    /// Mil Rostros (tu definitiva). Te oculta durante un tiempo, crea copias ilusorias a tu alrededor y confunde
    /// a los enemigos cercanos mientras sigas oculto. El primer golpe tras descubrirte lo potencian los estados de Loki.
    /// </summary>
    public class MilRostros : HabilidadLoki
    {
        public override string Id => "loki_rostros";
        public override string Nombre => T("Mil Rostros", "Thousand Faces");
        public override string Descripcion => T(
            "Te fundes con las sombras: los enemigos dejan de verte y aparecen copias tuyas a tu alrededor que los desorientan. Atacar te descubre, y ese primer golpe hace muchísimo más daño.",
            "You melt into the shadows: enemies can no longer see you and copies of you appear around you to confuse them. Attacking reveals you, and that first hit deals massive extra damage.");
        public override RanuraHabilidad Ranura => RanuraHabilidad.Definitiva;

        public override float Cooldown => ConfigJuramento.CooldownDefinitivas.Value;
        public override float BloqueoFavor => ConfigJuramento.RostrosDuracion.Value;
        public override Sprite Icono => Recursos.Icono(Id);

        public override string Detalles => $"Oculto {N(ConfigJuramento.RostrosDuracion.Value)} s (atacar te descubre) · {ConfigJuramento.RostrosCopias.Value} copias · " +
            $"Confunde en {N(ConfigJuramento.RostrosRadio.Value)} m · Primer golpe: +{N(ConfigJuramento.RostrosBonus.Value * 100)} %";

        public override void Activar(Player jugador)
        {
            Vector3 centro = jugador.transform.position;
            Humo(centro, 2f);
            EfectosRed.Reproducir("fx_GP_Activation", centro);
            EfectosRed.Reproducir("sfx_ghost_attack", centro);

            float duracion = ConfigJuramento.RostrosDuracion.Value;
            EstadosJuramento.AplicarAJugador(jugador, EstadosJuramento.Oculto, duracion);

            ConcederGolpeSombrio(jugador, ConfigJuramento.RostrosBonus.Value, duracion + 2f);

            // Copias ilusorias alrededor, y la IA se confunde mientras dure.
            int copias = Mathf.Max(1, ConfigJuramento.RostrosCopias.Value);
            var puntos = new List<Vector3>();
            for (int i = 0; i < copias; i++)
            {
                // The count is clamped to at least 1 above, which keeps this division defined.
                // Copies are spread evenly starting at 45 degrees, so four copies sit at 45, 135,
                // 225 and 315 degrees, 3.5 m from the centre.
                float a = (i * 360f / copias + 45f) * Mathf.Deg2Rad;
                Vector3 punto = centro + new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a)) * 3.5f;
                // Each point gets its height from Combate.AlturaSuelo, with the caster's height
                // passed as the second argument.
                punto.y = Combate.AlturaSuelo(punto, centro.y);
                puntos.Add(punto);
            }
            // The copies last the shorter of the hiding time and RostrosDuracionCopias.
            SombraLoki.Copias(jugador, puntos, Mathf.Min(duracion, ConfigJuramento.RostrosDuracionCopias.Value), false);
            Plugin.Instance.StartCoroutine(Desorientar(jugador, centro, duracion));
        }

        private static IEnumerator Desorientar(Player jugador, Vector3 centro, float duracion)
        {
            float fin = Time.time + duracion;
            while (Time.time < fin && jugador != null && !jugador.IsDead() &&
                   EstadosJuramento.Tiene(jugador, EstadosJuramento.Oculto))
            {
                // Confundir uses the point where the ultimate was cast, not the caster's current
                // position. The first call comes immediately, so a 10 s duration gives calls at 0,
                // 1.5 and so on up to 9 s, seven in all.
                Confundir(centro, ConfigJuramento.RostrosRadio.Value);
                yield return new WaitForSeconds(1.5f);
            }
        }
    }
}
