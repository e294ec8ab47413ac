// Stand-in for the game's characters: Character, Humanoid, Player, their status effects (SEMan,
// StatusEffect), hits (HitData), skills and animation, and the creatures' AI. Plain rules, enough
// for a hit, a state or an ability to reach its result; the methods the mod patches keep their
// names and parameter names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class HitData
{
    public enum HitType { Undefined, EnemyHit, PlayerHit, Fall, Drowning, Burning, Freezing, Poisoned, Water, Smoke, EdgeOfWorld, Impact, Cart, Tree, Self, Structural, Turret, Boat, Stalagtite }

    public struct DamageTypes
    {
        public float m_damage, m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost, m_lightning, m_poison, m_spirit;

        public float GetTotalPhysicalDamage() => m_blunt + m_slash + m_pierce;
        public float GetTotalElementalDamage() => m_fire + m_frost + m_lightning;
        public float GetTotalDamage() => m_damage + GetTotalPhysicalDamage() + GetTotalElementalDamage() + m_poison + m_spirit;

        public void Modify(float multiplier)
        {
            m_damage *= multiplier; m_blunt *= multiplier; m_slash *= multiplier; m_pierce *= multiplier;
            m_chop *= multiplier; m_pickaxe *= multiplier; m_fire *= multiplier; m_frost *= multiplier;
            m_lightning *= multiplier; m_poison *= multiplier; m_spirit *= multiplier;
        }
    }

    public DamageTypes m_damage;
    public Vector3 m_point;
    public Vector3 m_dir;
    public float m_pushForce;
    public HitType m_hitType;
    public Skills.SkillType m_skill;
    public int m_statusEffectHash;
    public bool m_ranged;
    public bool m_blockable;
    public bool m_dodgeable;
    private Character _atacante;

    /// <summary>
    /// This stub keeps a direct reference to the attacker; the game stores the attacker's ZDOID and
    /// looks the character up again when asked.
    /// </summary>
    public void SetAttacker(Character attacker) => _atacante = attacker;
    public Character GetAttacker() => _atacante;
    public float GetTotalDamage() => m_damage.GetTotalDamage();
    public void ApplyModifier(float multiplier) => m_damage.Modify(multiplier);
    public HitData Clone() => (HitData)MemberwiseClone();
}

public class Skills
{
    public enum SkillType { None = 0, Swords = 1, Knives = 2, Clubs = 3, Polearms = 4, Spears = 5, Blocking = 6, Axes = 7, Bows = 8, ElementalMagic = 9, BloodMagic = 10, Unarmed = 11, Pickaxes = 12, WoodCutting = 13, Crossbows = 14, Jump = 100, Sneak = 101, Run = 102, Swim = 103, Fishing = 104, Ride = 110, All = 999 }

    private static readonly Dictionary<SkillType, (string nombre, float paso)> _propias = new Dictionary<SkillType, (string, float)>();
    private readonly Dictionary<SkillType, float> _niveles = new Dictionary<SkillType, float>();

    /// <summary>Skills that a mod adds through the modding library, with their name token and step.</summary>
    public static void AddSkillDef(SkillType tipo, string nombre, float paso) => _propias[tipo] = (nombre, paso);
    public static string GetSkillName(SkillType tipo) => _propias.TryGetValue(tipo, out var p) ? p.nombre : tipo.ToString();

    /// <summary>Levels run from 0 to 100; each raise adds its value times the skill's step.</summary>
    public void RaiseSkill(SkillType skill, float value)
    {
        // A raise here adds straight to the level; the game gathers experience and raises the
        // level one whole point at a time.
        float paso = _propias.TryGetValue(skill, out var p) ? p.paso : 1f;
        _niveles[skill] = Mathf.Min(100f, GetSkillLevel(skill) + value * paso);
    }

