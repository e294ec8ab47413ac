/*
 * Casts an ultimate centred on the caster's position. Effects and a camera shake play first. Every
 * living player within BendicionRadio, the caster included, then gets the Bendicion state. Enemies
 * within BendicionNovaRadio take a fire nova and are knocked down. Activar then hands over to the
 * Pulsos coroutine, which keeps burning enemies near the caster once per second until
 * BendicionDuracion runs out or the caster dies. Damage in both stages is weapon damage times a
 * config factor times the skill multiplier.
 */
using System.Collections;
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
    /// Bendición de Fólkvangr (tu definitiva). Nova inicial de daño de fuego y estado de bendición en los aliados
    /// cercanos; después, pulsos de luz que queman a los enemigos cercanos mientras dure.
    /// </summary>
    public class BendicionFolkvangr : Habilidad
    {
        public override string Id => "freyja_bendicion";
        public override string Nombre => T("Bendición de Fólkvangr", "Blessing of Fólkvangr");
        public override string Descripcion => T(
            "Una nova de luz golpea a los enemigos y las alas de Freyja os cubren: durante unos segundos la vida de los aliados cercanos no baja por mucho que les golpeen, se regeneran y cada pulso de luz quema a los enemigos cercanos.",
            "A nova of light strikes enemies and Freyja's wings cover you all: for a while, nearby allies' health can't drop no matter how hard they're hit, they regenerate, and every pulse of light burns nearby enemies.");
        public override ClaseDios Clase => ClaseDios.Freyja;
        public override RanuraHabilidad Ranura => RanuraHabilidad.Definitiva;

        public override float Cooldown => ConfigJuramento.CooldownDefinitivas.Value;
        public override float BloqueoFavor => ConfigJuramento.BendicionDuracion.Value;
        public override Sprite Icono => Recursos.Icono(Id);

        /// <summary>
        /// This is display text only. The values are read from config each time it is built, and
        /// the regeneration factor is multiplied by 100 so it shows as a percentage per second.
        /// </summary>
        public override string Detalles => $"{N(ConfigJuramento.BendicionDuracion.Value)} s sin perder vida · " +
            $"Regenera {N(ConfigJuramento.BendicionRegeneracion.Value * 100)} %/s · Radio {N(ConfigJuramento.BendicionRadio.Value)} m · " +
            $"Nova: {N(ConfigJuramento.BendicionNovaDanio.Value)} × arma · Pulsos: {N(ConfigJuramento.BendicionPulsoDanio.Value)} × arma/s";

        public override void Activar(Player jugador)
        {
            Vector3 centro = jugador.transform.position;
            EfectosRed.Reproducir("fx_GP_Activation", centro);
            EfectosRed.Reproducir("fx_DvergerMage_Support_start", centro, Quaternion.identity, 2.0f, EfectosRed.VidaPorDefecto);
            EfectosRed.Reproducir("sfx_fallenvalkyrie_wingflap", centro);
            EfectosRed.Reproducir("sfx_dverger_heal_finish", centro);
            Efectos.Camara.Temblor(centro, 0.8f, 30f);

            // Aliados.EnRadio drops null and dead players but keeps the caster, so the caster is
            // blessed as well.
            foreach (Player aliado in Aliados.EnRadio(centro, ConfigJuramento.BendicionRadio.Value))
            {
                EstadosJuramento.Aplicar(aliado, EstadosJuramento.Bendicion);
                EfectosRed.Reproducir("fx_DvergerMage_Support_hit", aliado.GetCenterPoint());
            }
            EfectosRed.Reproducir("fx_FallenValkyrie_projectile_explosion", centro + Vector3.up, Quaternion.identity, 2.5f, EfectosRed.VidaPorDefecto);

            // The damage is computed once before the loop, so every enemy in the nova takes the
            // same amount. For example, weapon damage 40, a nova factor of 2 and a multiplier of
            // 1.25 give 100 fire.
            float danio = Combate.DanioArma(jugador) * ConfigJuramento.BendicionNovaDanio.Value *
                Combate.MultiplicadorHabilidad(jugador);
            // The loop runs over a copy of the returned collection, so hits applied inside the
            // loop cannot change the sequence being enumerated.
            foreach (Character enemigo in new List<Character>(Objetivos.EnemigosEnRadio(centro, ConfigJuramento.BendicionNovaRadio.Value)))
            {
                Vector3 sentido = enemigo.transform.position - centro;
                // The lambda sets the hit's fire damage to the computed value rather than adding
                // to it.
                Combate.Golpe(jugador, enemigo, sentido, 60f, hit => hit.m_damage.m_fire = danio);
                Combate.Derribar(enemigo, sentido);
                EfectosRed.Reproducir("fx_StaffShield_Hit", enemigo.GetCenterPoint());
            }

            // The coroutine is started on the plugin instance, and Activar returns at once without
            // waiting for the pulses.
            Plugin.Instance.StartCoroutine(Pulsos(jugador));
        }

        private static IEnumerator Pulsos(Player jugador)
        {
            // The end time is fixed at start and the first pulse comes after one second. With an 8
            // s duration, pulses fall at roughly 1 to 7 s, about seven in all.
            float fin = Time.time + ConfigJuramento.BendicionDuracion.Value;
            yield return new WaitForSeconds(1f);
            while (Time.time < fin && jugador != null && !jugador.IsDead())
            {
                // Each pulse re-reads the caster's current position and weapon damage, so the burn
                // follows the caster and reflects weapon changes made during the blessing.
                Vector3 centro = jugador.transform.position;
                EfectosRed.Reproducir("fx_DvergerMage_Support_start", centro, Quaternion.identity, 1.3f, 2f);
                float danio = Combate.DanioArma(jugador) * ConfigJuramento.BendicionPulsoDanio.Value *
                    Combate.MultiplicadorHabilidad(jugador);
                foreach (Character enemigo in new List<Character>(Objetivos.EnemigosEnRadio(centro, ConfigJuramento.BendicionPulsoRadio.Value)))
                {
                    Combate.Golpe(jugador, enemigo, enemigo.transform.position - centro, 15f,
                        hit => hit.m_damage.m_fire = danio);
                    EfectosRed.Reproducir("fx_StaffShield_Hit", enemigo.GetCenterPoint());
                }
                yield return new WaitForSeconds(1f);
            }
        }
    }
}
