using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Odin
{
    /// <summary>
    /// Definitiva de Odín: una jaula de runas. Un gran círculo rúnico late en oleadas de poder sobre el
    /// terreno — los enemigos que quedan dentro no pueden salir (una pared invisible los retiene) — y al
    /// terminar estalla entero arrasando a todos los atrapados. Es el "grimorio rúnico" de Odín llevado al
    /// límite: un punto que negar, donde el poder de Odín reina sin oposición durante unos segundos.
    /// </summary>
    public class OcasoRunico : HabilidadOdin
    {
        /// <summary>Prefab propio opcional para el círculo rúnico (si no está, se dibuja con efectos del catálogo).</summary>
        public const string PrefabCirculo = "JD_CirculoRunico";

        public override string Id => "odin_ocaso";
        public override string Nombre => T("Ocaso Rúnico", "Runic Twilight");
        public override string Descripcion => T(
            "Grabas un círculo de runas gigante donde apuntas. Los enemigos que quedan dentro no pueden salir: el círculo late en oleadas de poder y al final estalla entero, arrasando a todos los que atrapó.",
            "You carve a giant rune circle where you aim. Enemies caught inside can't get out: the circle pulses with waves of power and finally explodes, devastating everyone it trapped.");
        public override RanuraHabilidad Ranura => RanuraHabilidad.Definitiva;
        public override float Cooldown => ConfigJuramento.CooldownDefinitivas.Value;
        public override float BloqueoFavor => ConfigJuramento.DuracionDefinitivas.Value;
        public override Sprite Icono => Recursos.Icono("odin_ocaso");

        public override string Detalles =>
            $"Jaula de runas durante {N(ConfigJuramento.DuracionDefinitivas.Value)} s: los enemigos no pueden salir · {N(ConfigJuramento.OcasoMultiplicador.Value)} × arma cada {N(ConfigJuramento.OcasoIntervalo.Value)} s + explosión final de {N(ConfigJuramento.OcasoFinal.Value)} × arma · Radio {N(ConfigJuramento.OcasoRadio.Value)} m · Alcance {N(ConfigJuramento.OcasoAlcance.Value)} m";

        public override void Activar(Player jugador)
        {
            // The centre is fixed here, once. The whole sequence stays on this spot even if the
            // player moves or turns afterwards.
            Vector3 centro = PuntoObjetivo(jugador);
            EfectosRed.Reproducir("fx_GP_Activation", jugador.transform.position);
            EfectosRed.Reproducir("sfx_staffspiritcaller_cast", centro);
            // The cage, the waves and the final blast all run in this coroutine over several
            // seconds after Activar has returned.
            Plugin.Instance.StartCoroutine(Ocaso(jugador, centro));
        }

        private static Vector3 PuntoObjetivo(Player jugador)
        {
            Vector3 origen = jugador.GetEyePoint();
            Vector3 direccion = jugador.GetLookDir().normalized;
            float alcance = ConfigJuramento.OcasoAlcance.Value;
            // If no ground is hit within range, the point at full range along the look direction
            // is used. Its height is then replaced with the ground height there.
            Vector3 punto = Physics.Raycast(origen, direccion, out RaycastHit impacto, alcance, Combate.MascaraSuelo)
                ? impacto.point
                : origen + direccion * alcance;
            punto.y = Combate.AlturaSuelo(punto, punto.y);
            return punto;
        }

        private static IEnumerator Ocaso(Player jugador, Vector3 centro)
        {
            float radio = ConfigJuramento.OcasoRadio.Value;
            float duracion = ConfigJuramento.DuracionDefinitivas.Value;
            // El círculo se dibuja primero (aviso) y solo entonces se cierra: así se ve y se oye la jaula antes de caer.
            float aviso = Mathf.Min(ConfigJuramento.OcasoAviso.Value, duracion * 0.5f);
            // The interval is floored at 0.1 s so that a zero or negative setting cannot make the
            // wave loop spin without waiting.
            float intervalo = Mathf.Max(0.1f, ConfigJuramento.OcasoIntervalo.Value);
            float inicio = Time.time;
            // The end is counted from the cast, so the warning eats into the duration. Example: a
            // duration of 10 s with a 3 s warning leaves the cage closed for 7 s.
            float fin = inicio + duracion;
            // El anillo principal: propio si está importado, con lo que ya hay si no.
            if (CatalogoEfectos.TienePropio(PrefabCirculo))
            {
                // The ring lives 0.4 s longer than the duration, so it is still showing when the
                // final blast goes off.
                EfectosRed.Reproducir(PrefabCirculo, centro, Quaternion.identity, radio, duracion + 0.4f);
            }
            else
            {
                Circulo(centro, radio, "vfx_ghost_spawn", 16);
            }
            // The scale grows with the radius but never drops below 1. For example, radius 15
            // gives 3 and radius 4 gives 1.
            EfectosRed.Reproducir("fx_DvergerMage_Nova_ring", centro, Quaternion.identity, Mathf.Max(1f, radio / 5f), EfectosRed.VidaPorDefecto);

            float finAviso = inicio + aviso;
            // If the player is gone, the loop stops early and the cage is never opened.
            while (Time.time < finAviso && jugador != null)
            {
                Circulo(centro, radio * 0.25f, "fx_DvergerMage_Mistile_die", 5);
                EfectosRed.Reproducir("fx_summon_spirit_spawn", centro, Quaternion.identity, 2f, EfectosRed.VidaPorDefecto);
                yield return new WaitForSeconds(0.4f);
            }
            if (jugador == null)
            {
                yield break;
            }

            // La jaula se cierra: a partir de ahora quien está dentro no puede salir.
            JaulaRunica.Abrir(centro, radio, fin - Time.time);

            // Las oleadas: el círculo late y castiga a quien todavía esté dentro.
            int oleada = 0;
            float siguientePared = 0f;
            // No wave starts within the last half interval. With an interval of 1 s and an end at
            // 10 s, the last wave starts before 9.5 s.
            while (Time.time < fin - intervalo * 0.5f && jugador != null)
            {
                // The first wave and then every fourth one (0, 4, 8…) is a big one.
                bool grande = oleada % 4 == 0;
                oleada++;
                // The outer ring is redrawn at most once per second whatever the interval, which
                // caps how many effects a short interval produces.
                if (Time.time >= siguientePared)
                {
                    siguientePared = Time.time + 1f;
                    Circulo(centro, radio, "fx_DvergerMage_Mistile_attack", 18);
                }
                Circulo(centro, radio * Random.Range(0.3f, 0.8f), "fx_DvergerMage_Mistile_die", grande ? 8 : 4);
                if (grande)
                {
                    EfectosRed.Reproducir("fx_DvergerMage_Nova_ring", centro, Quaternion.identity, Mathf.Max(1f, radio / 3.5f), EfectosRed.VidaPorDefecto);
                    EfectosRed.Reproducir("vfx_ghost_death", centro, Quaternion.identity, 2f, EfectosRed.VidaPorDefecto);
                    EfectosRed.Reproducir("sfx_stafforbofahri_explosion", centro);
                    Camara.Temblor(centro, 0.8f, 35f);
                }

                // Weapon damage is read again on every wave, so a weapon change during the
                // ultimate counts.
                float danio = Combate.DanioArma(jugador) * ConfigJuramento.OcasoMultiplicador.Value;
                // This walks a snapshot of the enemies, so the hits cannot change the set being
                // iterated.
                foreach (Character objetivo in new List<Character>(Objetivos.EnemigosEnRadio(centro, radio)))
                {
                    Vector3 dir = objetivo.transform.position - centro;
                    // Waves push with 0 force. Only the final blast pushes.
                    DanioRunico.Golpe(jugador, objetivo, danio, false, dir, 0f);
                }
                yield return new WaitForSeconds(intervalo);
            }
            // If the player vanishes during the waves, nothing closes the cage here. It lapses on
            // its own when its end time passes in JaulaRunica.Actualizar.
            if (jugador == null)
            {
                yield break;
            }

            // La explosión final: se abre la jaula y un último golpe fuerte con empujón y derribo.
            JaulaRunica.Cerrar(centro);
            // El estallido final apila varios efectos — todos del catálogo, sin nada propio — para que se note.
            EfectosRed.Reproducir("fx_DvergerMage_Nova_ring", centro, Quaternion.identity, Mathf.Max(1f, radio / 2.5f), EfectosRed.VidaPorDefecto);
            EfectosRed.Reproducir("fx_lightningstaffprojectile_hit", centro, Quaternion.identity, 4f, EfectosRed.VidaPorDefecto);
            EfectosRed.Reproducir("fx_FallenValkyrie_projectile_explosion", centro, Quaternion.identity, 3f, EfectosRed.VidaPorDefecto);
            EfectosRed.Reproducir("sfx_stafforbofahri_explosion", centro);
            EfectosRed.Reproducir("sfx_staffthunderblood_thunder", centro);
            Circulo(centro, radio, "fx_DvergerMage_MistileSpawn", 12);
            Circulo(centro, radio * 0.5f, "fx_FallenValkyrie_projectile_explosion", 8);
            Camara.Temblor(centro, 3f, 40f);

            // The final blast hits whoever is in the radius now. By this point the cage has
            // already been removed.
            float final = Combate.DanioArma(jugador) * ConfigJuramento.OcasoFinal.Value;
            foreach (Character objetivo in new List<Character>(Objetivos.EnemigosEnRadio(centro, radio)))
            {
                Vector3 dir = objetivo.transform.position - centro;
                DanioRunico.Golpe(jugador, objetivo, final, false, dir, 45f);
                Combate.Derribar(objetivo, dir);
            }
        }

        /// <summary>Reparte un efecto en puntos de un anillo alrededor del centro, a ras de suelo.</summary>
        private static void Circulo(Vector3 centro, float radio, string prefab, int puntos)
        {
            // A random starting angle keeps repeated rings from stacking on the same points.
            float inicio = Random.Range(0f, 360f);
            for (int i = 0; i < puntos; i++)
            {
                // The points are evenly spaced. For example, 16 points are 22.5° apart.
                float angulo = (inicio + i * 360f / puntos) * Mathf.Deg2Rad;
                Vector3 punto = centro + new Vector3(Mathf.Cos(angulo), 0f, Mathf.Sin(angulo)) * radio;
                // Each point is lifted 0.2 m so the effect sits just above the ground.
                punto.y = Combate.AlturaSuelo(punto, centro.y) + 0.2f;
                EfectosRed.Reproducir(prefab, punto);
            }
        }
    }
}
