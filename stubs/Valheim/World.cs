// Stand-in for the game's world: input (ZInput), world keys (ZoneSystem), weather (EnvMan), the
// camera's shake, Game (which spawns the player), ships, projectiles and area hits, timed
// destruction, effect sounds, the boss altars (OfferingBowl) and the texts (Localization).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public static class ZInput
{
    private static readonly Dictionary<string, Func<KeyCode>> _botones = new Dictionary<string, Func<KeyCode>>();

    public static void AddButton(string name, Func<KeyCode> key) => _botones[name] = key;
    public static bool GetButtonDown(string name) => _botones.TryGetValue(name, out var tecla) && Input.GetKeyDown(tecla());
    public static bool GetKeyDown(KeyCode key, bool logWarning = true) => Input.GetKeyDown(key);
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    private readonly HashSet<string> m_globalKeys = new HashSet<string>();

    private void Awake() => instance = this;
    public bool GetGlobalKey(string name) => m_globalKeys.Contains(name.ToLowerInvariant());
    public void SetGlobalKey(string name) => m_globalKeys.Add(name.ToLowerInvariant());
    public void ResetGlobalKeys() => m_globalKeys.Clear();
}

public class EnvMan : MonoBehaviour
{
    public static EnvMan instance;
    private string m_forceEnv = "";

    private void Awake() => instance = this;
    public void SetForceEnvironment(string env) => m_forceEnv = env ?? "";
    /// <summary>
    /// The environment is fixed at Clear unless forced, unlike the game, which picks it from the
    /// biome and the weather.
    /// </summary>
    public string GetCurrentEnvironment() => m_forceEnv.Length > 0 ? m_forceEnv : "Clear";
}

public class GameCamera : MonoBehaviour
{
    public static GameCamera instance;
    public float m_ultimoTemblor;

    private void Awake() => instance = this;
    /// <summary>
    /// This only records the strength and ignores point, range and continous, unlike the game,
    /// which shakes the camera according to the distance from point.
    /// </summary>
    public void AddShake(Vector3 point, float range, float strength, bool continous) => m_ultimoTemblor = strength;
}

public class Game : MonoBehaviour
{
    public static Game instance;

    private void Awake() => instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() { }

    /// <summary>The local player, made from the game's Player prefab at the given point.</summary>
    public Player SpawnPlayer(Vector3 spawnPoint)
    {
        Player jugador = UnityEngine.Object.Instantiate(ZNetScene.instance.GetPrefab("Player"), spawnPoint, Quaternion.identity).GetComponent<Player>();
        Player.m_localPlayer = jugador;
        return jugador;
    }
}

public class Ship : MonoBehaviour
{
    private Rigidbody m_body;
    private ZNetView m_nview;

    private void Awake()
    {
        m_body = GetComponent<Rigidbody>();
        m_nview = GetComponent<ZNetView>();
    }

    public bool IsOwner() => m_nview != null && m_nview.IsOwner();
    public float GetSpeed() => m_body != null ? Vector3.Dot(m_body.linearVelocity, transform.forward) : 0f;
}

public interface IProjectile
{
    void Setup(Character owner, Vector3 velocity, float hitNoise, HitData hitData, ItemDrop.ItemData item, ItemDrop.ItemData ammo);
}

/// <summary>Flies each fixed step, hits the first character in reach (not its owner) or the ground, then hits everyone within m_aoe of that point.</summary>
public class Projectile : MonoBehaviour, IProjectile
{
    public float m_aoe;
    public float m_gravity;
    public float m_ttl = 4f;
    public float m_rayRadius = 0.3f;
    private Character m_owner;
    private Vector3 m_vel;
    private HitData m_originalHitData;
    private bool m_didHit;

