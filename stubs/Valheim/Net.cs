// Stand-in for the game's network layer, for one peer: ZNet (this peer's id), ZNetView and ZDO (an
// object's synced data, always owned here), ZNetScene (the prefabs and the live networked
// objects), ZRoutedRpc (routed calls, delivered at once to the handlers registered here, the
// sender included) and ZPackage; and the game's stable string hash.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class StringExtensionMethods
{
    /// <summary>The same number for the same text on every machine and run (FNV-1a).</summary>
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in str)
            {
                hash ^= c;
                hash *= 16777619;
            }
            return (int)hash;
        }
    }
}

public static class ZNet
{
    /// <summary>
    /// This is always 1 in this stub, unlike the game, where it is the local peer's own id and
    /// differs on each peer.
    /// </summary>
    public static long GetUID() => 1L;
}

public struct ZDOID : IEquatable<ZDOID>
{
    public static readonly ZDOID None = new ZDOID(0L, 0U);
    public long UserID { get; }
    public uint ID { get; }
    public ZDOID(long userID, uint id) { UserID = userID; ID = id; }
    public bool Equals(ZDOID other) => UserID == other.UserID && ID == other.ID;
    public override bool Equals(object o) => o is ZDOID z && Equals(z);
    public override int GetHashCode() => UserID.GetHashCode() ^ ID.GetHashCode();
    public static bool operator ==(ZDOID a, ZDOID b) => a.Equals(b);
    public static bool operator !=(ZDOID a, ZDOID b) => !a.Equals(b);
    public override string ToString() => $"{UserID}:{ID}";
}

public class ZDO
{
    public ZDOID m_uid;
    /// <summary>
    /// This stub keeps only bool values, and only locally, unlike the game's ZDO, which holds many
    /// value types and syncs them to other peers.
    /// </summary>
    private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
    public void Set(string name, bool value) => _bools[name] = value;
    public bool GetBool(string name, bool defaultValue = false) => _bools.TryGetValue(name, out bool v) ? v : defaultValue;
}

public class ZNetView : MonoBehaviour
{
    private static uint _siguiente;
    private ZDO m_zdo;

    private void Awake()
    {
        m_zdo = new ZDO { m_uid = new ZDOID(ZNet.GetUID(), ++_siguiente) };
        ZNetScene.instance?.m_instances.Add(m_zdo.m_uid, this);
    }

    private void OnDestroy()
    {
        if (m_zdo != null) ZNetScene.instance?.m_instances.Remove(m_zdo.m_uid);
        m_zdo = null;
    }

    public bool IsValid() => m_zdo != null;
    /// <summary>
    /// This is true whenever a ZDO exists, unlike the game, which compares the ZDO's owner with the
    /// local peer, so objects owned by another peer answer false.
    /// </summary>
    public bool IsOwner() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();
    public List<GameObject> m_nonNetViewPrefabs = new List<GameObject>();
    internal readonly Dictionary<ZDOID, ZNetView> m_instances = new Dictionary<ZDOID, ZNetView>();

    private void Awake()
    {
        instance = this;
        foreach (GameObject prefab in GameData.Prefabs())
            (prefab.GetComponent<ZNetView>() != null ? m_prefabs : m_nonNetViewPrefabs).Add(prefab);
    }

    public GameObject GetPrefab(string name) => m_prefabs.FirstOrDefault(p => p.name == name);
    public List<string> GetPrefabNames() => m_prefabs.Concat(m_nonNetViewPrefabs).Select(p => p.name).ToList();
    public GameObject FindInstance(ZDOID id) => m_instances.TryGetValue(id, out ZNetView v) && v != null ? v.gameObject : null;
    /// <summary>
    /// This stub does a plain Unity destroy, unlike the game's ZNetScene, which also destroys the
    /// object's ZDO so that other peers drop it as well.
    /// </summary>
    public void Destroy(GameObject go) => UnityEngine.Object.Destroy(go);
}

public class ZPackage
{
    private readonly MemoryStream _datos;
    private readonly BinaryWriter _escritor;
    private readonly BinaryReader _lector;

    public ZPackage() : this(new byte[0]) { }

    public ZPackage(byte[] data)
    {
        _datos = new MemoryStream();
        _datos.Write(data, 0, data.Length);
        _datos.Position = 0;
        _escritor = new BinaryWriter(_datos);
        _lector = new BinaryReader(_datos);
    }

    public byte[] GetArray() => _datos.ToArray();
    public void SetPos(int pos) => _datos.Position = pos;

    public void Write(string v) => _escritor.Write(v);
    public void Write(int v) => _escritor.Write(v);
    public void Write(long v) => _escritor.Write(v);
    public void Write(float v) => _escritor.Write(v);
    public void Write(bool v) => _escritor.Write(v);
    public void Write(Vector3 v) { Write(v.x); Write(v.y); Write(v.z); }
    public void Write(Quaternion v) { Write(v.x); Write(v.y); Write(v.z); Write(v.w); }
    public void Write(ZDOID v) { Write(v.UserID); _escritor.Write(v.ID); }

    public string ReadString() => _lector.ReadString();
    public int ReadInt() => _lector.ReadInt32();
    public long ReadLong() => _lector.ReadInt64();
    public float ReadSingle() => _lector.ReadSingle();
    public bool ReadBool() => _lector.ReadBoolean();
    public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
    public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
    public ZDOID ReadZDOID() => new ZDOID(ReadLong(), _lector.ReadUInt32());
}

public class ZRoutedRpc
{
    public const long Everybody = 0L;
    public static ZRoutedRpc instance;
    private readonly Dictionary<string, Action<long, ZPackage>> _manejadores = new Dictionary<string, Action<long, ZPackage>>();

    public ZRoutedRpc() { instance = this; }

    public void Register<T>(string name, Action<long, T> f) where T : ZPackage =>
        _manejadores[name] = (remitente, pkg) => f(remitente, (T)pkg);

    /// <summary>Target 0 reaches every peer; here that is this one, which gets its own id as the sender.</summary>
    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters)
    {
        if (targetPeerID != Everybody && targetPeerID != ZNet.GetUID()) return;
        if (!_manejadores.TryGetValue(methodName, out var manejador)) return;
        // Only the first parameter is used, and it must be a ZPackage, unlike the game, which
        // serializes every parameter and also sends the call over the network to other peers.
        manejador(ZNet.GetUID(), new ZPackage(((ZPackage)parameters[0]).GetArray()));
    }
}
