/*
 * Sends one pulse centred on the caster's position. Every living player within LuzRadio, the
 * caster included, is healed by a share of their own maximum health and receives the
 * LuzRegeneracion and LuzInspiradora states. Enemies within the same radius then take fire damage
 * and are knocked down. Favor is granted once for each player helped other than the caster.
 */
using System.Collections.Generic;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using JuramentoDioses.Habilidades;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Freyja
{
    /// <summary>
    /// Luz de Freyja. Cura a los aliados cercanos, les aplica regeneración y luz inspiradora, y quema con daño de
    /// fuego a los enemigos del mismo radio.
    /// </summary>
    public class LuzDeFreyja : Habilidad
    {
        public override string Id => "freyja_luz";
        public override string Nombre => T("Luz de Freyja", "Freyja's Light");
        public override string Descripcion => T(
            "Un pulso de luz cura a los aliados cercanos, los regenera y potencia sus habilidades, y quema a los enemigos que alcanza.",
            "A pulse of light heals nearby allies, regenerates them and empowers their abilities, and burns any enemies it reaches.");
        public override ClaseDios Clase => ClaseDios.Freyja;
        public override RanuraHabilidad Ranura => RanuraHabilidad.Primera;

        public override float Cooldown => ConfigJuramento.LuzCooldown.Value;
        public override float CosteEstamina => ConfigJuramento.LuzCoste.Value;
        public override Sprite Icono => Recursos.Icono(Id);

        public override string Detalles => $"Cura {N(ConfigJuramento.LuzCura.Value * 100)} % de la vida + " +
            $"{N(ConfigJuramento.LuzRegeneracion.Value * 100)} % en {N(ConfigJuramento.LuzDuracionRegeneracion.Value)} s · " +
            $"Radio {N(ConfigJuramento.LuzRadio.Value)} m · Daño a enemigos: {N(ConfigJuramento.LuzDanio.Value)} × arma · " +
            $"Luz inspiradora: +{N(ConfigJuramento.InspiracionBonus.Value * 100)} % daño de habilidades";

        public override void Activar(Player jugador)
        {
            Vector3 centro = jugador.transform.position;
            EfectosRed.Reproducir("fx_DvergerMage_Support_start", centro);
            EfectosRed.Reproducir("sfx_dverger_heal_finish", centro);

            // Only other players are counted, so casting alone adds zero Favor. With the caster
            // and two allies in range, apoyados is 2 and the caster gets twice FavorPorApoyo.
            int apoyados = 0;
            foreach (Player aliado in Aliados.EnRadio(centro, ConfigJuramento.LuzRadio.Value))
            {
                // The heal scales with each target's own maximum health: 200 max health and a
                // LuzCura of 0.25 restore 50.
                aliado.Heal(aliado.GetMaxHealth() * ConfigJuramento.LuzCura.Value);
                EstadosJuramento.Aplicar(aliado, EstadosJuramento.LuzRegeneracion);
                EstadosJuramento.Aplicar(aliado, EstadosJuramento.LuzInspiradora);
                EfectosRed.Reproducir("fx_DvergerMage_Support_hit", aliado.GetCenterPoint());
                if (aliado != jugador) apoyados++;
            }
            FavorDivino.Sumar(jugador, ConfigJuramento.FavorPorApoyo.Value * apoyados);

            // The damage is fixed once for all enemies hit, from weapon damage, the LuzDanio
            // factor and the skill multiplier. The lambda below sets fire damage to this value
            // instead of adding to it.
            float danio = Combate.DanioArma(jugador) * ConfigJuramento.LuzDanio.Value *
                Combate.MultiplicadorHabilidad(jugador);
            // The loop iterates a copy of the enemy collection, so the hits cannot alter what is
            // being enumerated.
            foreach (Character enemigo in new List<Character>(Objetivos.EnemigosEnRadio(centro, ConfigJuramento.LuzRadio.Value)))
            {
                Vector3 sentido = enemigo.transform.position - centro;
                Combate.Golpe(jugador, enemigo, sentido, 30f, hit => hit.m_damage.m_fire = danio);
                Combate.Derribar(enemigo, sentido);
                EfectosRed.Reproducir("fx_StaffShield_Hit", enemigo.GetCenterPoint());
            }
        }
    }
}
