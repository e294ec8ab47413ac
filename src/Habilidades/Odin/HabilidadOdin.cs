/*
 * DanioRunico turns a raw damage figure into hit data for Odin abilities. Golpe hands Rellenar to
 * Combate.Golpe as the callback that fills each hit, and HabilidadOdin only pins the class to
 * Odin.
 */
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Odin
{
    // Daño contundente (o perforante) + el bonus espiritual de Odín
    internal static class DanioRunico
    {
        public static void Rellenar(HitData hit, Player lanzador, float danio, bool perforante)
        {
            danio *= Combate.MultiplicadorHabilidad(lanzador);
            if (perforante) hit.m_damage.m_pierce = danio; else hit.m_damage.m_blunt = danio;
            // Spirit uses the already scaled value: 100 damage with a multiplier of 1.2 gives 120
            // pierce or blunt, and a bonus of 0.25 adds 30 spirit.
            hit.m_damage.m_spirit = danio * ConfigJuramento.OdinBonusEspiritual.Value;
        }

        public static void Golpe(Player lanzador, Character objetivo, float danio, bool perforante, Vector3 dir, float empuje = 0f)
        {
            Combate.Golpe(lanzador, objetivo, dir, empuje, hit => Rellenar(hit, lanzador, danio, perforante));
        }
    }

    public abstract class HabilidadOdin : Habilidad
    {
        public override ClaseDios Clase => ClaseDios.Odin;
    }
}
