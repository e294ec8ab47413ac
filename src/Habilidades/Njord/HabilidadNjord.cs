using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Njord
{
    /// <summary>
    /// Base de las habilidades del juramento de Njord, el dios-mar: golpes de agua que dejan Mojado al
    /// objetivo, salpicaduras y estallidos de agua.
    /// </summary>
    public abstract class HabilidadNjord : Habilidad
    {
        public override ClaseDios Clase => ClaseDios.Njord;

        /// <summary>
        /// Golpe de agua: daño perforante o contundente con el multiplicador de habilidad del jugador, con
        /// empuje en la dirección dada, y deja Mojado al objetivo.
        /// </summary>
        internal static void GolpeAgua(Player jugador, Character objetivo, float danio, bool perforante,
            Vector3 dir, float empuje)
        {
            // The multiplier scales the raw damage. For example, 50 damage with a multiplier of
            // 1.2 gives 60.
            float mult = Combate.MultiplicadorHabilidad(jugador);
            Combate.Golpe(jugador, objetivo, dir, empuje, (hit) =>
            {
                // Each hit carries one damage type, pierce or blunt, never both.
                if (perforante)
                {
                    hit.m_damage.m_pierce = danio * mult;
                }
                else
                {
                    hit.m_damage.m_blunt = danio * mult;
                }
            });
            // Wet is applied on every call, after the hit.
            EstadosJuramento.Aplicar(objetivo, EstadosJuramento.Mojado);
        }

        /// <summary>Salpicadura: salta un estallido de agua de Valheim en el punto. Lo habitual de Njord.</summary>
        internal static void Salpicadura(Vector3 punto, float escala = 1f)
        {
            EfectosRed.Reproducir("fx_WaterImpact_Big", punto, Quaternion.identity, escala, EfectosRed.VidaPorDefecto);
        }

        /// <summary>¿El efecto propio está importado y activo en la config? Cada habilidad decide su alternativa.</summary>
        internal static bool Propio(string prefab)
        {
            // Both must hold: turning the option off disables the effect even if the prefab is
            // imported.
            return ConfigJuramento.EfectosUnityNjord.Value && CatalogoEfectos.TienePropio(prefab);
        }

        /// <summary>
        /// Estallido de agua: el géiser propio con un giro al azar si está importado y activo, más la
        /// salpicadura habitual de Njord.
        /// </summary>
        internal static void Estallido(Vector3 punto, float escala, float vida = 1.1f)
        {
            if (Propio(GeiserDeMarea.PrefabGeiser))
            {
                // A random turn around the vertical axis keeps repeated geysers from looking
                // identical.
                EfectosRed.Reproducir(GeiserDeMarea.PrefabGeiser, punto, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f),
                    escala, vida);
            }
            // The splash grows with the scale. For example, scale 2 gives 1.2 + 0.8 = 2.0.
            Salpicadura(punto, 1.2f + escala * 0.4f);
        }
    }
}
