using JuramentoDioses.Configuracion;
using UnityEngine;

namespace JuramentoDioses.Estados
{
    // Furia de Surtr: el fuego de Muspelheim arde en el jugador — más velocidad y más
    // daño, como Ira de Thor pero por el lado del fuego.
    public class SE_JD_FuriaDeSurtr : SE_JD_Base
    {
        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.FuriaDeSurtr;

        public override void ModifySpeed(float baseSpeed, ref float speed, Character character, Vector3 dir)
        {
            // Speed gets half the bonus: FuriaBonus 0.4 gives speed ×1.2 and damage ×1.4.
            speed *= 1f + ConfigJuramento.FuriaBonus.Value * 0.5f;
        }

        public override void ModifyAttack(Skills.SkillType skill, ref HitData hitData)
        {
            hitData.m_damage.Modify(1f + ConfigJuramento.FuriaBonus.Value);
        }
    }
}
