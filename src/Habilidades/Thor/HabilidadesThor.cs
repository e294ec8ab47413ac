/*
 * Thor's three abilities. HabilidadThor requires a melee weapon for each of them, except the
 * ultimate, which overrides the check. GolpeTronante strikes enemies around the player inside a
 * forward cone, and anyone very close regardless of angle, with lightning damage, knockdown and
 * Electrificado. CargaTronante runs a coroutine on Plugin.Instance that moves the player along a
 * precomputed path each physics step, hitting each enemy once, then chains lightning to the
 * nearest enemies it has not yet hit. IraDeThor applies a player status and temporary storm
 * weather, then a coroutine drops bolts on random nearby enemies at a configurable interval.
 * Decorative bolts fill turns without a target, and custom bolt prefabs are used only when enabled
 * and present.
 */
using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Thor
{
    public abstract class HabilidadThor : Habilidad
    {
        public override ClaseDios Clase { get { return ClaseDios.Thor; } }

        /// <summary>
        /// Returns a localized reason when no melee weapon is held, or null when the ability can be
        /// used.
        /// </summary>
        public override string MotivoNoUsable(Player jugador)
        {
            if (!Combate.EsArmaCuerpoACuerpo(jugador.GetCurrentWeapon()))
                return T("Thor necesita un arma cuerpo a cuerpo", "Thor needs a melee weapon");
            return null;
        }
    }

    // -------------------------------------------------------- 1. Golpe Tronante
    public class GolpeTronante : HabilidadThor
    {
        public override string Id { get { return "thor_golpe_tronante"; } }
        public override string Nombre { get { return T("Golpe Tronante", "Thunder Strike"); } }
        public override string Descripcion
        {
            get { return T("Clavas el arma en el suelo y liberas una onda eléctrica a tu alrededor que derriba y Electrifica.", "You slam your weapon into the ground and release an electric shockwave around you that knocks enemies down and Electrifies them."); }
        }
        public override RanuraHabilidad Ranura { get { return RanuraHabilidad.Primera; } }
        public override float Cooldown { get { return ConfigJuramento.GolpeCooldown.Value; } }
        public override float CosteEstamina { get { return ConfigJuramento.GolpeCoste.Value; } }
        public override Sprite Icono { get { return Recursos.Icono("thor_golpe"); } }
        public override string Detalles
        {
            get
            {
                return "Daño: " + N(ConfigJuramento.GolpeMultiplicador.Value) + " × arma (rayo)"
                    + " · Radio " + N(ConfigJuramento.GolpeAlcance.Value) + " m"
                    + " · Derriba · Electrifica " + N(ConfigJuramento.DuracionElectrificado.Value) + " s";
            }
        }

        public override void Activar(Player jugador)
        {
            Vector3 mirada = Combate.DireccionMirada(jugador);
            Vector3 origen = jugador.transform.position;
            // The player is turned to face the strike before the animation plays.
            jugador.SetLookDir(mirada);
            Combate.AnimacionAtaqueSecundario(jugador);

            EfectosRed.Reproducir("fx_eikthyr_forwardshockwave", origen + mirada * 0.5f, Quaternion.LookRotation(mirada), 1f, EfectosRed.VidaPorDefecto);
            EfectosRed.Reproducir("fx_eikthyr_stomp", origen + mirada * 1.2f);
            EfectosRed.Reproducir("sfx_staffthunderblood_thunder", origen);
            Camara.Temblor(origen, 1.2f, 20f);

            float alcance = ConfigJuramento.GolpeAlcance.Value;
            // The configured angle is the full cone width. For example, 120 allows up to 60° on
            // either side of the look direction.
            float semiangulo = ConfigJuramento.GolpeAngulo.Value / 2f;
            float danio = Combate.DanioArma(jugador) * ConfigJuramento.GolpeMultiplicador.Value;

            // Looping over a copy keeps the loop valid even if the collection from EnemigosEnRadio
            // changes while targets are being hit.
            foreach (Character enemigo in new List<Character>(Objetivos.EnemigosEnRadio(origen, alcance)))
            {
                Vector3 hacia = enemigo.transform.position - origen;
                // Height is dropped so the distance and angle are measured on the horizontal
                // plane.
                hacia.y = 0f;
                // Enemies within 1.5 m are always hit. For example, one 1 m behind is hit, while
                // one 4 m away at 90° with a 60° half-angle is skipped.
                if (hacia.magnitude > 1.5f && Vector3.Angle(mirada, hacia) > semiangulo)
                    continue;
                Combate.GolpeRayo(jugador, enemigo, danio, hacia, 40f);
                Combate.Derribar(enemigo, hacia);
                EstadosJuramento.Aplicar(enemigo, EstadosJuramento.Electrificado);
                EfectosRed.Reproducir("fx_lightningweapon_hit", enemigo.GetCenterPoint());
            }
        }
    }

    // ----------------------------------------------------- 2. Carga Tronante
    public class CargaTronante : HabilidadThor
    {
        public override string Id { get { return "thor_carga_tronante"; } }
        public override string Nombre { get { return T("Carga Tronante", "Thunder Charge"); } }
        public override string Descripcion
        {
            get { return T("Embistes hacia delante envuelto en rayos. Electrocutas a quien atraviesas y el rayo salta a los enemigos cercanos.", "You charge forward wrapped in lightning, shocking everyone you pass through, and the lightning jumps to nearby enemies."); }
        }
        public override RanuraHabilidad Ranura { get { return RanuraHabilidad.Segunda; } }
        public override float Cooldown { get { return ConfigJuramento.CargaCooldown.Value; } }
        public override float CosteEstamina { get { return ConfigJuramento.CargaCoste.Value; } }
        public override Sprite Icono { get { return Recursos.Icono("thor_carga"); } }
        public override string Detalles
        {
            get
            {
                return "Daño: " + N(ConfigJuramento.CargaMultiplicador.Value) + " × arma (rayo)"
                    + " · " + N(ConfigJuramento.CargaDistancia.Value) + " m"
                    + " · Salta a " + ConfigJuramento.CargaSaltos.Value + " enemigos (" + N(ConfigJuramento.CargaMultiplicadorSalto.Value) + " × arma)";
            }
        }

        public override void Activar(Player jugador)
        {
            Vector3 dir = Combate.DireccionMirada(jugador);
            jugador.SetLookDir(dir);
            // Activar returns at once. The charge runs over later physics steps in a coroutine
            // owned by Plugin.Instance.
            Plugin.Instance.StartCoroutine(Embestida(jugador, dir));
        }

        private static IEnumerator Embestida(Player jugador, Vector3 dir)
        {
            Rigidbody cuerpo = Combate.Cuerpo(jugador);
            Vector3 origen = jugador.transform.position;
            float distancia = ConfigJuramento.CargaDistancia.Value;
            // The duration is clamped to at least 0.05 s so the progress ratio t / duracion never
            // divides by zero.
            float duracion = Mathf.Max(0.05f, ConfigJuramento.CargaDuracion.Value);
            float danio = Combate.DanioArma(jugador) * ConfigJuramento.CargaMultiplicador.Value;
            // The whole path is computed once up front. Each step only samples it by progress, so
            // the charge covers the distance in the configured time.
            List<Vector3> trayecto = Combate.Trayecto(origen, dir, distancia, 0.5f, 1.1f);

            EfectosRed.Reproducir("sfx_StaffLightning_fire", origen);
            EfectosRed.Reproducir("fx_chainlightning_hit", origen + Vector3.up);
            Camara.Temblor(origen, 0.6f, 20f);

            HashSet<Character> golpeados = new HashSet<Character>();
            Quaternion orientacion = Quaternion.LookRotation(dir);
            float t = 0f;
            float siguienteEstela = 0f;
            Vector3 posicion = origen;

            // The charge ends early if the player is destroyed or dies.
            while (t < duracion && jugador != null && !jugador.IsDead())
            {
                // Time advances one fixed step per WaitForFixedUpdate. For example, a 0.4 s
                // duration with a 0.02 s step gives 20 moves, with progress going from 0.05 to 1.
                t += Time.fixedDeltaTime;
                posicion = Combate.PuntoDeTrayecto(trayecto, t / duracion);
                if (cuerpo != null)
                {
                    // Position is set directly and velocity zeroed so physics adds no motion of
                    // its own. Without a rigidbody, the transform is moved instead.
                    cuerpo.position = posicion;
                    cuerpo.rotation = orientacion;
                    cuerpo.linearVelocity = Vector3.zero;
                }
                else
                {
                    jugador.transform.position = posicion;
                }
                jugador.transform.rotation = orientacion;

                // A trail effect appears at most every 0.08 s of charge time.
                if (t >= siguienteEstela)
                {
                    siguienteEstela = t + 0.08f;
                    EfectosRed.Reproducir("fx_chainlightning_hit", posicion + Vector3.up);
                }

                foreach (Character enemigo in new List<Character>(Objetivos.EnemigosEnRadio(posicion, 1.8f)))
                {
                    // HashSet.Add returns false for an enemy already struck, so each enemy is hit
                    // only once during the charge.
                    if (!golpeados.Add(enemigo)) continue;
                    Combate.GolpeRayo(jugador, enemigo, danio, dir, 60f);
                    Combate.Derribar(enemigo, dir);
                    EstadosJuramento.Aplicar(enemigo, EstadosJuramento.Electrificado);
                    EfectosRed.Reproducir("fx_lightningweapon_hit", enemigo.GetCenterPoint());
                }

                yield return new WaitForFixedUpdate();
            }

            // Leftover velocity is cleared even if the player died, before the chain step is
            // abandoned below.
            if (cuerpo != null)
            {
                cuerpo.linearVelocity = Vector3.zero;
                cuerpo.rotation = orientacion;
            }
            if (jugador == null || jugador.IsDead()) yield break;
            jugador.transform.rotation = orientacion;
            jugador.SetLookDir(dir);

            // Salto del rayo: encadena hasta N enemigos cercanos.
            int saltos = ConfigJuramento.CargaSaltos.Value;
            // Chain damage uses its own multiplier, and candidates are gathered around the final
            // position of the charge.
            float danioSalto = Combate.DanioArma(jugador) * ConfigJuramento.CargaMultiplicadorSalto.Value;
            List<Character> candidatos = new List<Character>(Objetivos.EnemigosEnRadio(posicion, ConfigJuramento.CargaRadioSalto.Value));
            // Sorting by squared distance makes the chain hit the closest enemies first.
            candidatos.Sort((a, b) =>
                (a.transform.position - posicion).sqrMagnitude.CompareTo((b.transform.position - posicion).sqrMagnitude));

            foreach (Character enemigo in candidatos)
            {
                // At most CargaSaltos jumps happen. For example, 3 jumps with 5 fresh candidates
                // hits the nearest 3, and a value of 0 or less hits none.
                if (saltos <= 0) break;
                if (golpeados.Contains(enemigo)) continue;
                // The jump is counted and the target marked before the wait. A target that dies
                // during the delay still uses up its jump.
                saltos--;
                golpeados.Add(enemigo);
                // The 0.08 s delay spaces the jumps out one after another.
                yield return new WaitForSeconds(0.08f);
                if (enemigo == null || enemigo.IsDead() || jugador == null) continue;
                Vector3 haciaEnemigo = enemigo.transform.position - posicion;
                Combate.GolpeRayo(jugador, enemigo, danioSalto, haciaEnemigo, 10f);
                EstadosJuramento.Aplicar(enemigo, EstadosJuramento.Electrificado);
                EfectosRed.Reproducir("fx_lightningstaffprojectile_hit", enemigo.GetCenterPoint());
                EfectosRed.Reproducir("fx_chainlightning_hit", enemigo.GetCenterPoint());
            }
        }
    }

    // --------------------------------------- 3. Ira de Thor
    public class IraDeThor : HabilidadThor
    {
        /// <summary>
        /// These names are checked in CatalogoEfectos to decide whether the custom bolt and scorch
        /// effects can be played.
        /// </summary>
        public const string PrefabRayo = "JD_RayoThor";
        public const string PrefabQuemadura = "JD_QuemaduraRayo";

        public override string Id { get { return "thor_ira"; } }
        public override string Nombre { get { return T("Ira de Thor", "Wrath of Thor"); } }
        public override string Descripcion
        {
            get { return T("El cielo ruge: caen rayos sobre los enemigos cercanos y te mueves y golpeas con más fuerza.", "The sky roars: lightning rains down on nearby enemies while you move faster and hit harder."); }
        }
        public override RanuraHabilidad Ranura { get { return RanuraHabilidad.Definitiva; } }
        public override float Cooldown { get { return ConfigJuramento.CooldownDefinitivas.Value; } }
        public override float BloqueoFavor { get { return ConfigJuramento.IraDuracion.Value; } }
        public override Sprite Icono { get { return Recursos.Icono("thor_ira"); } }
        public override string Detalles
        {
            get
            {
                return "Daño: " + N(ConfigJuramento.IraMultiplicador.Value) + " × arma por rayo"
                    + " · Un rayo cada " + N(ConfigJuramento.IraIntervalo.Value) + " s durante " + N(ConfigJuramento.IraDuracion.Value) + " s"
                    + " · Radio " + N(ConfigJuramento.IraRadio.Value) + " m"
                    + " · +" + N(ConfigJuramento.IraBonus.Value * 100f) + " % velocidad y daño";
            }
        }

        public override string MotivoNoUsable(Player jugador)
        {
            return null;  // La Ira de Thor se puede invocar sin arma cuerpo a cuerpo.
        }

        public override void Activar(Player jugador)
        {
            // The IraDeThor status is applied to the caster for IraDuracion seconds.
            EstadosJuramento.AplicarAJugador(jugador, EstadosJuramento.IraDeThor, ConfigJuramento.IraDuracion.Value);
            EfectosRed.Reproducir("fx_GP_Activation", jugador.transform.position);
            EfectosRed.Reproducir("sfx_staffthunderblood_thunder", jugador.transform.position);
            Camara.Temblor(jugador.transform.position, 2f, 30f);
            // The storm weather covers four times the strike radius and lasts as long as the
            // ability.
            ClimaTemporal.Aplicar(ClimaTemporal.Tormenta, jugador.transform.position, ConfigJuramento.IraRadio.Value * 4f, ConfigJuramento.IraDuracion.Value);
            Plugin.Instance.StartCoroutine(Tormenta(jugador));
        }

        private static IEnumerator Tormenta(Player jugador)
        {
            // The end time is fixed at activation, while the radius is read again on every tick,
            // so radius changes take effect mid-storm.
            float fin = Time.time + ConfigJuramento.IraDuracion.Value;
            bool turnoDecorativo = false;
            float siguienteLejano = Time.time + 0.8f;
            while (Time.time < fin && jugador != null && !jugador.IsDead())
            {
                Vector3 origen = jugador.transform.position;
                float radio = ConfigJuramento.IraRadio.Value;

                // Golpea a un enemigo al azar; en turnos alternos (o sin enemigos) cae un rayo decorativo en el suelo.
                List<Character> enemigos = new List<Character>(Objetivos.EnemigosEnRadio(origen, radio));
                if (enemigos.Count > 0)
                {
                    // The upper bound of the integer Random.Range is exclusive, so any enemy in
                    // the list can be picked, and the same one may be hit on several ticks.
                    Character objetivo = enemigos[Random.Range(0, enemigos.Count)];
                    Vector3 punto = objetivo.transform.position;
                    Rayo(punto);
                    EfectosRed.Reproducir("sfx_staffthunderblood_thunder", punto);
                    Combate.GolpeRayo(jugador, objetivo, Combate.DanioArma(jugador) * ConfigJuramento.IraMultiplicador.Value, punto - origen, 20f);
                    EstadosJuramento.Aplicar(objetivo, EstadosJuramento.Electrificado);
                    Camara.Temblor(punto, 0.5f, 20f);
                }

                // The flag flips on every tick, so a decorative bolt falls on every other tick, or
                // on every tick when no enemy is in range.
                turnoDecorativo = !turnoDecorativo;
                if (turnoDecorativo || enemigos.Count == 0)
                {
                    // Decorative bolts land within 80% of the radius. For example, a radius of 10
                    // gives up to 8 m from the player, placed at ground height with the player's
                    // height as fallback.
                    Vector2 d = Random.insideUnitCircle * radio * 0.8f;
                    Vector3 puntoDecorativo = origen + new Vector3(d.x, 0f, d.y);
                    puntoDecorativo.y = Combate.AlturaSuelo(puntoDecorativo, origen.y);
                    Rayo(puntoDecorativo);
                }

                // Tormenta lejana al horizonte: cae, aunque no haya enemigos delante.
                if (Time.time >= siguienteLejano && RayosPropios())
                {
                    // Distant bolts run only when custom bolts are available. The first comes
                    // after 0.8 s, and each later one 0.9 to 1.8 s after the previous.
                    siguienteLejano = Time.time + Random.Range(0.9f, 1.8f);
                    // The direction is normalized so the bolt lands in a ring. For example, a
                    // radius of 10 places it 25 to 45 m away.
                    Vector2 d = Random.insideUnitCircle.normalized * Random.Range(radio * 2.5f, radio * 4.5f);
                    Vector3 punto = origen + new Vector3(d.x, 0f, d.y);
                    punto.y = Combate.AlturaSuelo(punto, origen.y);
                    EfectosRed.Reproducir(PrefabRayo, punto, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f), 1.6f, 0.6f);
                }

                // The interval is read on every tick, so a config change alters the pace
                // immediately.
                yield return new WaitForSeconds(ConfigJuramento.IraIntervalo.Value);
            }
        }

        /// <summary>Indica si se usan los efectos propios del rayo de Thor.</summary>
        private static bool RayosPropios()
        {
            // Both the config switch and the presence of the prefab in CatalogoEfectos are
            // required.
            return ConfigJuramento.EfectosUnityThor.Value && CatalogoEfectos.TienePropio(PrefabRayo);
        }

        private static void Rayo(Vector3 punto)
        {
            // The custom bolt and scorch share one random yaw so they line up. The configured
            // effect and the staff hit below always play, whether or not the custom ones do.
            if (RayosPropios())
            {
                Quaternion vista = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
                EfectosRed.Reproducir(PrefabRayo, punto, vista, 1f, 0.6f);
                EfectosRed.Reproducir(PrefabQuemadura, punto, vista, Random.Range(0.8f, 1.3f), 7f);
            }
            EfectosRed.Reproducir(ConfigJuramento.IraEfectoRayo.Value, punto, Quaternion.identity, ConfigJuramento.IraEscalaEfecto.Value, 3f);
            EfectosRed.Reproducir("fx_lightningstaffprojectile_hit", punto + Vector3.up * 0.5f, Quaternion.identity, 1.5f, 3f);
        }
    }
}