    public float GetSkillLevel(SkillType skill) => _niveles.TryGetValue(skill, out float n) ? n : 0f;
    public float GetSkillFactor(SkillType skill) => GetSkillLevel(skill) / 100f;
    public IEnumerable<KeyValuePair<SkillType, float>> Niveles => _niveles;
}

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public Sprite m_icon;
    public float m_ttl;
    protected Character m_character;
    protected float m_time;
    private int _hash;

    public int NameHash() => _hash != 0 ? _hash : (_hash = name.GetStableHashCode());

    public StatusEffect Clone()
    {
        var copia = (StatusEffect)Copiar();
        copia.name = name;
        return copia;
    }

    public virtual void Setup(Character character)
    {
        m_character = character;
        m_time = 0f;
    }

    public virtual void UpdateStatusEffect(float dt) => m_time += dt;
    public virtual bool IsDone() => m_ttl > 0f && m_time > m_ttl;
    public virtual void Stop() { }
    public void ResetTime() => m_time = 0f;
    public float GetRemaningTime() => m_ttl - m_time;
    public virtual void ModifySpeed(float baseSpeed, ref float speed, Character character, Vector3 dir) { }
    public virtual void ModifyAttack(Skills.SkillType skill, ref HitData hitData) { }
    public virtual void ModifyStealth(float baseStealth, ref float stealth) { }
    public virtual void ModifyNoise(float baseNoise, ref float noise) { }
    public virtual void OnDamaged(HitData hit, Character attacker) { }
}

public class SEMan
{
    private Character m_character;
    private readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    public SEMan(Character character, ZNetView nview) { m_character = character; }

    public IReadOnlyList<StatusEffect> GetStatusEffects() => m_statusEffects;

    /// <summary>Adds a copy of the status effect that ObjectDB holds under this name hash.</summary>
    public StatusEffect AddStatusEffect(int nameHash, bool resetTime = false, int itemLevel = 0, float skillLevel = 0f)
    {
        if (ObjectDB.instance == null || ObjectDB.instance.GetStatusEffect(nameHash) == null) return null;
        return Internal_AddStatusEffect(nameHash, resetTime, itemLevel, skillLevel);
    }

    /// <summary>Null when no effect was added: an effect already present only has its time reset.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public StatusEffect Internal_AddStatusEffect(int nameHash, bool resetTime, int itemLevel, float skillLevel)
    {
        StatusEffect presente = GetStatusEffect(nameHash);
        if (presente != null)
        {
            if (resetTime) presente.ResetTime();
            return null;
        }
        StatusEffect copia = ObjectDB.instance.GetStatusEffect(nameHash).Clone();
        m_statusEffects.Add(copia);
        copia.Setup(m_character);
        return copia;
    }

    public bool HaveStatusEffect(int nameHash) => GetStatusEffect(nameHash) != null;
    public StatusEffect GetStatusEffect(int nameHash) => m_statusEffects.FirstOrDefault(se => se.NameHash() == nameHash);

    public bool RemoveStatusEffect(int nameHash, bool quiet = false)
    {
        StatusEffect se = GetStatusEffect(nameHash);
        if (se == null) return false;
        m_statusEffects.Remove(se);
        se.Stop();
        return true;
    }

    public void RemoveAllStatusEffects()
    {
        foreach (StatusEffect se in m_statusEffects.ToList()) RemoveStatusEffect(se.NameHash());
    }

    public void Update(float dt)
    {
        foreach (StatusEffect se in m_statusEffects.ToList())
        {
            if (!m_statusEffects.Contains(se)) continue;
            se.UpdateStatusEffect(dt);
            if (se.IsDone() && m_statusEffects.Remove(se)) se.Stop();
        }
    }

    public void OnDamaged(HitData hit, Character attacker)
    {
        foreach (StatusEffect se in m_statusEffects.ToList()) se.OnDamaged(hit, attacker);
    }

    public void ModifySpeed(float baseSpeed, ref float speed, Character character, Vector3 dir)
    {
        foreach (StatusEffect se in m_statusEffects) se.ModifySpeed(baseSpeed, ref speed, character, dir);
    }

    public void ModifyAttack(Skills.SkillType skill, ref HitData hitData)
    {
        foreach (StatusEffect se in m_statusEffects) se.ModifyAttack(skill, ref hitData);
    }

    public void ModifyNoise(float baseNoise, ref float noise)
    {
        foreach (StatusEffect se in m_statusEffects) se.ModifyNoise(baseNoise, ref noise);
    }
}

/// <summary>The animation sync: it keeps the last trigger and the animation speed.</summary>
public class ZSyncAnimation : MonoBehaviour
{
    public string m_ultimoDisparo;
    public float m_velocidad = 1f;
    public void SetTrigger(string name) => m_ultimoDisparo = name;
    public void SetSpeed(float speed) => m_velocidad = speed;
}

public class Character : MonoBehaviour
{
    public enum Faction { Players, AnimalsVeg, ForestMonsters, Undead, Demon, MountainMonsters, SeaMonsters, PlainsMonsters, Boss, MistlandsMonsters, Dverger, PlayerSpawned, TrainingDummy }

