/*
 * Places the Egida state on one player. Aliados.Apuntado picks the living player within
 * EgidaAlcance whose centre lies closest to the caster's view direction inside a 15 degree cone,
 * or the caster when no one qualifies. Effects play on that target. Favor and a top-left message
 * naming the target are given only when the shield lands on someone other than the caster.
 */
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using JuramentoDioses.Habilidades;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Freyja
{
    /// <summary>
    /// Égida de Freyja. Aplica el estado de égida al aliado al que apuntas (o a ti).
    /// </summary>
    public class Egida : Habilidad
    {
        public override string Id => "freyja_egida";
        public override string Nombre => T("Égida", "Aegis");
        public override string Descripcion => T(
            "Un escudo dorado protege al aliado al que apuntas (o a ti). Absorbe daño, devuelve parte a quien golpea y, al romperse, estalla con la fuerza de lo que ha aguantado.",
            "A golden shield protects the ally you aim at (or you). It absorbs damage, reflects part of it to attackers and, when it breaks, explodes with the force of everything it took.");
        public override ClaseDios Clase => ClaseDios.Freyja;
        public override RanuraHabilidad Ranura => RanuraHabilidad.Segunda;

        public override float Cooldown => ConfigJuramento.EgidaCooldown.Value;
        public override float CosteEstamina => ConfigJuramento.EgidaCoste.Value;
        public override Sprite Icono => Recursos.Icono(Id);

        /// <summary>
        /// Formats config values for display. The percentages are the raw factors times 100, so an
        /// absorption factor of 0.3 shows as 30 %.
        /// </summary>
        public override string Detalles => $"Absorbe {N(ConfigJuramento.EgidaAbsorcion.Value * 100)} % de la vida máx. · " +
            $"Dura {N(ConfigJuramento.EgidaDuracion.Value)} s · Devuelve {N(ConfigJuramento.EgidaReflejo.Value * 100)} % · " +
            $"Al romperse: {N(ConfigJuramento.EgidaDanioEstallido.Value * 100)} % de lo absorbido en " +
            $"{N(ConfigJuramento.EgidaRadioEstallido.Value)} m";

        public override void Activar(Player jugador)
        {
            // Apuntado falls back to the caster, so objetivo is the caster whenever no other ally
            // is being aimed at.
            Player objetivo = Aliados.Apuntado(jugador, ConfigJuramento.EgidaAlcance.Value);
            EstadosJuramento.Aplicar(objetivo, EstadosJuramento.Egida);
            EfectosRed.Reproducir("fx_shield_start", objetivo.GetCenterPoint());
            EfectosRed.Reproducir("sfx_stafffrostorbs_shield_spawn", objetivo.GetCenterPoint());
            // This is a reference comparison, so shielding yourself through the fallback earns no
            // Favor and shows no message.
            if (objetivo != jugador)
            {
                FavorDivino.Sumar(jugador, ConfigJuramento.FavorPorApoyo.Value);
                jugador.Message(MessageHud.MessageType.TopLeft, T("Égida sobre ", "Aegis on ") + objetivo.GetPlayerName());
            }
        }
    }
}
