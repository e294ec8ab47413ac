/*
 * Njord's secondary ability. Activar turns the player toward the horizontal look direction, plays
 * the attack animation and spawns the optional wave prefab. The prefab is scaled to ancho/7, with
 * a lifetime of travel time plus 0.6 s. Avanzar then moves a point along a path from
 * Combate.Trayecto each frame at OleadaVelocidad, striking and knocking down enemies near the
 * front once each. At the end of the path the wave breaks: three bursts, a camera shake and a
 * second hit that skips pushing and knocking down bosses.
 */
using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Configuracion;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Njord
{
    /// <summary>
    /// Secundaria de Njord: una oleada que avanza frente a él arrastrando y arrollando a los enemigos
    /// que encuentra, mojándolos y derribándolos. Al terminar de avanzar, la ola rompe con un estallido de
    /// agua y golpea de nuevo a quien sigue dentro.
    /// </summary>
    public class Oleada : HabilidadNjord
    {
        public override string Id => "njord_oleada";
        public override string Nombre => T("Oleada", "Tidal Wave");

        public override string Descripcion => T(
            "Invocas una ola enorme que avanza ante ti: arrolla y arrastra a los enemigos que encuentra, los deja Mojados y al final rompe con un estallido de agua que los derriba.",
            "You summon a huge wave that rushes forward: it sweeps up the enemies in its path, leaves them Wet and finally crashes in a burst of water that knocks them down.");

        public override RanuraHabilidad Ranura => RanuraHabilidad.Segunda;
        public override float Cooldown => ConfigJuramento.OleadaCooldown.Value;
        public override float CosteEstamina => ConfigJuramento.OleadaCoste.Value;
        public override Sprite Icono => Recursos.Icono(Id);

        public override string Detalles =>
            "Daño: " + N(ConfigJuramento.OleadaMultiplicador.Value) + " × arma al arrollar + " +
            N(ConfigJuramento.OleadaRompiente.Value) + " × arma al romper · " +
            N(ConfigJuramento.OleadaDistancia.Value) + " m · Ancho " + N(ConfigJuramento.OleadaAncho.Value) + " m · Derriba";

        /// <summary>Prefab de la ola que avanza; sin él, la ola se compone con salpicaduras de agua.</summary>
        public const string PrefabOla = "JD_OlaNjord";

        public override void Activar(Player jugador)
        {
            Vector3 mirar = jugador.GetLookDir();
            Vector3 dir = new Vector3(mirar.x, 0f, mirar.z).normalized;
            // Falls back to the body's facing when looking almost straight up or down.
            if (dir.sqrMagnitude < 0.001f) dir = jugador.transform.forward;
            jugador.SetLookDir(dir);
            Combate.AnimacionAtaqueSecundario(jugador);

            // The wave starts 1.5 m ahead of the player, snapped to the ground.
            Vector3 inicio = jugador.transform.position + dir * 1.5f;
            inicio.y = Combate.AlturaSuelo(inicio, jugador.transform.position.y);
            float distancia = ConfigJuramento.OleadaDistancia.Value;
            float velocidad = ConfigJuramento.OleadaVelocidad.Value;
            float ancho = ConfigJuramento.OleadaAncho.Value;
            bool propio = Propio(PrefabOla);
            if (propio)
                Efectos.EfectosRed.Reproducir(PrefabOla, inicio, Quaternion.LookRotation(dir), ancho / 7f, distancia / velocidad + 0.6f);
            Efectos.EfectosRed.Reproducir("sfx_land_water", inicio);
            Plugin.Instance.StartCoroutine(Avanzar(jugador, inicio, dir, distancia, velocidad, ancho, !propio));
        }

        private static IEnumerator Avanzar(Player jugador, Vector3 inicio, Vector3 dir, float distancia, float velocidad, float ancho, bool salpicaduras)
        {
            Vector3 lateral = Vector3.Cross(Vector3.up, dir);
            HashSet<Character> golpeados = new HashSet<Character>();
            List<Vector3> trayecto = Combate.Trayecto(inicio, dir, distancia, 0.5f, 1.6f);
            // Converts the point count to metres, with the 0.5 factor matching the step given to
            // Combate.Trayecto. Example: 21 points give 10 m.
            float recorridoMaximo = (trayecto.Count - 1) * 0.5f;
            float recorrido = 0f;
            float siguiente = 0f;
            while (recorrido < recorridoMaximo && jugador != null)
            {
                // Advances by speed times frame time and is clamped, so the last frame lands
                // exactly on the path's end.
                recorrido = Mathf.Min(recorridoMaximo, recorrido + velocidad * Time.deltaTime);
                // The Max guard avoids dividing by zero when the path has a single point.
                Vector3 punto = Combate.PuntoDeTrayecto(trayecto, recorrido / Mathf.Max(0.01f, recorridoMaximo));

                if (recorrido >= siguiente)
                {
                    // Without the prefab, three splashes across the width (at ±0.35 of ancho) play
                    // every 1.6 m. With the prefab, only a smaller centre splash plays every 3 m.
                    siguiente += salpicaduras ? 1.6f : 3f;
                    for (int l = -1; l <= 1; l++)
                        if (salpicaduras || l == 0)
                            Salpicadura(punto + lateral * (ancho * 0.35f * l), salpicaduras ? 1.3f : 0.8f);
                }

                foreach (Character enemigo in new List<Character>(Objetivos.EnemigosEnRadio(punto, ancho * 0.5f)))
                {
                    // Add fails for enemies already struck, so each enemy is hit at most once
                    // during the advance.
                    if (!golpeados.Add(enemigo)) continue;
                    if (Mathf.Abs(Vector3.Dot(enemigo.transform.position - punto, dir)) > 2.5f)
                    {
                        // Enemies more than 2.5 m ahead of or behind the front are un-marked, so
                        // they can still be hit once the front reaches them.
                        golpeados.Remove(enemigo);
                        continue;
                    }
                    float danio = Combate.DanioArma(jugador) * ConfigJuramento.OleadaMultiplicador.Value;
                    GolpeAgua(jugador, enemigo, danio, false, dir, ConfigJuramento.OleadaEmpuje.Value);
                    // No boss check is made here, unlike at the break.
                    Combate.Derribar(enemigo, dir);
                }
                // Yielding null advances the wave once per frame.
                yield return null;
            }
            if (jugador == null) yield break;

            // The break point lies 1.5 m beyond the path's end.
            Vector3 rompiente = Combate.PuntoDeTrayecto(trayecto, 1f) + dir * 1.5f;
            rompiente.y = Combate.AlturaSuelo(rompiente, rompiente.y);
            for (int s = -1; s <= 1; s++)
            {
                Vector3 lado = rompiente + lateral * (ancho * 0.33f * s);
                lado.y = Combate.AlturaSuelo(lado, rompiente.y);
                Estallido(lado, s == 0 ? 1.1f : 0.8f, 1.1f);
            }
            Efectos.EfectosRed.Reproducir("sfx_land_water", rompiente);
            Efectos.Camara.Temblor(rompiente, 1.2f, 20f);
            float danioRompiente = Combate.DanioArma(jugador) * ConfigJuramento.OleadaRompiente.Value;
            foreach (Character enemigo in new List<Character>(Objetivos.EnemigosEnRadio(rompiente, ancho * 0.6f)))
            {
                Vector3 sentido = enemigo.transform.position - rompiente;
                sentido.y = 0f;
                // Blends "away from the break point", the wave direction and an upward 0.6, then
                // normalizes, so targets are thrown forward and up.
                sentido = (sentido.normalized + dir + Vector3.up * 0.6f).normalized;
                GolpeAgua(jugador, enemigo, danioRompiente, false, sentido, enemigo.IsBoss() ? 0f : ConfigJuramento.OleadaEmpuje.Value * 0.6f);
                if (!enemigo.IsBoss()) Combate.Derribar(enemigo, sentido);
            }
        }
    }
}
