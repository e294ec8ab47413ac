using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using UnityEngine;

using Random = UnityEngine.Random;

namespace JuramentoDioses.Habilidades.Odin
{
    /// <summary>
    /// Odin's basic attack. It aims at the enemy nearest the crosshair, then runs a non-piercing
    /// line that stops at the first enemy hit.
    /// </summary>
    public class ProyectilRunico : HabilidadOdin
    {
        // Prefabs propios: runa de avance y marca
        public const string PrefabRuna = "JD_RunaProyectil";
        public const string PrefabMarca = "JD_RunaMarcado";

        public override string Id => "odin_proyectil";
        public override string Nombre => T("Proyectil Rúnico", "Runic Bolt");
        public override string Descripcion => T("Disparas una runa de poder que busca al enemigo más cercano a tu mira. Rápida y barata: el ataque básico del hechicero.", "You fire a rune of power that seeks the enemy closest to your crosshair. Fast and cheap: the sorcerer's basic attack.");
        public override RanuraHabilidad Ranura => RanuraHabilidad.Primera;

        public override float Cooldown => ConfigJuramento.ProyectilCooldown.Value;
        public override float CosteEstamina => ConfigJuramento.ProyectilCoste.Value;
        public override Sprite Icono => Recursos.Icono("odin_proyectil");
        public override string Detalles => "Daño: " + N(ConfigJuramento.ProyectilMultiplicador.Value) + " × arma (contundente) + "
            + N(ConfigJuramento.OdinBonusEspiritual.Value * 100f) + " % espiritual · Alcance " + N(ConfigJuramento.ProyectilAlcance.Value) + " m";

        public override void Activar(Player jugador)
        {
            Vector3 dir = jugador.GetLookDir().normalized;
            // Mira adonde apunta la cámara: el personaje se gira ya aunque el ataque siga en cola
            Vector3 horiz = new Vector3(dir.x, 0f, dir.z);
            // When looking almost straight up or down, the horizontal part is near zero and cannot
            // give a facing, so the facing is left as it is.
            if (horiz.sqrMagnitude > 0.001f) jugador.SetLookDir(horiz.normalized);
            // El lanzador hace SIEMPRE su animación (cada lanzamiento), aunque el ataque se demore o se encole
            Combate.AnimacionAtaqueSecundario(jugador);
            Vector3 origen = jugador.GetEyePoint() + dir * 0.8f;
            float danio = Combate.DanioArma(jugador) * ConfigJuramento.ProyectilMultiplicador.Value;
            float alcance = ConfigJuramento.ProyectilAlcance.Value;

            // Busca primero al enemigo más cercano bajo la mira (con margen de 12°) y apunta hacia él
            Character objetivo = EnemigoEnMira(origen, dir, alcance, 12f);
            // Aiming at the enemy's center can tilt the shot up or down away from the camera
            // direction.
            if (objetivo != null) dir = (objetivo.GetCenterPoint() - origen).normalized;

            EfectosRed.Reproducir("fx_DvergerMage_Mistile_die", origen);
            EfectosRed.Reproducir("sfx_stafforbofahri_cast", origen);
            float velocidad = ConfigJuramento.ProyectilVelocidad.Value;
            // The visual only plays when the custom prefab exists. Damage comes from the coroutine
            // either way.
            if (CatalogoEfectos.TienePropio(PrefabRuna))
            {
                // The 1.3 radius must match the radius passed to Linea below, or the visual stops
                // somewhere other than the hit. For example, 20 m at 40 m/s lasts 0.55 s.
                float llegada = DistanciaImpacto(origen, dir, alcance, 1.3f);
                // Efecto visual de la runa, que dura hasta que llega al punto de impacto
                EfectosRed.Reproducir(PrefabRuna, origen, Quaternion.LookRotation(dir), 1.8f, llegada / velocidad + 0.05f);
            }
            Plugin.Instance.StartCoroutine(Linea(jugador, origen, dir, alcance, danio, false, false, velocidad, 1.3f, 1.5f));
        }

        // Enemigo más cercano dentro de un cono alrededor de la mira, sin obstáculos
        internal static Character EnemigoEnMira(Vector3 origen, Vector3 dir, float alcance, float grados)
        {
            // Starting at the cone width keeps only enemies strictly inside it. Each pick narrows
            // the cone, so the smallest angle wins.
            Character elegido = null;
            float mejorAngulo = grados;
            // A sphere centered at half range with radius half + 2 covers the whole segment. For
            // example, a 30 m range searches 17 m around a point 15 m ahead.
            foreach (var e in Objetivos.EnemigosEnRadio(origen + dir * (alcance * 0.5f), alcance * 0.5f + 2f))
            {
                Vector3 a = e.GetCenterPoint() - origen;
                // The sphere reaches past the range, so far enemies are dropped here.
                if (a.magnitude > alcance) continue;
                float ang = Vector3.Angle(dir, a);
                if (ang >= mejorAngulo) continue;
                if (Physics.Linecast(origen, e.GetCenterPoint(), Combate.MascaraSuelo)) continue;
                elegido = e;
                mejorAngulo = ang;
            }
            return elegido;
        }

