using Combate = JuramentoDioses.Habilidades.Combate;
using UnityEngine;

namespace JuramentoDioses.Efectos
{
    /// <summary>
    /// Mueve, gira y desvanece un efecto ya creado según su ComportamientoEfecto.
    ///
    /// Al final deja de emitir partículas y, si se pide, lo aplasta en vertical, para que
    /// el efecto no se corte de golpe al destruirlo.
    /// </summary>
    public class EfectoPropio : MonoBehaviour
    {
        private static readonly int Alfa = Shader.PropertyToID("_Alfa");
        private static readonly int Ambiente = Shader.PropertyToID("_JD_Ambiente");

        private const float Desvanecer = 0.6f;

        private ComportamientoEfecto _comportamiento;
        private float _velocidad;
        private float _vida;
        private float _inicio;
        private Vector3 _escala;
        private Transform _giro;
        private Renderer[] _renders;
        private MaterialPropertyBlock _bloque;
        private bool _apagado;

        public void Iniciar(ComportamientoEfecto comportamiento, float vida)
        {
            // Lightning hands the whole effect to RayoProcedural and returns before _comportamiento is set.
            // Update then only pushes the ambient colour and does no movement or fading.
            if (comportamiento.Rayo)
            {
                gameObject.AddComponent<RayoProcedural>();
                return;
            }
            _comportamiento = comportamiento;
            // Velocidad is evaluated once, so a random range gives each instance a fixed speed.
            _velocidad = comportamiento.Velocidad != null ? comportamiento.Velocidad() : 0f;
            _vida = vida;
            _inicio = Time.time;
            _escala = transform.localScale;
            _giro = transform.Find("Giro");
            _renders = GetComponentsInChildren<Renderer>(true);
            _bloque = new MaterialPropertyBlock();
        }

        private void Update()
        {
            // Pasa cada cuadro la luz de ambiente real a los sombreadores de los efectos.
            Shader.SetGlobalColor(Ambiente, RenderSettings.ambientSkyColor);
            if (_comportamiento == null) return;
            if (_velocidad > 0f)
            {
                Vector3 nuevo = transform.position + transform.forward * (_velocidad * Time.deltaTime);
                // Ground-hugging eases the height toward the ground at rate 10 per second; at 60
                // fps, each frame closes about a sixth of the gap. SobreSuelo can only raise the
                // effect, never lower it.
                if (_comportamiento.PegadoAlSuelo)
                    nuevo.y = Mathf.Lerp(nuevo.y, Combate.AlturaSuelo(nuevo, nuevo.y), 10f * Time.deltaTime);
                else if (_comportamiento.SobreSuelo > 0f)
                    nuevo.y = Mathf.Max(nuevo.y, Combate.AlturaSuelo(nuevo, nuevo.y + 1.5f) + _comportamiento.SobreSuelo);
                transform.position = nuevo;
            }
            if (_giro != null && !Mathf.Approximately(_comportamiento.Giro, 0f))
                _giro.Rotate(0f, 0f, _comportamiento.Giro * Time.deltaTime, Space.Self);

            float vivido = Time.time - _inicio;
            float quedan = _vida - vivido;
            // Aparece en un cuarto de segundo y se desvanece en los últimos instantes.
            float alfa = Mathf.Clamp01(vivido / 0.25f) * Mathf.Clamp01(quedan / Desvanecer);

            // With vida 6, alpha rises from 0 to 1 over the first 0.25 s and falls to 0 from 5.4 s
            // to 6 s. Particle renderers are skipped because they fade by having emission stopped.
            foreach (var render in _renders)
            {
                if (render == null || render is ParticleSystemRenderer) continue;
                render.GetPropertyBlock(_bloque);
                _bloque.SetFloat(Alfa, alfa);
                render.SetPropertyBlock(_bloque);
            }

            if (quedan < Desvanecer)
            {
                // Emission is turned off only once, on the first frame of the fade.
                if (!_apagado)
                {
                    _apagado = true;
                    // Deja de echar partículas nuevas para que las que ya hay se apaguen solas.
                    foreach (var ps in GetComponentsInChildren<ParticleSystem>())
                    {
                        var em = ps.emission; em.enabled = false;
                    }
                }
                if (_comportamiento.Aplastar)
                {
                    // Se encoge en vertical hasta desaparecer.
                    float k = Mathf.Clamp01(quedan / Desvanecer);
                    // k goes from 1 to 0 over the last 0.6 s. It scales the size saved in Iniciar,
                    // which already includes any multiplier from CrearLocal.
                    transform.localScale = new Vector3(_escala.x, _escala.y * k, _escala.z);
                }
            }
        }
    }
}
