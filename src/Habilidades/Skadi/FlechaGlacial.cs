using System.Collections.Generic;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Skadi
{
    /// <summary>
    /// Flecha Glacial: lanza una flecha de hielo que Congela al objetivo alcanzado y ralentiza
    /// a los cercanos. Consume una flecha normal, o un virote con ballesta.
    /// </summary>
    public class FlechaGlacial : HabilidadSkadi
    {
        public override string Id => "skadi_flecha_glacial";
        public override string Nombre => Habilidad.T("Flecha Glacial", "Glacial Arrow");
        public override string Descripcion =>
            Habilidad.T("Disparas una flecha de hielo que Congela al objetivo y ralentiza a los enemigos cercanos. Gasta una flecha (o un virote, con ballesta).",
                        "You shoot an ice arrow that Freezes the target and slows nearby enemies. Uses one arrow (or one bolt with a crossbow).");
        public override RanuraHabilidad Ranura => RanuraHabilidad.Primera;
        public override float Cooldown => ConfigJuramento.FlechaCooldown.Value;
        public override float CosteEstamina => ConfigJuramento.FlechaCoste.Value;
        public override Sprite? Icono => Recursos.Icono("skadi_flecha");

        public override string Detalles =>
            $"Daño: {N(ConfigJuramento.FlechaMultiplicador.Value)} × (arco + flecha), mitad hielo · Congela {N(ConfigJuramento.DuracionCongelado.Value)} s · Ralentiza en {N(ConfigJuramento.FlechaRadioRalentizar.Value)} m · Gasta 1 flecha";

        public override string? MotivoNoUsable(Player jugador)
        {
            var basico = base.MotivoNoUsable(jugador);
            if (basico != null) return basico;
            var flecha = Combate.BuscarFlecha(jugador);
            // A missing item and an empty stack both block use.
            if (flecha == null || flecha.m_stack <= 0)
                return Habilidad.T("Necesitas flechas (o virotes, con ballesta) en el inventario",
                                   "You need arrows (or bolts, with a crossbow) in your inventory");
            // The ammo must define a projectile prefab, because Activar reads it directly without
            // checking it.
            if (flecha.m_shared.m_attack?.m_attackProjectile == null)
                return Habilidad.T("Esta munición no sirve para la Flecha Glacial",
                                   "This ammo can't be used for Glacial Arrow");
            return null;
        }

        public override void Activar(Player jugador)
        {
            var arma = jugador.GetCurrentWeapon();
            // Relies on MotivoNoUsable having found ammo. If other ammo is already equipped, it
            // stays equipped while this item is fired and spent.
            var municion = Combate.BuscarFlecha(jugador);
            // Si no hay munición equipada, equipamos la encontrada antes de disparar.
            if (jugador.GetAmmoItem() == null) jugador.EquipItem(municion, false);
            var prefab = municion.m_shared.m_attack.m_attackProjectile;

            // Disparamos nosotros a mano. El personaje se gira en horizontal hacia donde mira;
            // la flecha sale en la dirección de la mirada.
            Vector3 mira = jugador.GetLookDir().normalized;
            // Only the horizontal part turns the body. When looking almost straight up or down
            // (horizontal length under about 0.03), the facing is left unchanged.
            Vector3 mira2D = new Vector3(mira.x, 0f, mira.z);
            if (mira2D.sqrMagnitude > 0.001f) jugador.SetLookDir(mira2D.normalized);
            // El punto de salida se desplaza hacia adelante para no chocar con el propio lanzador.
            var origen = jugador.GetEyePoint() + mira * 0.6f + Vector3.down * 0.15f;
            var proyectil = Object.Instantiate(prefab, origen, Quaternion.LookRotation(mira));
            var comp = proyectil.GetComponent<IProjectile>();
            // An incompatible prefab is destroyed and the function returns before any ammo is
            // removed.
            if (comp == null)
            {
                Object.Destroy(proyectil);
                Registro.Aviso($"La munición '{municion.m_shared.m_name}' no tiene proyectil compatible.");
                return;
            }

            // Mitad de pinchazo y mitad de hielo.
            float danio = Combate.DanioArco(jugador) * ConfigJuramento.FlechaMultiplicador.Value * Combate.MultiplicadorHabilidad(jugador);
            var hit = new HitData();
            hit.m_damage.m_pierce = danio * 0.5f;
            hit.m_damage.m_frost = danio * 0.5f;
            hit.m_statusEffectHash = EstadosJuramento.Congelado.NameHash();
            // Falls back to the Bows skill when no weapon is held.
            hit.m_skill = arma?.m_shared.m_skillType ?? Skills.SkillType.Bows;
            hit.m_pushForce = 10f;
            hit.m_ranged = true;
            hit.m_blockable = true;
            hit.m_dodgeable = true;
            hit.m_hitType = HitData.HitType.PlayerHit;
            hit.SetAttacker(jugador);

            comp.Setup(jugador, mira * ConfigJuramento.FlechaVelocidad.Value, 30f, hit, arma, municion);
            // The arrow is removed only after the projectile has been set up.
            jugador.GetInventory().RemoveItem(municion, 1);

            // Una estela de cristales que sigue a la flecha mientras viaja.
            var estela = CatalogoEfectos.Prefab("vfx_FrostOrbs");
            if (estela != null)
                Object.Destroy(Object.Instantiate(estela, proyectil.transform.position, Quaternion.identity, proyectil.transform), 4f);
            EfectosRed.Reproducir("fx_iceshard_launch", origen, Quaternion.LookRotation(mira), 1f, EfectosRed.VidaPorDefecto);
            EfectosRed.Reproducir("sfx_dverger_ice_projectile_start", origen);
        }

        /// <summary>Lo que pasa cuando la flecha da en algo: congela y, de paso, ralentiza a los cercanos.</summary>
        public static void AlImpactar(Player jugador, Character objetivo, Vector3 punto)
        {
            EfectosRed.Reproducir("vfx_ColdBall_Hit", punto);
            EfectosRed.Reproducir("fx_DvergerMage_Ice_hit", punto);
            EfectosRed.Reproducir("sfx_ice_hit", punto);
            EstadosJuramento.Aplicar(objetivo, EstadosJuramento.Congelado);

            float radio = ConfigJuramento.FlechaRadioRalentizar.Value;
            foreach (var cercano in new List<Character>(Objetivos.EnemigosEnRadio(punto, radio)))
            {
                // The struck target is skipped, so it is only frozen, not also slowed.
                if (cercano == objetivo) continue;
                EstadosJuramento.Aplicar(cercano, EstadosJuramento.Ralentizado);
            }
        }
    }
}
