/*
 * Shields the bearer with a pool of absorption sized from maximum health. OnDamaged shrinks each
 * hit by the part the pool takes and reflects a share of it as fire to enemy attackers, at most
 * once every half second. When the pool runs out, Romper sets the broken flag, removes the golden
 * visual and triggers a burst sized from everything absorbed. IsDone then ends the effect early.
 */
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using UnityEngine;

namespace JuramentoDioses.Estados
{
    /// <summary>
    /// Égida: escudo dorado que absorbe el daño entrante (% de la vida máxima).
    /// Cuando se rompe, estalla con daño según lo absorbido.
    /// </summary>
    public class SE_JD_Egida : SE_JD_Base
    {
        private float _restante;
        private float _totalAbsorbido;
        private float _proximoReflejo;   // tope de un reflejo por cada medio segundo
        private bool _roto;

        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.Egida;

        public override void Setup(Character character)
        {
            base.Setup(character);
            _restante = character != null ? character.GetMaxHealth() * ConfigJuramento.EgidaAbsorcion.Value : 0f;
            _totalAbsorbido = 0f;
            _proximoReflejo = 0f;
            _roto = false;
        }

        /// <summary>
        /// The broken flag ends the effect as soon as the shield is spent, before its time runs
        /// out.
        /// </summary>
        public override bool IsDone() => _roto || base.IsDone();

        public override void OnDamaged(HitData hit, Character attacker)
        {
            base.OnDamaged(hit, attacker);
            if (_roto || hit == null || m_character == null) return;
            float danio = hit.GetTotalDamage();
            // Returns early for hits with no damage, which also keeps the division below from
            // dividing by zero.
            if (danio <= 0f) return;
            // For example, with 30 left and a 50 damage hit, the shield absorbs 30 and the hit is
            // scaled by 0.4 down to 20. The pool drops to 0 and the shield breaks.
            float absorbido = Mathf.Min(_restante, danio);
            hit.ApplyModifier(1f - absorbido / danio);
            _restante -= absorbido;
            _totalAbsorbido += absorbido;
            EfectosRed.Reproducir("fx_StaffShield_Hit", m_character.GetCenterPoint());
            // Reflejo: pegar al escudo hiere también al que ataca (tope: medio segundo).
            if (attacker != null && Habilidades.Objetivos.EsEnemigo(attacker)
                && Time.time >= _proximoReflejo)
            {
                _proximoReflejo = Time.time + 0.5f;
                // The reflection is computed from the absorbed amount, not from the full hit. With
                // 30 absorbed and EgidaReflejo at 0.5, the attacker takes 15 fire damage.
                float reflejo = absorbido * ConfigJuramento.EgidaReflejo.Value;
                if (reflejo > 0f)
                {
                    Vector3 desde = attacker.transform.position - m_character.transform.position;
                    Habilidades.Combate.Golpe(m_character, attacker, desde, 10f, h => h.m_damage.m_fire = reflejo);
                    EfectosRed.Reproducir("fx_StaffShield_Hit", attacker.GetCenterPoint());
                }
            }
            // The 0.01 margin treats small floating-point leftovers as an empty shield.
            if (_restante <= 0.01f) Romper();
        }

        private void Romper()
        {
            _roto = true;
            Vector3 centro = m_character.GetCenterPoint();
            EfectosRed.Reproducir("fx_StaffShield_Break", centro);
            EfectosRed.Reproducir("sfx_shieldgenerator_shutdown", centro);
            EstadosJuramento.QuitarVisual(m_character, EstadosJuramento.Egida);
            Habilidades.Combos.EstallidoEgida(m_character, _totalAbsorbido * ConfigJuramento.EgidaDanioEstallido.Value);
        }
    }
}
