using System.Collections.Generic;
using HarmonyLib;
using JuramentoDioses.Clases;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades
{
    /// <summary>Utilidades de combate compartidas por las habilidades: daño del arma,
    /// golpes de habilidad, derribos y trayectos sobre el suelo.</summary>
    public static class Combate
    {
        /// <summary>Capas de suelo, terreno y construcciones para los raycasts.</summary>
        public static int MascaraSuelo
        {
            get
            {
                // Computed on first use and then cached. -1 marks "not computed yet".
                if (_mascaraSuelo == -1) _mascaraSuelo = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "terrain", "vehicle");
                return _mascaraSuelo;
            }
        }

        private static readonly AccessTools.FieldRef<Character, ZSyncAnimation> _zanim = AccessTools.FieldRefAccess<Character, ZSyncAnimation>("m_zanim");
        private static readonly AccessTools.FieldRef<Character, Rigidbody> _cuerpo = AccessTools.FieldRefAccess<Character, Rigidbody>("m_body");
        private static int _mascaraSuelo = -1;

        public static Rigidbody Cuerpo(Character c) => _cuerpo(c);
        public static ZSyncAnimation Animacion(Character c) => c == null ? null : _zanim(c);

        /// <summary>Indica si el arma equipada es un arco.</summary>
        public static bool LlevaArco(Player jugador)
        {
            ItemDrop.ItemData arma = jugador.GetCurrentWeapon();
            return arma != null && arma.m_shared.m_skillType == Skills.SkillType.Bows;
        }

        /// <summary>La munición equipada o, si no hay, la primera del tipo que usa el arma.</summary>
        public static ItemDrop.ItemData BuscarFlecha(Player jugador)
        {
            ItemDrop.ItemData bala = jugador.GetAmmoItem();
            // An equipped stack of 0 counts as no ammo and falls through to the inventory search.
            if (bala != null && bala.m_stack > 0) return bala;
            ItemDrop.ItemData arco = jugador.GetCurrentWeapon();
            // A weapon without an ammo type returns null and does not search the inventory.
            if (arco == null || string.IsNullOrEmpty(arco.m_shared.m_ammoType)) return null;
            return jugador.GetInventory().GetAmmoItem(arco.m_shared.m_ammoType, null);
        }

        /// <summary>La media de arco y flecha (o el arco solo si no hay flecha), escalada por
        /// la configuración y la devoción.</summary>
        public static float DanioArco(Player jugador)
        {
            ItemDrop.ItemData arco = jugador.GetCurrentWeapon();
            ItemDrop.ItemData flecha = BuscarFlecha(jugador);
            float danioArco = arco != null ? arco.GetDamage().GetTotalDamage() : 0f;
            float danioFlecha = flecha != null ? flecha.GetDamage().GetTotalDamage() : 0f;
            // Example: bow 40 and arrow 60 give 50. With no arrow, the bow's 40 is used alone.
            float danio = flecha != null ? (danioArco + danioFlecha) * 0.5f : danioArco;
            // Values under 5 are raised to 5 before scaling, so an empty bow still deals 5 ×
            // DanioGlobal × devotion.
            return Mathf.Max(5f, danio) * Configuracion.ConfigJuramento.DanioGlobal.Value * Devocion.Factor(jugador);
        }

        /// <summary>Multiplicador de daño de habilidad: mayor con Luz Inspiradora.</summary>
        public static float MultiplicadorHabilidad(Character atacante)
        {
            if (!EstadosJuramento.Tiene(atacante, EstadosJuramento.LuzInspiradora)) return 1f;
            return 1f + Configuracion.ConfigJuramento.InspiracionBonus.Value;
        }

        /// <summary>Arma cuerpo a cuerpo: todo salvo arcos, ballestas y magia. Sin arma cuenta
        /// como cuerpo a cuerpo.</summary>
        public static bool EsArmaCuerpoACuerpo(ItemDrop.ItemData arma)
        {
            if (arma == null) return true;
            Skills.SkillType tipo = arma.m_shared.m_skillType;
            return tipo != Skills.SkillType.Bows && tipo != Skills.SkillType.ElementalMagic && tipo != Skills.SkillType.BloodMagic && tipo != Skills.SkillType.Crossbows;
        }

        /// <summary>Daño del arma equipada (10 sin arma); si la clase exige escudo, se promedia
        /// con su poder de bloqueo. Las habilidades lo multiplican por su propio factor.</summary>
        public static float DanioArma(Player jugador)
        {
            ItemDrop.ItemData arma = jugador.GetCurrentWeapon();
            // No weapon gives 10. A weapon gives at least 5.
            float danio = arma == null ? 10f : Mathf.Max(5f, arma.GetDamage().GetTotalDamage());
            if (ArmasClase.RequiereEscudo(GestorClases.Obtener(jugador)))
            {
                ItemDrop.ItemData escudo = ArmasClase.Escudo(jugador);
                // Example: weapon 30 and block power 50 give 40. With no shield found, the weapon
                // damage stands alone.
                if (escudo != null) danio = (danio + Mathf.Max(5f, escudo.GetBaseBlockPower())) * 0.5f;
            }
            return danio * Configuracion.ConfigJuramento.DanioGlobal.Value * Devocion.Factor(jugador);
        }

        /// <summary>Golpe de rayo del jugador sobre el objetivo, con el multiplicador de habilidad.</summary>
        public static void GolpeRayo(Player atacante, Character objetivo, float danio, Vector3 direccion, float empuje = 0f)
        {
            if (atacante == null || objetivo == null || objetivo.IsDead()) return;
            HitData hit = new HitData();
            hit.m_damage.m_lightning = danio * MultiplicadorHabilidad(atacante);
            hit.m_point = objetivo.GetCenterPoint();
            // A near-zero direction falls back to the attacker's facing.
            hit.m_dir = direccion.sqrMagnitude > 0.001f ? direccion.normalized : atacante.transform.forward;
            hit.m_pushForce = empuje;
            hit.m_hitType = HitData.HitType.PlayerHit;
            ItemDrop.ItemData arma = atacante.GetCurrentWeapon();
            hit.m_skill = arma != null ? arma.m_shared.m_skillType : Skills.SkillType.Unarmed;
            hit.SetAttacker(atacante);
            // The flag stays set only during this Damage call, so the favour patch pays the skill
            // rate. The finally restores the previous value even if Damage throws, and nested
            // ability hits keep the outer value.
            bool anterior = ContextoHabilidad.Activo;
            ContextoHabilidad.Activo = true;
            try { objetivo.Damage(hit); }
            finally { ContextoHabilidad.Activo = anterior; }
        }

        /// <summary>Golpe de hielo con el multiplicador de habilidad.</summary>
        public static void GolpeHielo(Player atacante, Character objetivo, float danio, Vector3 direccion, float empuje = 0f)
        {
            Golpe(atacante, objetivo, direccion, empuje, hit => { hit.m_damage.m_frost = danio * MultiplicadorHabilidad(atacante); });
        }

        /// <summary>Golpe de habilidad genérico: el daño lo rellena quien llama.</summary>
        public static void Golpe(Character atacante, Character objetivo, Vector3 direccion, float empuje, System.Action<HitData> rellenar)
        {
            if (objetivo == null || objetivo.IsDead()) return;
            HitData hit = new HitData();
            // rellenar runs first, so any m_point, m_dir, m_pushForce or m_hitType it sets is
            // overwritten below. Only damage and other fields survive.
            rellenar(hit);
            hit.m_point = objetivo.GetCenterPoint();
            // There is no attacker facing to fall back on here, so a zero direction uses world
            // forward.
            hit.m_dir = direccion.sqrMagnitude > 0.001f ? direccion.normalized : Vector3.forward;
            hit.m_pushForce = empuje;
            hit.m_hitType = HitData.HitType.PlayerHit;
            // With no attacker, no attacker or skill is set, and the favour patches ignore the
            // hit.
            if (atacante != null)
            {
                Humanoid humanoide = atacante as Humanoid;
                ItemDrop.ItemData arma = humanoide != null ? humanoide.GetCurrentWeapon() : null;
                hit.m_skill = arma != null ? arma.m_shared.m_skillType : Skills.SkillType.Unarmed;
                hit.SetAttacker(atacante);
            }
            bool anterior = ContextoHabilidad.Activo;
            ContextoHabilidad.Activo = true;
            try { objetivo.Damage(hit); }
            finally { ContextoHabilidad.Activo = anterior; }
        }

        /// <summary>Altura del suelo bajo el punto, buscando desde encima de la referencia.
        /// Si no hay suelo, devuelve la referencia.</summary>
        public static float AlturaSuelo(Vector3 punto, float referencia)
        {
            // The ray starts 2 above referencia and reaches 8 down, so ground between referencia +
            // 2 and referencia − 6 is found. Anything else returns referencia.
            if (!Physics.Raycast(new Vector3(punto.x, referencia + 2f, punto.z), Vector3.down, out RaycastHit hit, 8f, MascaraSuelo)) return referencia;
            return hit.point.y;
        }

        /// <summary>Derriba al objetivo; los jefes no se derriban.</summary>
        public static void Derribar(Character objetivo, Vector3 direccion)
        {
            // Dead targets and bosses are left untouched.
            if (objetivo == null || objetivo.IsDead() || objetivo.IsBoss()) return;
            objetivo.Stagger(direccion);
        }

        public static Vector3 DireccionMirada(Player jugador)
        {
            Vector3 dir = jugador.GetLookDir();
            dir.y = 0f;
            // When looking straight up or down, the flattened look direction is almost zero, so
            // facing is used.
            if (dir.sqrMagnitude < 0.001f) dir = jugador.transform.forward;
            return dir.normalized;
        }

        // Dispara la animación del ataque secundario del arma, o la del primario si no tiene.
        public static void AnimacionAtaqueSecundario(Player jugador)
        {
            ItemDrop.ItemData arma = jugador.GetCurrentWeapon();
            string anim = arma?.m_shared.m_secondaryAttack?.m_attackAnimation;
            if (string.IsNullOrEmpty(anim)) anim = arma?.m_shared.m_attack?.m_attackAnimation;
            if (string.IsNullOrEmpty(anim)) return;
            // Does nothing if the character has no ZSyncAnimation.
            _zanim(jugador)?.SetTrigger(anim);
        }

        /// <summary>Recorre el trayecto siguiendo el relieve, paso a paso. Se detiene antes de un
        /// tramo que sube más de lo permitido o que cortaría el suelo (Linecast), y devuelve los
        /// puntos alcanzados hasta ahí.</summary>
        public static List<Vector3> Trayecto(Vector3 inicio, Vector3 dir, float distancia, float paso = 0.5f, float subidaMaxima = 1.1f)
        {
            // The path is horizontal, and height comes only from the ground under each step.
            dir.y = 0f;
            if (dir.sqrMagnitude < 0.0001f) dir = Vector3.forward;
            dir.Normalize();

            List<Vector3> puntos = new List<Vector3> { inicio };
            Vector3 actual = inicio;
            // paso must be positive or the loop never ends. Example: distancia 3 and paso 0.5 give
            // up to 6 steps. The 0.001 absorbs float drift so the last step is not lost.
            for (float avanzado = paso; avanzado <= distancia + 0.001f; avanzado += paso)
            {
                Vector3 candidato = actual + dir * paso;
                // The search starts subidaMaxima above the current height, so a step up can be
                // found and then checked.
                candidato.y = AlturaSuelo(candidato, actual.y + subidaMaxima);
                // The Linecast at 1.2 height stops the path at walls or obstacles between two
                // points of ground.
                if (candidato.y - actual.y > subidaMaxima || Physics.Linecast(actual + Vector3.up * 1.2f, candidato + Vector3.up * 1.2f, MascaraSuelo)) break;
                puntos.Add(candidato);
                actual = candidato;
            }
            // Always holds at least inicio, even when the first step is blocked.
            return puntos;
        }

        /// <summary>Punto del trayecto por fracción 0–1, interpolado entre tramos.</summary>
        public static Vector3 PuntoDeTrayecto(List<Vector3> puntos, float fraccion)
        {
            if (puntos == null || puntos.Count == 0) return Vector3.zero;
            if (puntos.Count == 1) return puntos[0];
            // Example: 5 points and fraccion 0.6 give posicion 2.4, so the result is 40 % of the
            // way from point 2 to point 3.
            float posicion = Mathf.Clamp01(fraccion) * (puntos.Count - 1);
            // The index is capped at Count − 2, so fraccion 1 returns the last point and not one
            // past it.
            int indice = Mathf.Min(puntos.Count - 2, Mathf.FloorToInt(posicion));
            return Vector3.Lerp(puntos[indice], puntos[indice + 1], posicion - indice);
        }
    }
}
