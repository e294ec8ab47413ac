/*
 * Casts Surtr's fireball by borrowing the projectile prefab from a weapon item in the game's
 * ObjectDB. BolaDeFuegoProyectil caches that prefab, the weapon's item data and the ObjectDB it
 * came from, and looks them up again whenever ObjectDB.instance is a different object. Lanzar
 * spawns the prefab, optionally widens its splash and arms it with a fire HitData attributed to
 * the caster. HabilidadSurtr blocks its abilities without a melee weapon. BolaDeFuego turns the
 * player toward the horizontal look direction, plays the attack animation and launches from in
 * front of the eyes, reporting to the player when the launch fails.
 */
using System;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Surtr
{
    /// <summary>
    /// Proyectil de bola de fuego tomado de un arma del juego. Se busca en tiempo de ejecución:
    /// primero el arma indicada en la configuración y, si no sirve, cualquier objeto cuyo nombre
    /// contenga "fireball" y tenga proyectil de ataque.
    /// </summary>
    internal static class BolaDeFuegoProyectil
    {
        private static GameObject _prefab;
        private static ItemDrop.ItemData _arma;
        private static ObjectDB _db;

        private static bool Obtener()
        {
            // The cache counts only while the same ObjectDB object is current. Any other instance
            // forces a new lookup.
            if (_prefab != null && _db == ObjectDB.instance) return true;
            // The cached values are cleared before searching, so a failed search leaves no stale
            // prefab and the next call tries again.
            _prefab = null;
            _arma = null;
            _db = ObjectDB.instance;
            if (_db == null) return false;

            // The configured name is tried first. The scan below runs only if that item is missing
            // or has no attack projectile.
            GameObject item = _db.GetItemPrefab(ConfigJuramento.SurtrBastonFuego.Value);
            if (!Valido(item))
            {
                item = null;
                foreach (GameObject prefab in _db.m_items)
                {
                    // This is a case-insensitive substring match, and the first valid match in
                    // m_items order wins.
                    if (prefab == null || prefab.name.IndexOf("fireball", StringComparison.OrdinalIgnoreCase) < 0) continue;
                    if (!Valido(prefab)) continue;
                    item = prefab;
                    break;
                }
            }
            if (item == null)
            {
                Registro.Aviso("No encuentro ningún proyectil de bola de fuego en el juego (revisa ArmaOrigenBolaDeFuego en la configuración).");
                return false;
            }

            ItemDrop itemDrop = item.GetComponent<ItemDrop>();
            _arma = itemDrop.m_itemData;
            // Valido has already confirmed that this chain reaches a non-null projectile.
            _prefab = itemDrop.m_itemData.m_shared.m_attack.m_attackProjectile;
            Registro.Info("Bola de fuego: proyectil '" + _prefab.name + "' tomado de '" + item.name + "'.");
            return true;
        }

        private static bool Valido(GameObject item)
        {
            ItemDrop itemDrop = item != null ? item.GetComponent<ItemDrop>() : null;
            return itemDrop != null && itemDrop.m_itemData?.m_shared?.m_attack?.m_attackProjectile != null;
        }

        public static bool Lanzar(Player lanzador, Vector3 origen, Vector3 velocidad, float danioFuego, float radio)
        {
            if (!Obtener()) return false;

            // The spawned projectile faces along its velocity.
            GameObject instancia = UnityEngine.Object.Instantiate(_prefab, origen, Quaternion.LookRotation(velocidad));
            IProjectile proyectil = instancia.GetComponent<IProjectile>();
            // A prefab without an IProjectile component cannot be set up, so the instance is
            // destroyed and false is returned; the caller then shows its failure message.
            if (proyectil == null)
            {
                UnityEngine.Object.Destroy(instancia);
                return false;
            }

            Projectile datos = instancia.GetComponent<Projectile>();
            // A radius of 0 or less keeps the prefab's own area of effect.
            if (datos != null && radio > 0f) datos.m_aoe = radio;

            HitData golpe = new HitData();
            // The fire damage is scaled again by the caster's ability multiplier. For example, 80
            // becomes 120 if MultiplicadorHabilidad returns 1.5.
            golpe.m_damage.m_fire = danioFuego * Combate.MultiplicadorHabilidad(lanzador);
            golpe.m_pushForce = 20f;
            golpe.m_ranged = true;
            golpe.m_hitType = HitData.HitType.PlayerHit;
            ItemDrop.ItemData weapon = lanzador.GetCurrentWeapon();
            // The hit's skill comes from the current weapon, or Unarmed when none is held.
            golpe.m_skill = weapon != null ? weapon.m_shared.m_skillType : Skills.SkillType.Unarmed;
            golpe.SetAttacker(lanzador);

            // The borrowed weapon's item data is passed with the hit.
            proyectil.Setup(lanzador, velocidad, 20f, golpe, _arma, null);
            return true;
        }
    }

    public abstract class HabilidadSurtr : Habilidad
    {
        public override ClaseDios Clase { get { return ClaseDios.Surtr; } }

        /// <summary>
        /// Returns a localized reason when the ability cannot be used, or null when it can.
        /// </summary>
        public override string MotivoNoUsable(Player jugador)
        {
            if (!Combate.EsArmaCuerpoACuerpo(jugador.GetCurrentWeapon()))
                return T("Surtr necesita un arma cuerpo a cuerpo", "Surtr needs a melee weapon");
            return null;
        }
    }

    // -------------------------------------------------------- 1. Bola de Fuego
    public class BolaDeFuego : HabilidadSurtr
    {
        public override string Id { get { return "surtr_bola_fuego"; } }
        public override string Nombre { get { return T("Bola de Fuego", "Fireball"); } }
        public override string Descripcion
        {
            get { return T("Lanzas una bola de fuego hacia donde miras. Explota al impactar y hace arder a los enemigos.", "You hurl a fireball where you're looking. It explodes on impact and sets enemies on fire."); }
        }
        public override RanuraHabilidad Ranura { get { return RanuraHabilidad.Primera; } }
        public override float Cooldown { get { return ConfigJuramento.BolaCooldown.Value; } }
        public override float CosteEstamina { get { return ConfigJuramento.BolaCoste.Value; } }
        public override Sprite Icono { get { return Recursos.Icono("surtr_bola"); } }
        public override string Detalles
        {
            get { return "Daño: " + N(ConfigJuramento.BolaMultiplicador.Value) + " × arma (fuego) · Explosión " + N(ConfigJuramento.BolaRadio.Value) + " m · Hace arder"; }
        }

        public override void Activar(Player jugador)
        {
            // The full look direction, including any vertical part, is used for the launch, so the
            // fireball can fly up or down.
            Vector3 mirada = jugador.GetLookDir().normalized;
            Vector3 horizontal = new Vector3(mirada.x, 0f, mirada.z);
            // Only the body's facing is flattened. The size check skips normalizing a near-zero
            // vector when the player looks almost straight up or down.
            if (horizontal.sqrMagnitude > 0.001f)
                jugador.SetLookDir(horizontal.normalized);
            Combate.AnimacionAtaqueSecundario(jugador);

            // The projectile spawns 0.8 units ahead of the eye point along the look direction.
            Vector3 origen = jugador.GetEyePoint() + mirada * 0.8f;
            // Weapon damage times BolaMultiplicador, for example 40 × 2 = 80, before Lanzar
            // applies its own multiplier.
            float danio = Combate.DanioArma(jugador) * ConfigJuramento.BolaMultiplicador.Value;
            if (!BolaDeFuegoProyectil.Lanzar(jugador, origen, mirada * ConfigJuramento.BolaVelocidad.Value,
                    danio, ConfigJuramento.BolaRadio.Value))
            {
                jugador.Message(MessageHud.MessageType.TopLeft,
                    T("No se ha podido crear la bola de fuego (mira el log)", "The fireball could not be created (check the log)"));
                // Returning here also skips the charge-up and launch effects when nothing was
                // fired.
                return;
            }
            Efectos.EfectosRed.Reproducir("fx_charred_firestaff_chargeup", origen);
            Efectos.EfectosRed.Reproducir("sfx_firestaff_launch", origen);
        }
    }
}
