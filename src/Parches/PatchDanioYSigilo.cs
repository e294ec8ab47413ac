using System.Collections.Generic;
using HarmonyLib;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using JuramentoDioses.Habilidades;
using UnityEngine;

namespace JuramentoDioses.Parches
{
    /// <summary>
    /// Juramento: sin daño entre jugadores. Si la opción está activa, un jugador solo puede herir
    /// a otro cuando ambos tienen el PvP activado.
    ///   · No afecta a los golpes de enemigos ni a los que no tienen atacante jugador.
    /// Se comprueba el autor real del hit.
    /// </summary>
    [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
    [HarmonyPriority(Priority.First)]
    internal static class PatchSinDanioEntreJugadores
    {
        /// <summary>
        /// Priority.First puts this prefix ahead of the other Damage prefixes. Returning false
        /// skips the original Damage, so the whole hit is dropped, including push and status
        /// effect.
        /// </summary>
        private static bool Prefix(Character __instance, HitData hit)
        {
            // With the option off or no hit data, damage always goes through unchanged.
            if (!ConfigJuramento.SinDanioEntreJugadores.Value || hit == null) return true;

            // Solo nos interesa cuando alguien está siendo golpeado...
            if (!(__instance is Player victima)) return true;

            // ...y quien golpea es un jugador humano, no un enemigo.
            if (!(hit.GetAttacker() is Player atacante)) return true;

            // El golpe de un jugador a sí mismo tampoco pasa.
            if (atacante == victima) return false;

            // El daño entre jugadores requiere que AMBOS tengan el PvP activado.
            if (!victima.IsPVPEnabled() || !atacante.IsPVPEnabled())
            {
                // A self-hit is dropped above even with PvP on. A hit between two different
                // players is dropped when either one has PvP off.
                return false;
            }

            // Ambos con PvP activado: el juramento respeta ese acuerdo y no impide el daño.
            return true;
        }
    }

    /// <summary>
    /// Golpe Sombrío: guarda el golpe cargado y, al conectar el siguiente golpe, lo aplica.
    /// Cualquier golpe con daño rompe además el estado Oculto.
    /// </summary>
    [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
    internal static class PatchGolpeSombrio
    {
        /// <summary>
        /// High priority runs this before default-priority prefixes such as PatchFavorAlGolpear.
        /// The kill check there then sees the multiplied damage.
        /// </summary>
        [HarmonyPriority(Priority.High)]
        private static void Prefix(Character __instance, HitData hit)
        {
            Player atacante = Player.m_localPlayer;
            if (atacante == null || hit == null) return;
            if (__instance == null || __instance == atacante) return;
            if (hit.GetAttacker() != atacante) return;
            if (!Objetivos.EsEnemigo(__instance)) return;

            // Solo golpes con daño real: un golpe a cero ni consume la carga ni desenmascara.
            HitData.DamageTypes danio = hit.m_damage;
            // Physical plus fire, frost, lightning and spirit count. A poison-only hit neither
            // uses the charge nor breaks Oculto.
            bool hayDanio = danio.GetTotalPhysicalDamage() > 0f || danio.m_fire > 0f || danio.m_frost > 0f || danio.m_lightning > 0f || danio.m_spirit > 0f;
            if (!hayDanio) return;

            // Golpe Sombrío cargado: aplica el bonus, escalado contra jefes según la configuración.
            if (EstadosJuramento.Tiene(atacante, EstadosJuramento.GolpeSombrio))
            {
                float bonus = Habilidades.Loki.GolpeSombrio.Bonus;
                // Example: Bonus 1.5 and JefesBonusDanio 0.5 give 0.75 against a boss, so the hit
                // is multiplied by 1.75.
                if (__instance.IsBoss()) bonus *= ConfigJuramento.JefesBonusDanio.Value;

                hit.ApplyModifier(1f + bonus);
                // Zeroing the bonus makes one charge pay out on a single hit only.
                Habilidades.Loki.GolpeSombrio.Bonus = 0f;
                Habilidades.Loki.GolpeSombrio.UltimoGolpe = Time.time;
                atacante.Message(MessageHud.MessageType.Center, $"<color=#b48cff>{Idioma.T("¡Golpe Sombrío!", "Shadow Strike!")}</color> ×{(1f + bonus):0.#}");

                // Efecto extra con un multiplicador grande.
                if (bonus >= 2f)
                {
                    // The threshold uses the bonus after boss scaling, so this needs a total
                    // multiplier of at least ×3.
                    EfectosRed.Reproducir("fx_FallenValkyrie_projectile_explosion", __instance.GetCenterPoint(), Quaternion.identity, 1.2f, EfectosRed.VidaPorDefecto);
                    Efectos.Camara.Temblor(__instance.GetCenterPoint(), 1.2f, 20f);
                }
                Registro.Depurar($"Golpe Sombrío ×{1f + bonus:0.##} → {hit.GetTotalDamage():0} de daño");
                EfectosRed.Reproducir("sfx_ghost_attack", __instance.GetCenterPoint());

                // The state is removed only after the bonus is applied. A hit that returned early
                // above keeps the charge.
                EstadosJuramento.Quitar(atacante, EstadosJuramento.GolpeSombrio);

                // Efectos visuales del tajo de la sombra.
                EfectosRed.Reproducir("fx_BonemawSerpent_Spit_Hit", __instance.GetCenterPoint(), Quaternion.identity, 1.5f, EfectosRed.VidaPorDefecto);
                EfectosRed.Reproducir("fx_DvergerMage_Mistile_die", __instance.GetCenterPoint());
            }

            // Y el posible camuflaje, aparte: se rompe con el primer golpe con daño.
            if (EstadosJuramento.Tiene(atacante, EstadosJuramento.Oculto)) EstadosJuramento.Quitar(atacante, EstadosJuramento.Oculto);
        }
    }

    /// <summary>
    /// Oculto de Loki: mientras el jugador está oculto, su factor de sigilo es 0. Si la opción
    /// de configuración lo indica, los jefes siguen viéndolo.
    /// </summary>
    [HarmonyPatch(typeof(Player), nameof(Player.GetStealthFactor))]
    internal static class PatchSigiloOculto
    {
        /// <summary>
        /// Set only by PatchJefeMirando, and only while a boss's AI runs its sense or sight check.
        /// </summary>
        internal static bool JefeMirando;

        private static void Postfix(Player __instance, ref float __result)
        {
            // With JefesVenOcultos on, a watching boss gets the normal stealth factor. Every other
            // observer gets 0 while the player is hidden.
            if (JefeMirando && ConfigJuramento.JefesVenOcultos.Value) return;
            if (Estados.SE_JD_Oculto.EstaOculto(__instance)) __result = 0f;
        }
    }

    /// <summary>
    /// Marca si quien mira es un jefe mientras su IA comprueba si percibe o ve al objetivo.
    /// </summary>
    [HarmonyPatch]
    internal static class PatchJefeMirando
    {
        private static readonly AccessTools.FieldRef<BaseAI, Character> _personaje = AccessTools.FieldRefAccess<BaseAI, Character>("m_character");

        private static IEnumerable<System.Reflection.MethodBase> TargetMethods()
        {
            yield return AccessTools.Method(typeof(BaseAI), nameof(BaseAI.CanSenseTarget), new[] { typeof(Character), typeof(bool) });
            yield return AccessTools.Method(typeof(BaseAI), nameof(BaseAI.CanSeeTarget), new[] { typeof(Character) });
        }

        /// <summary>
        /// The previous flag is saved so that, if one of these checks reaches the other, the outer
        /// caller's value comes back afterwards instead of being cleared.
        /// </summary>
        private static void Prefix(BaseAI __instance, out bool __state)
        {
            __state = PatchSigiloOculto.JefeMirando;
            Character observador = _personaje(__instance);
            // An AI with no character counts as not a boss.
            PatchSigiloOculto.JefeMirando = observador != null && observador.IsBoss();
        }

        private static void Postfix(bool __state)
        {
            PatchSigiloOculto.JefeMirando = __state;
        }
    }
}
