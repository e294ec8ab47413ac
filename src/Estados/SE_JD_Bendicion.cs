/*
 * Cancels every hit on the bearer by scaling it to zero, and heals a configured fraction of
 * maximum health once per accumulated second.
 */
using JuramentoDioses.Configuracion;
using UnityEngine;

namespace JuramentoDioses.Estados
{
    /// <summary>
    /// Bendición de Fólkvangr: los golpes se anulan del todo y el jugador
    /// se regenera cada segundo.
    /// </summary>
    public class SE_JD_Bendicion : SE_JD_Base
    {
        private float _acumulado;

        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.Bendicion;

        public override void OnDamaged(HitData hit, Character attacker)
        {
            base.OnDamaged(hit, attacker);
            if (hit == null || m_character == null) return;
            hit.ApplyModifier(0f);
        }

        public override void UpdateStatusEffect(float dt)
        {
            base.UpdateStatusEffect(dt);
            // One second is subtracted per heal, so leftover time carries over. For example, 0.7
            // then 0.5 heals at 1.2 and keeps 0.2. With BendicionRegeneracion at 0.02 and 500
            // maximum health, each heal restores 10.
            _acumulado += dt;
            if (_acumulado < 1f || m_character == null || m_character.IsDead()) return;
            _acumulado -= 1f;
            m_character.Heal(m_character.GetMaxHealth() * ConfigJuramento.BendicionRegeneracion.Value, true);
        }
    }
}
