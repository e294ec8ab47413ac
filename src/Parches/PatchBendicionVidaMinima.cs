using HarmonyLib;
using JuramentoDioses.Estados;

namespace JuramentoDioses.Parches
{
    /// <summary>
    /// Mientras el jugador tiene la Bendicion, ninguna llamada que fije su vida puede bajarla por
    /// debajo de la que tiene en ese momento.
    /// </summary>
    [HarmonyPatch(typeof(Character), "SetHealth")]
    internal static class PatchBendicionVidaMinima
    {
        /// <summary>
        /// The prefix changes the argument before SetHealth runs. Only decreases are blocked. For
        /// example, at 50 health SetHealth(20) still leaves 50, while raising the value passes
        /// through unchanged.
        /// </summary>
        private static void Prefix(Character __instance, ref float health)
        {
            // Non-player characters are never affected.
            if (!__instance.IsPlayer())
            {
                return;
            }
            float actual = __instance.GetHealth();
            if (health < actual && EstadosJuramento.Tiene(__instance, EstadosJuramento.Bendicion))
            {
                health = actual;
            }
        }
    }
}