    private static readonly List<Character> s_characters = new List<Character>();

    public string m_name = "";
    public Faction m_faction = Faction.ForestMonsters;
    public bool m_boss;
    public bool m_tamed;
    public float m_health = 100f;
    public float m_speed = 4f;
    public float m_radius = 0.5f;
    public float m_height = 1.8f;
    public GameObject m_visual;
    protected Rigidbody m_body;
    protected ZSyncAnimation m_zanim;
    protected ZNetView m_nview;
    protected SEMan m_seman;
    protected Vector3 m_lookDir = Vector3.forward;
    private float _vida;
    private float _derribadoHasta;

    public static List<Character> GetAllCharacters() => s_characters;

    public static void GetCharactersInRange(Vector3 point, float radius, List<Character> characters)
    {
        foreach (Character c in s_characters)
            if (c != null && Vector3.Distance(c.transform.position, point) < radius) characters.Add(c);
    }

    protected virtual void Awake()
    {
        m_body = GetComponent<Rigidbody>();
        m_zanim = GetComponent<ZSyncAnimation>();
        m_nview = GetComponent<ZNetView>();
        m_seman = new SEMan(this, m_nview);
        m_lookDir = transform.forward;
        _vida = m_health;
        s_characters.Add(this);
    }

    protected virtual void OnDestroy() => s_characters.Remove(this);

    protected virtual void FixedUpdate()
    {
        if (!IsDead()) m_seman.Update(Time.fixedDeltaTime);
    }

    public virtual bool IsPlayer() => false;
    public bool IsTamed() => m_tamed;
    public bool IsBoss() => m_boss;
    public Faction GetFaction() => m_faction;
    public bool IsDead() => _vida <= 0f;
    public bool IsStaggering() => Time.time < _derribadoHasta;
    public float GetHealth() => _vida;
    public float GetMaxHealth() => m_health;
    public SEMan GetSEMan() => m_seman;
    public float GetRadius() => m_radius;
    public float GetHeight() => m_height;
    public Vector3 GetCenterPoint() => transform.position + Vector3.up * (m_height * 0.5f);
    public Vector3 GetTopPoint() => transform.position + Vector3.up * m_height;
    public Vector3 GetEyePoint() => transform.position + Vector3.up * (m_height * 0.9f);
    public Vector3 GetLookDir() => m_lookDir;
    public ZDOID GetZDOID() => m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().m_uid : ZDOID.None;

    /// <summary>
    /// This stub ignores transitionTime and turns at once; the game eases the turn over that time.
    /// </summary>
    public void SetLookDir(Vector3 dir, float transitionTime = 0f)
    {
        if (dir.sqrMagnitude < 1e-6f) return;
        m_lookDir = dir.normalized;
        var plano = new Vector3(dir.x, 0f, dir.z);
        if (plano.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(plano);
    }

    /// <summary>The speed this character moves at now, after its status effects.</summary>
    public float GetMoveSpeed()
    {
        float velocidad = m_speed;
        m_seman.ModifySpeed(m_speed, ref velocidad, this, transform.forward);
        return velocidad;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetHealth(float health) => _vida = Mathf.Clamp(health, 0f, m_health);

    /// <summary>
    /// This stub ignores showText; in the game it shows a floating heal number.
    /// </summary>
    public void Heal(float hp, bool showText = true)
    {
        if (!IsDead() && hp > 0f) SetHealth(Mathf.Min(m_health, GetHealth() + hp));
    }

    /// <summary>
    /// This stub ignores forceDirection and staggers for a fixed second.
    /// </summary>
    public void Stagger(Vector3 forceDirection)
    {
        _derribadoHasta = Time.time + 1f;
        m_zanim?.SetTrigger("stagger");
    }

    /// <summary>
    /// A hit lands: the target's status effects see it first, then its damage comes off the health
    /// (spirit only hurts the undead), the push moves the body, a big hit staggers, the hit's
    /// status effect is added, and at zero health the character dies.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        if (IsDead()) return;
        Character atacante = hit.GetAttacker();
        // A block here needs only a nonzero block power; the game also checks timing for a parry
        // and spends stamina.
        if (this is Humanoid humanoide && humanoide.m_bloqueando && hit.m_blockable && humanoide.BlockAttack(hit, atacante))
            hit.m_damage.Modify(Mathf.Max(0f, 1f - humanoide.GetBlockPower() / Mathf.Max(1f, hit.GetTotalDamage())));
        m_seman.OnDamaged(hit, atacante);
        // The full damage comes off here; the game sends the hit to the owner over the network and
        // applies the target's resistances and armor first.
        float danio = hit.GetTotalDamage();
        if (m_faction != Faction.Undead) danio -= hit.m_damage.m_spirit;
        if (danio > 0f) SetHealth(GetHealth() - danio);
        if (m_body != null && hit.m_pushForce > 0f && !m_boss)
            m_body.AddForce(hit.m_dir.normalized * hit.m_pushForce / m_body.mass, ForceMode.VelocityChange);
        // One hit of at least a quarter of max health staggers here; the game builds up stagger
        // damage across hits.
        if (danio >= m_health * 0.25f && !IsDead()) Stagger(hit.m_dir);
        if (hit.m_statusEffectHash != 0 && !IsDead()) m_seman.AddStatusEffect(hit.m_statusEffectHash, true);
        if (GetHealth() <= 0f) OnDeath();
    }

    /// <summary>
    /// Here the dead character stays in the scene with zero health; the game also removes it from
    /// the world.
    /// </summary>
    public virtual void OnDeath()
    {
        m_seman.RemoveAllStatusEffects();
        if (m_body != null) m_body.linearVelocity = Vector3.zero;
    }
}

public class Humanoid : Character
{
    public ItemDrop m_unarmedWeapon;
    protected ItemDrop.ItemData m_rightItem;
    protected ItemDrop.ItemData m_leftItem;
    protected ItemDrop.ItemData m_ammoItem;
    protected Inventory m_inventory = new Inventory();
    /// <summary>The host raises its guard for the one hit it sends at a blocking player.</summary>
    public bool m_bloqueando;

