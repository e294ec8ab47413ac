/*
 * Animates a lightning strike built from child LineRenderers named Rayo, Halo and Rama1 to Rama4,
 * plus an optional Light and an Impacto renderer. Start draws a jagged trunk from a random point
 * 40 units up down to Vector3.zero, with up to four branches. Update then drives one shared _Alfa
 * value through a flash, a dip, a redrawn second strike and a linear fade.
 */
using UnityEngine;

namespace JuramentoDioses.Efectos
{
    /// <summary>
    /// Un rayo, entero por código y partido de verdad.
    ///
    /// Se dibuja con LineRenderer: un tronco quebrado desde lo alto hasta el punto de
    /// impacto, un halo sobre él y hasta cuatro ramas, con un destello, un corte y una
    /// segunda descarga antes de apagarse.
    /// </summary>
    public class RayoProcedural : MonoBehaviour
    {
        private static readonly int Alfa = Shader.PropertyToID("_Alfa");

        private const float Altura = 40f;
        /// <summary>
        /// This is where the fade reaches zero. From 0.45 to 0.5 s the intensity stays at 0 and the
        /// lines stay hidden.
        /// </summary>
        private const float Duracion = 0.45f;

        private readonly LineRenderer[] _ramas = new LineRenderer[4];
        private LineRenderer _rayo;
        private LineRenderer _halo;
        private Light _luz;
        private Renderer _impacto;
        private MaterialPropertyBlock _bloque;
        private float _inicio;
        private bool _segundaForma;

        private void Start()
        {
            _rayo = Buscar("Rayo");
            _halo = Buscar("Halo");
            for (int i = 0; i < _ramas.Length; i++) _ramas[i] = Buscar("Rama" + (i + 1));
            _luz = GetComponentInChildren<Light>(true);
            var impacto = transform.Find("Impacto");
            _impacto = impacto != null ? impacto.GetComponent<Renderer>() : null;
            _bloque = new MaterialPropertyBlock();
            _inicio = Time.time;
            Dibujar();
            Aplicar(1f);
        }

        private LineRenderer Buscar(string nombre)
        {
            var t = transform.Find(nombre);
            return t != null ? t.GetComponent<LineRenderer>() : null;
        }

        private void Update()
        {
            float t = Time.time - _inicio;
            float intensidad;
            // Timeline in seconds: from 0 to 0.06 full, from 0.06 to 0.11 at 0.15, and from 0.11
            // to 0.18 full with one redraw, then a linear fade. For example, at t = 0.315 the
            // intensity is 1 − 0.135/0.27 = 0.5.
            if (t < 0.06f) intensidad = 1f;            // destello fuerte
            else if (t < 0.11f) intensidad = 0.15f;    // breve corte
            else if (t < 0.18f)
            {
                if (!_segundaForma) { _segundaForma = true; Dibujar(0.35f); } // segunda descarga
                intensidad = 1f;
            }
            else intensidad = Mathf.Clamp01(1f - (t - 0.18f) / (Duracion - 0.18f));
            Aplicar(intensidad);
            // Disabling the component stops Update and leaves the last applied values in place,
            // but the GameObject is not destroyed here.
            if (t > 0.5f) enabled = false;
        }

        private void Aplicar(float intensidad)
        {
            float escala = transform.lossyScale.y;
            var lineas = new[] { _rayo, _halo, _ramas[0], _ramas[1], _ramas[2], _ramas[3] };
            foreach (var lr in lineas)
            {
                if (lr == null) continue;
                lr.enabled = intensidad > 0.01f;
                lr.GetPropertyBlock(_bloque);
                // El halo va más tenue que el tronco.
                _bloque.SetFloat(Alfa, lr == _halo ? intensidad * 0.45f : intensidad);
                lr.SetPropertyBlock(_bloque);
            }
            if (_impacto != null)
            {
                _impacto.GetPropertyBlock(_bloque);
                _bloque.SetFloat(Alfa, intensidad * 0.4f);
                _impacto.SetPropertyBlock(_bloque);
            }
            // The light follows the object's vertical world scale, floored at 0.5. At full
            // intensity a scale of 2 gives 5.2 and a scale of 0.2 gives 1.3.
            if (_luz != null) _luz.intensity = 2.6f * intensidad * Mathf.Max(0.5f, escala);
        }

        private void Dibujar(float variacion = 1f)
        {
            if (_rayo == null) return;
            // The start point shifts up to 6 units per horizontal axis. Variacion only scales the
            // trunk's jaggedness, so the second strike, at 0.35, comes out straighter.
            Vector3 inicio = new Vector3(Random.Range(-6f, 6f), Altura, Random.Range(-6f, 6f));
            Vector3[] tronco = Quebrado(inicio, Vector3.zero, 6, 7f * variacion);
            Asignar(_rayo, tronco);
            Asignar(_halo, tronco);

            foreach (var lr in _ramas)
            {
                if (lr == null) continue;
                // Clearing the points hides a branch 25% of the time, so anywhere from zero to
                // four branches show.
                if (Random.value < 0.25f) { lr.positionCount = 0; continue; }
                // With 65 trunk points, this yields an index from 10 to 47 (the upper bound is
                // exclusive), so branches leave the trunk away from both ends.
                int desde = Random.Range(tronco.Length / 6, tronco.Length * 3 / 4);
                Vector3 p = tronco[desde];
                Vector3 dir = new Vector3(Random.Range(-1f, 1f), -Random.Range(0.6f, 1.4f), Random.Range(-1f, 1f)).normalized;
                // Length is 25 to 50% of the start height, so higher branches reach farther. The
                // end point is kept at or above a height of 0.5.
                float largo = p.y * Random.Range(0.25f, 0.5f);
                Vector3 destino = p + dir * largo;
                destino.y = Mathf.Max(destino.y, 0.5f);
                Asignar(lr, Quebrado(p, destino, 4, largo * 0.18f));
            }
        }

        private static void Asignar(LineRenderer lr, Vector3[] puntos)
        {
            if (lr == null) return;
            lr.positionCount = puntos.Length;
            lr.SetPositions(puntos);
        }

        /// <summary>Línea quebrada por punto medio con desplazamiento decreciente.</summary>
        private static Vector3[] Quebrado(Vector3 a, Vector3 b, int niveles, float desvio)
        {
            // With n levels there are 2^n + 1 points. Each pass fills the midpoints of spans of
            // width paso and then halves it; with 4 levels, that is 17 points, filled 1, 2, 4 and
            // 8 at a time. Offsets shrink by 0.55 per level, and vertical jitter is 30% of
            // horizontal.
            int segmentos = 1 << niveles;
            var puntos = new Vector3[segmentos + 1];
            puntos[0] = a;
            puntos[segmentos] = b;
            for (int paso = segmentos; paso > 1; paso /= 2)
            {
                for (int i = 0; i < segmentos; i += paso)
                {
                    Vector3 medio = (puntos[i] + puntos[i + paso]) * 0.5f;
                    medio += new Vector3(
                        Random.Range(-desvio, desvio),
                        Random.Range(-desvio, desvio) * 0.3f,
                        Random.Range(-desvio, desvio));
                    puntos[i + paso / 2] = medio;
                }
                desvio *= 0.55f;
            }
            return puntos;
        }
    }
}
