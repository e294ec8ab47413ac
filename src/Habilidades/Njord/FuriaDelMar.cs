/*
 * Njord's ultimate. On a ship it only grants the favourable-wind status and plays water effects.
 * On land it picks a ground point along the look ray and starts a temporary storm covering four
 * times the whirlpool radius. It then runs a coroutine that damages and pulls enemies every
 * FuriaMarIntervalo until the duration ends or the player is gone, ending with a water burst and a
 * camera shake. Visuals run on their own half-second clock, separate from the damage ticks. When
 * the custom prefab is available, fewer composed splashes are played.
 */
using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Configuracion;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Njord
{
    /// <summary>
    /// Definitiva de Njord. En tierra abre, en el punto al que miras, un remolino bajo una tormenta que
    /// arrastra hacia el centro a quienes estén dentro y los golpea sin parar. Al terminar, rompe con un
    /// estallido de agua. En barco, en cambio, atrae viento a favor durante un rato.
    /// </summary>
    public class FuriaDelMar : HabilidadNjord
    {
        public override string Id => "njord_furia";
        public override string Nombre => T("Furia del Mar", "Fury of the Sea");

        public override string Descripcion => T(
            "En tierra, abres un remolino bajo una tormenta que arrastra a los enemigos a su centro y los golpea sin parar. En barco, el mar te obedece: viento a favor durante un buen rato.",
            "On land, you open a whirlpool beneath a storm that drags enemies to its center and pounds them nonstop. On a ship, the sea obeys you: favorable wind for a good while.");

        public override RanuraHabilidad Ranura => RanuraHabilidad.Definitiva;
        public override float Cooldown => ConfigJuramento.CooldownDefinitivas.Value;
        public override bool UsableEnBarco => true;
        public override float BloqueoFavor => ConfigJuramento.FuriaMarDuracion.Value;
        public override Sprite Icono => Recursos.Icono(Id);

        public override string Detalles =>
            "Remolino: " + N(ConfigJuramento.FuriaMarMultiplicador.Value) + " × arma cada " +
            N(ConfigJuramento.FuriaMarIntervalo.Value) + " s durante " + N(ConfigJuramento.FuriaMarDuracion.Value) +
            " s · Radio " + N(ConfigJuramento.FuriaMarRadio.Value) + " m · En barco: viento a favor " +
            N(ConfigJuramento.VientoDuracion.Value) + " s";

        /// <summary>Prefab del remolino; sin él, el remolino se compone con impactos de agua.</summary>
        public const string PrefabRemolino = "JD_RemolinoNjord";

        public override void Activar(Player jugador)
        {
            Efectos.EfectosRed.Reproducir("fx_GP_Activation", jugador.transform.position);

            Ship barco = jugador.GetStandingOnShip();
            if (barco != null)
            {
                Estados.EstadosJuramento.AplicarAJugador(jugador, Estados.EstadosJuramento.VientoFavor, ConfigJuramento.VientoDuracion.Value);
                Efectos.EfectosRed.Reproducir("vfx_WaterImpact_VikingShip", barco.transform.position);
                Efectos.EfectosRed.Reproducir("sfx_land_water", jugador.transform.position);
                // The early return means no storm or whirlpool is created while on a ship.
                return;
            }

            Vector3 objetivo = PuntoObjetivo(jugador);
            // Tormenta sobre el remolino durante su vida.
            Efectos.ClimaTemporal.Aplicar(Efectos.ClimaTemporal.Tormenta, objetivo, ConfigJuramento.FuriaMarRadio.Value * 4f,
                                          ConfigJuramento.FuriaMarDuracion.Value);
            Plugin.Instance.StartCoroutine(Remolino(jugador, objetivo));
        }

        /// <summary>Primer obstáculo de la mirada, o donde termina, llevado al suelo.</summary>
        private static Vector3 PuntoObjetivo(Player jugador)
        {
            Vector3 ojos = jugador.GetEyePoint();
            Vector3 mirar = jugador.GetLookDir().normalized;
            float alcance = ConfigJuramento.FuriaMarAlcance.Value;
            // Uses the first ground-mask hit along the look ray, or the ray's end at
            // FuriaMarAlcance. The point's own height then serves as the reference for the ground
            // snap.
            Vector3 punto = Physics.Raycast(ojos, mirar, out RaycastHit hit, alcance, Combate.MascaraSuelo)
                ? hit.point : ojos + mirar * alcance;
            punto.y = Combate.AlturaSuelo(punto, punto.y);
            return punto;
        }

        private static IEnumerator Remolino(Player jugador, Vector3 centro)
        {
            float radio = ConfigJuramento.FuriaMarRadio.Value;
            // The end time is fixed at start; changing the configured duration mid-run does not
            // extend or shorten this whirlpool.
            float fin = Time.time + ConfigJuramento.FuriaMarDuracion.Value;
            bool remolinoPropio = Propio(PrefabRemolino);
            if (remolinoPropio)
                Efectos.EfectosRed.Reproducir(PrefabRemolino, centro + Vector3.up * 0.05f, Quaternion.identity,
                                              radio, ConfigJuramento.FuriaMarDuracion.Value + 0.4f);

            float angulo = 0f;
            int pulso = 0;
            // Los efectos de agua se repiten cada medio segundo.
            float siguienteVisual = 0f;
            // Se reparte la fuerza del tirón entre los pulsos del remolino.
            float factorTiron = Mathf.Clamp01(ConfigJuramento.FuriaMarIntervalo.Value / 0.5f);
            while (Time.time < fin && jugador != null)
            {
                // siguienteVisual starts at 0, so the first tick is always visual. After that,
                // visuals fire at most once per half second, and on every tick when the interval
                // exceeds 0.5 s.
                bool visual = Time.time >= siguienteVisual;
                if (visual) siguienteVisual = Time.time + 0.5f;
                // Three spiral arms sit 120 degrees apart, with three points each at radius times
                // step divided by 3.2 (the outer point is at about 0.94 of the radius). Each step
                // lags 25 degrees. With the prefab present, only the innermost point of each arm
                // plays.
                if (visual) for (int brazo = 0; brazo < 3; brazo++)
                {
                    for (int paso = 1; paso <= 3; paso++)
                    {
                        float r = radio * paso / 3.2f;
                        float a = (angulo + brazo * 120f - paso * 25f) * Mathf.Deg2Rad;
                        Vector3 bache = centro + new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a)) * r;
                        bache.y = Combate.AlturaSuelo(bache, centro.y);
                        if (!remolinoPropio || paso <= 1)
                            Efectos.EfectosRed.Reproducir(paso == 1 ? "fx_WaterImpact_Big" : "fx_float_hitwater", bache);
                    }
                }
                if (visual) Efectos.EfectosRed.Reproducir("vfx_WaterImpact_VikingShip", centro, Quaternion.identity, 1.5f, Efectos.EfectosRed.VidaPorDefecto);
                // pulso counts only visual ticks: water sound every third, lightning when the
                // remainder by 4 is 2, and extra prefab drops on odd counts.
                if (visual && pulso % 3 == 0) Efectos.EfectosRed.Reproducir("sfx_land_water", centro);
                // Rayos sueltos dentro del remolino.
                if (visual && pulso % 4 == 2)
                {
                    Vector2 suelto = Random.insideUnitCircle * radio * 0.7f;
                    Vector3 punto = centro + new Vector3(suelto.x, 0f, suelto.y);
                    Efectos.EfectosRed.Reproducir("fx_lightningstaffprojectile_hit", punto, Quaternion.identity, 1.5f, Efectos.EfectosRed.VidaPorDefecto);
                    Efectos.EfectosRed.Reproducir("sfx_staffthunderblood_thunder", punto);
                }
                if (visual && remolinoPropio && pulso % 2 == 1)
                {
                    Vector2 suelto = Random.insideUnitCircle * radio * 0.75f;
                    Vector3 gota = centro + new Vector3(suelto.x, 0f, suelto.y);
                    gota.y = Combate.AlturaSuelo(gota, centro.y);
                    Estallido(gota, 0.6f, 0.9f);
                }
                // Advancing the angle 50 degrees per visual tick makes the spiral appear to
                // rotate.
                if (visual) angulo += 50f;
                if (visual) pulso++;

                // Recomputed every tick, so weapon changes during the ultimate take effect
                // immediately.
                float danio = Combate.DanioArma(jugador) * ConfigJuramento.FuriaMarMultiplicador.Value;
                foreach (Character enemigo in new List<Character>(Objetivos.EnemigosEnRadio(centro, radio)))
                {
                    Vector3 diferencia = centro - enemigo.transform.position;
                    // Al jefe solo se le golpea, sin tirón.
                    float tiron = enemigo.IsBoss() ? 0f : ConfigJuramento.FuriaMarTiron.Value * Mathf.Clamp01(diferencia.magnitude / radio + 0.3f);
                    GolpeAgua(jugador, enemigo, danio, false, diferencia.normalized, tiron * factorTiron);
                }

                yield return new WaitForSeconds(ConfigJuramento.FuriaMarIntervalo.Value);
            }
            // If the loop ended because the player is gone, the closing burst is skipped.
            if (jugador == null) yield break;

            // The closing burst is sized to 0.3 of the radius, but never below 1.2.
            Estallido(centro, Mathf.Max(1.2f, radio * 0.3f), 1.6f);
            Efectos.EfectosRed.Reproducir("sfx_land_water", centro);
            Efectos.Camara.Temblor(centro, 1.5f, 35f);
        }
    }
}