    protected override void Awake()
    {
        base.Awake();
        m_inventory = new Inventory();
    }

    public Inventory GetInventory() => m_inventory;
    public ItemDrop.ItemData GetAmmoItem() => m_ammoItem;
    public ItemDrop.ItemData GetLeftItem() => m_leftItem;

    /// <summary>The weapon in hand, or the fists when the hands hold no weapon.</summary>
    public ItemDrop.ItemData GetCurrentWeapon()
    {
        if (m_rightItem != null && m_rightItem.IsWeapon()) return m_rightItem;
        if (m_leftItem != null && m_leftItem.IsWeapon()) return m_leftItem;
        return m_unarmedWeapon != null ? m_unarmedWeapon.m_itemData : null;
    }

    public bool EquipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null) return false;
        switch (item.m_shared.m_itemType)
        {
            case ItemDrop.ItemData.ItemType.Shield: m_leftItem = item; break;
            case ItemDrop.ItemData.ItemType.Ammo: m_ammoItem = item; break;
            case ItemDrop.ItemData.ItemType.Bow:
            case ItemDrop.ItemData.ItemType.TwoHandedWeapon:
            case ItemDrop.ItemData.ItemType.TwoHandedWeaponLeft:
                m_rightItem = item; m_leftItem = null; break;
            default: m_rightItem = item; break;
        }
        return true;
    }

    public float GetBlockPower()
    {
        ItemDrop.ItemData guardia = m_leftItem ?? GetCurrentWeapon();
        return guardia != null ? guardia.GetBaseBlockPower() : 0f;
    }

    /// <summary>A block holds when the player has something to block with.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool BlockAttack(HitData hit, Character attacker) => GetBlockPower() > 0f;
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    private static readonly List<Player> s_players = new List<Player>();

    public Dictionary<string, string> m_customData = new Dictionary<string, string>();
    public float m_maxStamina = 100f;
    public bool m_pvp;
    public Ship m_standingOnShip;
    private float _estamina = 100f;
    private Skills _skills = new Skills();

    public static List<Player> GetAllPlayers() => s_players;

    public static void GetPlayersInRange(Vector3 point, float range, List<Player> players)
    {
        foreach (Player p in s_players)
            if (p != null && Vector3.Distance(p.transform.position, point) < range) players.Add(p);
    }

    protected override void Awake()
    {
        base.Awake();
        _skills = new Skills();
        s_players.Add(this);
        _estamina = m_maxStamina;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        s_players.Remove(this);
        if (m_localPlayer == this) m_localPlayer = null;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (!IsDead()) _estamina = Mathf.Min(m_maxStamina, _estamina + 10f * Time.fixedDeltaTime);
    }

    public override bool IsPlayer() => true;
    public string GetPlayerName() => m_name;
    public Skills GetSkills() => _skills;
    public bool IsPVPEnabled() => m_pvp;
    public void SetPVP(bool enabled) => m_pvp = enabled;
    public Ship GetStandingOnShip() => m_standingOnShip;
    /// <summary>
    /// These state checks always answer false in this stub; the game reports whether the player is
    /// in that state.
    /// </summary>
    public bool InCutscene() => false;
    public bool IsTeleporting() => false;
    public bool InBed() => false;
    public bool InPlaceMode() => false;
    public bool IsAttached() => false;
    public bool IsRiding() => false;
    public bool IsSitting() => false;
    public bool IsSwimming() => false;

    public float GetStamina() => _estamina;
    public bool HaveStamina(float amount = 0f) => _estamina >= amount;
    public void UseStamina(float v) => _estamina = Mathf.Max(0f, _estamina - v);

    public void RaiseSkill(Skills.SkillType skill, float value = 1f) => _skills.RaiseSkill(skill, value);
    public float GetSkillFactor(Skills.SkillType skill) => _skills.GetSkillFactor(skill);

    /// <summary>How visible the player is to a creature: 1 in plain sight, 0 unseen.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetStealthFactor() => 1f;

    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (this == m_localPlayer && MessageHud.instance != null) MessageHud.instance.ShowMessage(type, msg, amount, icon);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnDeath()
    {
        base.OnDeath();
        Message(MessageHud.MessageType.Center, "$msg_youdied");
    }
}

