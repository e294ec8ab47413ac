using HarmonyLib;
using JuramentoDioses.Habilidades;

namespace JuramentoDioses.Parches
{
    /// <summary>
    /// Los combos cuelgan de los estados: se miran en cuanto un personaje recibe uno nuevo, sea cual
    /// sea el orden en que lleguen.
    /// </summary>
    [HarmonyPatch(typeof(SEMan), "Internal_AddStatusEffect")]
    internal static class PatchCombosAlAnadirEstado
    {
        private static readonly AccessTools.FieldRef<SEMan, Character> _personaje = AccessTools.FieldRefAccess<SEMan, Character>("m_character");

        /// <summary>
        /// A null result means no effect was added, so no combo is checked.
        /// </summary>
        private static void Postfix(SEMan __instance, int nameHash, StatusEffect __result)
        {
            if (__result == null)
            {
                return;
            }
            // nameHash is the hash of the effect that was just added.
            Combos.AlAnadirEstado(_personaje(__instance), nameHash);
        }
    }
}
