/*
 * Heals a configured total fraction of maximum health spread over the effect's duration, one heal
 * per accumulated second.
 */
using JuramentoDioses.Configuracion;
using UnityEngine;

namespace JuramentoDioses.Estados
{
    /// <summary>Luz de Freyja: regenera la vida total repartida en la duración.</summary>
    public class SE_JD_LuzRegeneracion : SE_JD_Base
    {
        private float _acumulado;

        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.LuzRegeneracion;

        public override void UpdateStatusEffect(float dt)
        {
            base.UpdateStatusEffect(dt);
            _acumulado += dt;
            if (_acumulado < 1f || m_character == null || m_character.IsDead()) return;
            _acumulado -= 1f;
            // Max(1, m_ttl) keeps a zero or tiny duration from dividing by zero. For example,
            // LuzRegeneracion at 0.5 over 10 s heals 5% of maximum health each second.
            float curacionPorSegundo = ConfigJuramento.LuzRegeneracion.Value / Mathf.Max(1f, m_ttl);
            m_character.Heal(m_character.GetMaxHealth() * curacionPorSegundo, true);
        }
    }
}