    public void Setup(Character owner, Vector3 velocity, float hitNoise, HitData hitData, ItemDrop.ItemData item, ItemDrop.ItemData ammo)
    {
        m_owner = owner;
        m_vel = velocity;
        m_originalHitData = hitData;
        if (velocity.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(velocity);
    }

    private void FixedUpdate()
    {
        if (m_didHit || m_originalHitData == null) return;
        float dt = Time.fixedDeltaTime;
        m_ttl -= dt;
        m_vel += Vector3.down * (m_gravity * dt);
        Vector3 desde = transform.position, hasta = desde + m_vel * dt;
        // Only characters and flat ground at height 0 can stop the projectile here, unlike the
        // game's projectile, which also collides with walls and other objects.
        Character tocado = Character.GetAllCharacters()
            .Where(c => c != null && c != m_owner && !c.IsDead() && DistanciaAlTramo(c, desde, hasta) <= c.GetRadius() + m_rayRadius)
            .OrderBy(c => Vector3.Distance(c.GetCenterPoint(), desde)).FirstOrDefault();
        if (tocado != null) Impactar(tocado, tocado.GetCenterPoint());
        else if (hasta.y <= 0f) Impactar(null, new Vector3(hasta.x, 0f, hasta.z));
        else if (m_ttl <= 0f) Destroy(gameObject);
        else transform.position = hasta;
    }

    private static float DistanciaAlTramo(Character c, Vector3 a, Vector3 b)
    {
        // The character is a vertical segment from its feet to its top; the distance is measured
        // from the projectile's path to the nearest point of that segment.
        Vector3 ab = b - a;
        float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(c.GetCenterPoint() - a, ab) / ab.sqrMagnitude) : 0f;
        Vector3 p = a + ab * t, pos = c.transform.position;
        float y = Mathf.Clamp(p.y, pos.y, pos.y + c.GetHeight());
        return Vector3.Distance(p, new Vector3(pos.x, y, pos.z));
    }

    private void Impactar(Character objetivo, Vector3 punto)
    {
        m_didHit = true;
        transform.position = punto;
        if (objetivo != null) Golpear(objetivo, punto);
        if (m_aoe > 0f)
        {
            var alcanzados = new List<Character>();
            Character.GetCharactersInRange(punto, m_aoe, alcanzados);
            foreach (Character c in alcanzados.Where(c => c != objetivo)) Golpear(c, punto);
        }
        Destroy(gameObject);
    }

    private void Golpear(Character c, Vector3 punto)
    {
        HitData hit = m_originalHitData.Clone();
        hit.m_point = punto;
        hit.m_dir = m_vel.normalized;
        c.Damage(hit);
    }
}

public class Aoe : MonoBehaviour
{
    public float m_radius = 3f;
}

public class TimedDestruction : MonoBehaviour
{
    public float m_timeout = 1f;
    private void Start() => Destroy(gameObject, m_timeout);
}

public class ZSFX : MonoBehaviour
{
    public float m_volumeModifier = 1f;
    public void SetVolumeModifier(float v) => m_volumeModifier = v;
}

/// <summary>An offering bowl; a boss altar names the boss it summons and the item it takes.</summary>
public class OfferingBowl : MonoBehaviour
{
    public string m_name = "$piece_offerbowl";
    public GameObject m_bossPrefab;
    public ItemDrop m_bossItem;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText() => Localization.instance.Localize(m_name + "\n[<color=yellow><b>1-8</b></color>] $piece_offerbowl_offeritem");

    /// <summary>Takes the boss's own item and wakes the boss; anything else is refused.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool UseItem(Humanoid user, ItemDrop.ItemData item)
    {
        var jugador = user as Player;
        if (m_bossItem == null || item == null || item.m_shared.m_name != m_bossItem.m_itemData.m_shared.m_name)
        {
            jugador?.Message(MessageHud.MessageType.Center, "$msg_offerwrong");
            return false;
        }
        // Exactly one item is taken, and the boss appears at once five units ahead, unlike the
        // game's altar, which can ask for several items at a time.
        user.GetInventory().RemoveItem(item, 1);
        jugador?.Message(MessageHud.MessageType.Center, "$msg_offerdone");
        if (m_bossPrefab != null) UnityEngine.Object.Instantiate(m_bossPrefab, transform.position + transform.forward * 5f, Quaternion.identity);
        return true;
    }
}

public class Localization
{
    public static Localization instance;
    private static readonly Dictionary<string, Dictionary<string, string>> _palabras = new Dictionary<string, Dictionary<string, string>>();
    private string _idioma = "English";

    public Localization() { instance = this; }

    public static void AddWord(string language, string key, string value)
    {
        if (!_palabras.TryGetValue(language, out var tabla)) _palabras[language] = tabla = new Dictionary<string, string>();
        tabla[key] = value;
    }

    public string GetSelectedLanguage() => _idioma;
    public void SetLanguage(string language) => _idioma = language;

    /// <summary>Puts each known $token in the selected language; an unknown one stays as written.</summary>
    public string Localize(string text) => Regex.Replace(text ?? "", @"\$[A-Za-z0-9_]+", m =>
        _palabras.TryGetValue(_idioma, out var tabla) && tabla.TryGetValue(m.Value.Substring(1), out string palabra) ? palabra : m.Value);
}