        // Dónde se para la runa: donde termina la línea o donde está el primer enemigo al que iría golpeando
        internal static float DistanciaImpacto(Vector3 origen, Vector3 dir, float alcance, float radio)
        {
            var camino = CaminoAereo(origen, dir, alcance);
            // For example, 41 points PasoCamino apart give 20 m.
            float llegada = (camino.Count - 1) * PasoCamino;   // hasta donde llega por el aire (puede saltarse un obstáculo)
            foreach (var e in Objetivos.EnemigosEnRadio(origen + dir * (alcance * 0.5f), alcance * 0.5f + 2f))
            {
                Vector3 a = e.GetCenterPoint() - origen;
                float pos = Vector3.Dot(a, dir);
                // pos is the distance along dir. Enemies behind the origin, or past the current
                // stop, are ignored.
                if (pos < 0f || pos > llegada) continue;
                // A hit is counted when the side offset is within radius + body radius. The stop
                // moves to the enemy's front surface but never below 0.5 m, and it only ever
                // shrinks.
                if ((a - dir * pos).magnitude <= radio + e.GetRadius())
                    llegada = Mathf.Max(0.5f, pos - e.GetRadius());
            }
            return llegada;
        }

        // Línea de poder: avanza por el aire impactando enemigos.
        // atraviesa = atraviesa a todos (lanza espectral); marcar = deja "Marcado" (flechas rúnicas).
        internal static IEnumerator Linea(Player jugador, Vector3 origen, Vector3 dir, float distancia, float danio,
            bool atraviesa, bool marcar, float velocidad = 60f, float radio = 1.2f, float espaciado = 2.5f)
        {
            // La runa viaja por el AIRE siguiendo el terreno:
            // se hace el camino y se recorre dibujando perlas en él, así la longitud y las curvas se ven.
            var camino = CaminoAereo(origen, dir, distancia);
            // The requested distance is only an upper bound; the line stops where the aerial path
            // ends.
            distancia = (camino.Count - 1) * PasoCamino;   // la línea de tramos llega hasta donde alcanza por el aire
            // Each enemy is hit at most once per line.
            var golpeados = new HashSet<Character>();
            float recorrido = 0f;
            float siguienteEstela = 0f;
            while (recorrido < distancia && jugador != null)
            {
                // Clamping makes the last frame land exactly on the end point.
                recorrido = Mathf.Min(distancia, recorrido + velocidad * Time.deltaTime);
                // The Max guard avoids dividing by zero when the path is only the origin.
                Vector3 pos = Combate.PuntoDeTrayecto(camino, recorrido / Mathf.Max(0.01f, distancia));
                // A trail effect plays every espaciado metres. For example, 1.5 m spacing over 20
                // m gives about 14 effects.
                if (recorrido >= siguienteEstela)
                {
                    siguienteEstela += espaciado;
                    EfectosRed.Reproducir("fx_DvergerMage_Mistile_attack", pos);
                }
                foreach (var e in new List<Character>(Objetivos.EnemigosEnRadio(pos, radio)))
                {
                    if (!golpeados.Add(e)) continue;
                    DanioRunico.Golpe(jugador, e, danio, atraviesa, dir, atraviesa ? 15f : 10f);
                    EfectosRed.Reproducir("fx_DvergerMage_Mistile_die", e.GetCenterPoint());
                    if (marcar) EstadosJuramento.Aplicar(e, EstadosJuramento.Marcado);
                    // A non-piercing line ends at its first hit and skips the end burst.
                    if (!atraviesa) yield break;
                }
                // One step per frame. The speed is in metres per second through deltaTime.
                yield return null;
            }
            // Estallido al final del camino (donde se para la runa)
            EfectosRed.Reproducir("fx_DvergerMage_Mistile_die", camino[camino.Count - 1]);
        }

        // El camino aéreo de la runa: tramos de 0.5 m por el aire; salta los obstáculos bajos (los esquiva
        // por encima) y para en las altas. Devuelve los puntos de la línea recta hasta donde llegue.
        internal static List<Vector3> CaminoAereo(Vector3 origen, Vector3 dir, float distancia)
        {
            var camino = new List<Vector3> { origen };
            Vector3 seguro = origen;
            // The 0.001 absorbs float drift so the step landing exactly on distancia is kept. For
            // example, 20 m gives at most 40 steps.
            for (float d = PasoCamino; d <= distancia + 0.001f; d += PasoCamino)
            {
                // Each step starts from the last accepted point, so height gained over a low
                // obstacle carries forward.
                Vector3 punto = seguro + dir * PasoCamino;
                float suelo = Combate.AlturaSuelo(punto, punto.y + 1.5f);
                if (punto.y < suelo + AlturaSobreSuelo)
                {
                    // The height limit is measured from the previous point, so a slope climbed
                    // gradually can keep going.
                    if (suelo + AlturaSobreSuelo - seguro.y > 1.2f) break; // muro muy alto: no lo salta
                    punto.y = suelo + AlturaSobreSuelo;                   // salta: esquiva por encima
                }
                // Any ground-mask geometry between two consecutive points ends the path there.
                if (Physics.Linecast(seguro, punto, Combate.MascaraSuelo)) break; // bloqueo entre tramos
                camino.Add(punto);
                seguro = punto;
            }
            return camino;
        }

        private const float PasoCamino = 0.5f;        // longitud de cada tramo aéreo
        private const float AlturaSobreSuelo = 0.9f;  // la runa flota a esta altura sobre el terreno
    }
}
