using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Njord
{
    /// <summary>
    /// Primera de Njord: golpeas el suelo con el arma y el mar responde — donde apuntas brota un géiser bajo los
    /// pies de los enemigos, los lanza por los aires y los deja Mojados. El agua que manda el juramento hecha
    /// espectáculo: una posición de control que aleja, descoloca y deja vulnerables. Si apunta a un enemigo, brota
    /// a sus pies. Cuesta estamina.
    /// </summary>
    public class GeiserDeMarea : HabilidadNjord
    {
        /// <summary>Prefab propio del géiser, si está importado.</summary>
        public const string PrefabGeiser = "JD_GeiserNjord";

        public override string Id => "njord_geiser";
        public override string Nombre => T("Géiser de Marea", "Tide Geyser");
        public override string Descripcion => T(
            "Golpeas el suelo con el arma y el mar responde: donde apuntas el terreno burbujea y brota un géiser que lanza por los aires y deja Mojados a los enemigos que pilla.",
            "You strike the ground and the sea answers: where you aim, the ground bubbles and a geyser erupts, launching the enemies it catches into the air and leaving them Wet.");
        public override RanuraHabilidad Ranura => RanuraHabilidad.Primera;
        public override float Cooldown => ConfigJuramento.GeiserCooldown.Value;
        public override float CosteEstamina => ConfigJuramento.GeiserCoste.Value;
        public override Sprite Icono => Recursos.Icono("njord_arpon");

        public override string Detalles =>
            $"Daño: {N(ConfigJuramento.GeiserMultiplicador.Value)} × arma (contundente) · Radio {N(ConfigJuramento.GeiserRadio.Value)} m · Alcance {N(ConfigJuramento.GeiserAlcance.Value)} m · Brota tras {N(ConfigJuramento.GeiserRetardo.Value)} s · Lanza por los aires · Mojado {N(ConfigJuramento.DuracionMojado.Value)} s";

        public override void Activar(Player jugador)
        {
            // Mira al frente y da el golpe de marea.
            Vector3 frente = jugador.GetLookDir().normalized;
            // The look direction is flattened to the horizontal. The turn is skipped when looking
            // almost straight up or down, because there is almost no horizontal part to face.
            Vector3 plano = new Vector3(frente.x, 0f, frente.z);
            if (plano.sqrMagnitude > 0.001f)
            {
                jugador.SetLookDir(plano.normalized, 0f);
            }
            Combate.AnimacionAtaqueSecundario(jugador);

            // The target is captured at cast time. An aimed enemy's position is taken now, and the
            // geyser does not follow it.
            Vector3 punto = PuntoObjetivo(jugador);
            // El golpe: el agua salpica delante del jugador.
            EfectosRed.Reproducir("fx_float_hitwater", jugador.transform.position + plano.normalized);
            Plugin.Instance.StartCoroutine(Brotar(jugador, punto));
        }

        private static Vector3 PuntoObjetivo(Player jugador)
        {
            Vector3 origen = jugador.GetEyePoint();
            Vector3 direccion = jugador.GetLookDir().normalized;
            float alcance = ConfigJuramento.GeiserAlcance.Value;
            // An enemy in the line of sight takes priority over the ground hit.
            Character enemigo = Odin.ProyectilRunico.EnemigoEnMira(origen, direccion, alcance, 10f);
            if (enemigo != null)
            {
                // Unlike the ground point, the enemy's position is used as it is, with no
                // ground-height adjustment.
                return enemigo.transform.position;
            }
            Vector3 punto = Physics.Raycast(origen, direccion, out RaycastHit impacto, alcance, Combate.MascaraSuelo)
                ? impacto.point
                : origen + direccion * alcance;
            punto.y = Combate.AlturaSuelo(punto, punto.y);
            return punto;
        }

        private static IEnumerator Brotar(Player jugador, Vector3 punto)
        {
            float radio = ConfigJuramento.GeiserRadio.Value;
            // Antes del brote hay un aviso corto: el agua borbotea donde se va a alzar.
            float finAviso = Time.time + ConfigJuramento.GeiserRetardo.Value;
            // The bubbling repeats every 0.12 s. A 1 s delay gives about 9 bubbles.
            while (Time.time < finAviso && jugador != null)
            {
                // Bubbles appear only within 60% of the radius, always inside the area that will
                // be hit.
                Vector2 p = Random.insideUnitCircle * radio * 0.6f;
                Vector3 burbuja = punto + new Vector3(p.x, 0f, p.y);
                burbuja.y = Combate.AlturaSuelo(burbuja, punto.y);
                EfectosRed.Reproducir("fx_float_hitwater", burbuja);
                yield return new WaitForSeconds(0.12f);
            }
            // If the player is gone, nothing erupts and nobody is damaged.
            if (jugador == null)
            {
                yield break;
            }

            // El géiser: el propio si está importado y, si no, una columna de salpicaduras de Valheim.
            if (Propio(PrefabGeiser))
            {
                // The geyser scales with half the radius. For example, radius 6 gives scale 3.
                EfectosRed.Reproducir(PrefabGeiser, punto, Quaternion.identity, radio * 0.5f, 1.4f);
            }
            else
            {
                // The fallback stacks four splashes 1.4 m apart, shrinking from 1.4 to 1.2, 1.0
                // and 0.8.
                for (int i = 0; i < 4; i++)
                {
                    EfectosRed.Reproducir("fx_WaterImpact_Big", punto + Vector3.up * (i * 1.4f), Quaternion.identity,
                        1.4f - i * 0.2f, EfectosRed.VidaPorDefecto);
                }
            }
            Salpicadura(punto, 1.6f);
            EfectosRed.Reproducir("sfx_land_water", punto);
            Camara.Temblor(punto, 0.8f, 20f);

            // El daño y la lanzada.
            float danio = Combate.DanioArma(jugador) * ConfigJuramento.GeiserMultiplicador.Value;
            foreach (Character objetivo in new List<Character>(Objetivos.EnemigosEnRadio(punto, radio)))
            {
                Vector3 dir = objetivo.transform.position - punto;
                // The vertical difference is discarded, so the launch direction depends only on
                // the horizontal offset.
                dir.y = 0f;
                // Upward weighs twice the outward push, about 63° above the horizontal. An enemy
                // right at the centre has a zero outward part and goes straight up.
                Vector3 arriba = (Vector3.up * 2f + dir.normalized).normalized;
                GolpeAgua(jugador, objetivo, danio, false, arriba,
                    objetivo.IsBoss() ? 0f : ConfigJuramento.GeiserLanzamiento.Value);
                if (!objetivo.IsBoss())
                {
                    Combate.Derribar(objetivo, arriba);
                }
                Salpicadura(objetivo.GetCenterPoint(), 0.8f);
            }
        }
    }
}
