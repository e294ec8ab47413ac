using System.Collections.Generic;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Freyja
{
    /// <summary>
    /// Represalia Valquiria: al bloquear, estalla con daño de fuego contra los enemigos cercanos. Lleva
    /// enfriamiento propio para no repetir el estallido, el sonido y el temblor en cada bloqueo.
    /// </summary>
    public static class RepresaliaValquiria
    {
        /// <summary>
        /// This is a single static timestamp, so every caller shares one cooldown.
        /// </summary>
        private static float _proxima;

        public static void AlBloquear(Player jugador)
        {
            // Blocks during the cooldown do nothing at all: no effects and no damage.
            if (jugador == null || Time.time < _proxima) return;
            // The cooldown is set before any effect or hit, so a block that comes in again during
            // this call can't fire twice.
            _proxima = Time.time + ConfigJuramento.RepresaliaEnfriamiento.Value;

            Vector3 punto = jugador.GetCenterPoint();
            EfectosRed.Reproducir("fx_FallenValkyrie_projectile_explosion", punto, Quaternion.identity, 0.8f, EfectosRed.VidaPorDefecto);
            EfectosRed.Reproducir("sfx_metal_shield_blocked_overlay", punto);
            Camara.Temblor(punto, 0.4f, 20f);

            // Damage is fire only and is scaled by weapon damage, RepresaliaDanio and the skill
            // multiplier, all read at the moment of the block.
            float danio = Combate.DanioArma(jugador) * ConfigJuramento.RepresaliaDanio.Value *
                Combate.MultiplicadorHabilidad(jugador);
            foreach (Character enemigo in new List<Character>(Objetivos.EnemigosEnRadio(punto, ConfigJuramento.RepresaliaRadio.Value)))
            {
                Vector3 sentido = enemigo.transform.position - punto;
                Combate.Golpe(jugador, enemigo, sentido, 50f, hit => hit.m_damage.m_fire = danio);
                Combate.Derribar(enemigo, sentido);
            }
        }
    }
}
