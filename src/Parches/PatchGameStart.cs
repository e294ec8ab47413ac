using HarmonyLib;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using JuramentoDioses.Habilidades;
using JuramentoDioses.UI;
using UnityEngine;

namespace JuramentoDioses.Parches
{
    /// <summary>Registra los RPC al arrancar la partida.</summary>
    [HarmonyPatch(typeof(Game), nameof(Game.Start))]
    internal static class PatchGameStart
    {
        /// <summary>
        /// Runs at every game start, so the RPCs are registered before any ability or effect sends
        /// them.
        /// </summary>
        private static void Postfix()
        {
            EfectosRed.RegistrarRpc();
            ClimaTemporal.RegistrarRpc();
            SombraLoki.RegistrarRpc();
            Habilidades.Odin.JaulaRunica.RegistrarRpc();
        }
    }

    /// <summary>Construye la barra de habilidades cuando se crea el HUD.</summary>
    [HarmonyPatch(typeof(Hud), nameof(Hud.Awake))]
    internal static class PatchHudAwake
    {
        private static void Postfix(Hud __instance)
        {
            HudHabilidades.Crear(__instance);
        }
    }

    /// <summary>Al golpear con el arma, el jugador gana favor divino.</summary>
    [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
    internal static class PatchFavorAlGolpear
    {
        // Enemigos a los que ya se les contó el golpe que los remata.
        private static readonly System.Collections.Generic.HashSet<int> _rematados = new System.Collections.Generic.HashSet<int>();

        /// <summary>
        /// This is a prefix, so IsDead and GetHealth below still show the target before this hit.
        /// Only hits by the local player count, so each client pays favour to its own player.
        /// </summary>
        private static void Prefix(Character __instance, HitData hit)
        {
            Player jugador = Player.m_localPlayer;
            if (jugador == null || hit == null || __instance == null || __instance == jugador) return;
            if (!Objetivos.EsEnemigo(__instance)) return;
            if (hit.GetAttacker() != jugador) return;

            // Flecha a distancia con el efecto de congelación: impacto de la flecha glacial de Skadi.
            bool heladora = hit.m_ranged && EstadosJuramento.Congelado != null && hit.m_statusEffectHash == EstadosJuramento.Congelado.NameHash();
            if (heladora) Habilidades.Skadi.FlechaGlacial.AlImpactar(jugador, __instance, hit.m_point);

            // Combate.Golpe and GolpeRayo set ContextoHabilidad.Activo while they deal damage, so
            // their hits earn the skill rate.
            bool deHabilidad = ContextoHabilidad.Activo || heladora;
            float ganado = deHabilidad ? ConfigJuramento.FavorPorGolpeHabilidad.Value : ConfigJuramento.FavorPorGolpe.Value;
            if (ganado > 0f) FavorDivino.SumarPorGolpe(jugador, __instance, deHabilidad, ganado);

            // Si el golpe mata.
            if (!__instance.IsDead() && hit.GetTotalDamage() >= __instance.GetHealth())
            {
                // The kill is predicted here by comparing the hit's total damage with current
                // health, since the original Damage has not run yet.
                int id = __instance.GetInstanceID();
                // Add returns false for an id already counted, so repeated lethal-looking hits on
                // one enemy pay the kill favour once.
                if (_rematados.Add(id))
                {
                    // The set is emptied all at once past 512 ids to keep it bounded. Ids counted
                    // before the clear can pay again.
                    if (_rematados.Count > 512) _rematados.Clear();
                    FavorDivino.Sumar(jugador, ConfigJuramento.FavorPorMuerte.Value);
                }
            }
        }
    }

    /// <summary>Al morir, el favor no se conserva.</summary>
    [HarmonyPatch(typeof(Player), nameof(Player.OnDeath))]
    internal static class PatchFavorAlMorir
    {
        private static void Postfix(Player __instance)
        {
            // Only the local player's favour is reset here. Other players reset on their own
            // clients.
            if (__instance == Player.m_localPlayer) FavorDivino.Establecer(__instance, 0f);
        }
    }

    /// <summary>Al bloquear un ataque, la valquiria defensiva contraataca.</summary>
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.BlockAttack))]
    internal static class PatchRepresaliaAlBloquear
    {
        private static float _ultimoBloqueo;

        private static void Postfix(Humanoid __instance, bool __result)
        {
            // A false result means the block failed, so it gives neither favour nor a
            // counterattack.
            if (!__result) return;
            if (!(__instance is Player jugador) || jugador != Player.m_localPlayer) return;

            // Favor por bloquear.
            if (Time.time - _ultimoBloqueo > 0.5f)
            {
                _ultimoBloqueo = Time.time;
                FavorDivino.Sumar(jugador, ConfigJuramento.FavorPorBloqueo.Value);
            }

            // Every class earns block favour, but only Freyja counterattacks.
            if (GestorClases.Obtener(jugador) != ClaseDios.Freyja) return;
            Habilidades.Freyja.RepresaliaValquiria.AlBloquear(jugador);
        }
    }
}