public class BaseAI : MonoBehaviour
{
    public float m_viewRange = 30f;
    protected Character m_character;

    protected virtual void Awake() => m_character = GetComponent<Character>();

    protected virtual void FixedUpdate()
    {
        if (m_character != null && !m_character.IsDead()) UpdateAI(Time.fixedDeltaTime);
    }

    public virtual bool UpdateAI(float dt) => true;

    /// <summary>Sees the target within view range, scaled by how visible a player is.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CanSeeTarget(Character target)
    {
        if (target == null || target.IsDead()) return false;
        // GetStealthFactor is always 1 in this stub, so a player's range is never shortened by
        // stealth.
        float alcance = m_viewRange * (target is Player p ? p.GetStealthFactor() : 1f);
        // Only distance counts here; the game also needs line of sight and takes the view angle
        // into account.
        return Vector3.Distance(transform.position, target.transform.position) <= alcance;
    }

    /// <summary>
    /// passiveAggresive is ignored in this stub, and sensing is only seeing; the game also lets a
    /// creature hear a target.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CanSenseTarget(Character target, bool passiveAggresive) => CanSeeTarget(target);

    /// <summary>Walks along the ground at the character's speed after its states (0 stands still).</summary>
    protected void Mover(Vector3 direccion)
    {
        direccion.y = 0f;
        float velocidad = m_character.IsStaggering() ? 0f : m_character.GetMoveSpeed();
        Rigidbody cuerpo = GetComponent<Rigidbody>();
        Vector3 paso = direccion.normalized * velocidad;
        if (cuerpo != null) cuerpo.linearVelocity = new Vector3(paso.x, cuerpo.linearVelocity.y, paso.z);
        if (paso.sqrMagnitude > 0.01f) transform.rotation = Quaternion.LookRotation(paso);
    }
}

public class MonsterAI : BaseAI
{
    private Character m_targetCreature;

    public Character GetTargetCreature() => m_targetCreature;

    /// <summary>Targets the nearest player it can sense and walks up to it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool UpdateAI(float dt)
    {
        m_targetCreature = Player.GetAllPlayers().Where(p => p != null && CanSenseTarget(p, false))
            .OrderBy(p => Vector3.Distance(p.transform.position, transform.position)).FirstOrDefault();
        if (m_targetCreature == null) return true;
        Vector3 hacia = m_targetCreature.transform.position - transform.position;
        // A monster here only walks up to its target and never attacks.
        Mover(hacia.magnitude > m_character.GetRadius() + 1.5f ? hacia : Vector3.zero);
        return true;
    }
}

public class AnimalAI : BaseAI
{
    /// <summary>Runs away from a player it can sense.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool UpdateAI(float dt)
    {
        Player amenaza = Player.GetAllPlayers().FirstOrDefault(p => p != null && CanSenseTarget(p, false) &&
            Vector3.Distance(p.transform.position, transform.position) < 10f);
        Mover(amenaza != null ? transform.position - amenaza.transform.position : Vector3.zero);
        return true;
    }
}
