using HarmonyLib;
using System.Collections.Generic;
using System.Reflection;
using JuramentoDioses.Estados;
using JuramentoDioses.Habilidades;

namespace JuramentoDioses.Parches
{
    /// <summary>
    /// El congelado deja al enemigo paralizado.
    ///
    /// Se parchean los dos cerebros de enemigos del juego, MonsterAI y AnimalAI: mientras el
    /// enemigo esté congelado o confundido, su IA no actúa. Los jefes no se ven afectados.
    /// </summary>
    [HarmonyPatch]
    internal static class PatchCongeladoIA
    {
        /// <summary>
        /// Reads the AI's private character field without reflection on every call.
        /// </summary>
        private static readonly AccessTools.FieldRef<BaseAI, Character> _personaje =
            AccessTools.FieldRefAccess<BaseAI, Character>("m_character");

        private static readonly AccessTools.FieldRef<MonsterAI, Character> _objetivo =
            AccessTools.FieldRefAccess<MonsterAI, Character>("m_targetCreature");

        /// <summary>
        /// The same prefix is applied to both UpdateAI methods.
        /// </summary>
        private static IEnumerable<MethodBase> TargetMethods()
        {
            yield return AccessTools.Method(typeof(MonsterAI), "UpdateAI");
            yield return AccessTools.Method(typeof(AnimalAI), "UpdateAI");
        }

        /// <summary>
        /// Returning false skips the original UpdateAI, and the caller receives false through
        /// __result.
        /// </summary>
        private static bool Prefix(BaseAI __instance, ref bool __result)
        {
            Character personaje = _personaje(__instance);
            // Jamas se aplica a los bosses.
            if (personaje == null || personaje.IsBoss())
            {
                // With no character or with a boss, the original AI always runs.
                return true;
            }

            // Confundido: la IA no actua y, si es un monstruo, ademas pierde su objetivo.
            if (EstadosJuramento.Tiene(personaje, EstadosJuramento.Confundido))
            {
                if (__instance is MonsterAI monstruo)
                {
                    // The target is cleared on every skipped update, so it cannot be reacquired
                    // while the state lasts.
                    _objetivo(monstruo) = null;
                }
                __result = false;
                return false;
            }

            // Congelado: la IA no actua mientras dure el estado.
            if (EstadosJuramento.Tiene(personaje, EstadosJuramento.Congelado))
            {
                __result = false;
                return false;
            }

            return true;
        }
    }
}
