using HarmonyLib;
using JuramentoDioses.Clases;

namespace JuramentoDioses.Parches
{
    /// <summary>
    /// Altar de ofrenda de jefe: cuando el jugador local usa un objeto sobre él, la ofrenda la
    /// gestiona Ofrenda; si no la acepta, el altar sigue su camino normal.
    /// </summary>
    [HarmonyPatch(typeof(OfferingBowl), nameof(OfferingBowl.UseItem))]
    internal static class PatchOfferingBowlUseItem
    {
        private static bool Prefix(OfferingBowl __instance, Humanoid user, ItemDrop.ItemData item, ref bool __result)
        {
            // Other users and remote players always get the normal altar behaviour.
            if (!(user is Player jugador) || jugador != Player.m_localPlayer) return true;
            if (!Ofrenda.EsAltarDeJefe(__instance)) return true;
            // When the offering is accepted, returning false skips the normal UseItem. A __result
            // of true reports the item as used.
            if (Ofrenda.IntentarOfrenda(jugador, item, __instance))
            {
                __result = true;
                return false;
            }
            return true;
        }
    }

    /// <summary>Añade al texto del altar el de la ofrenda.</summary>
    [HarmonyPatch(typeof(OfferingBowl), nameof(OfferingBowl.GetHoverText))]
    internal static class PatchOfferingBowlHover
    {
        private static void Postfix(OfferingBowl __instance, ref string __result)
        {
            if (Player.m_localPlayer == null || !Ofrenda.EsAltarDeJefe(__instance)) return;
            // Appended after the altar's own text, not in place of it.
            __result += Ofrenda.TextoHover(Player.m_localPlayer);
        }
    }
}
