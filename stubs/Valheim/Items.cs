// Stand-in for the game's items: ItemDrop with its ItemData, the inventory, the attacks that
// name a projectile, and ObjectDB, which holds the item prefabs and the status effects.
using System.Collections.Generic;
using System.Linq;
using Jotunn.Managers;
using UnityEngine;

public class Attack
{
    public string m_attackAnimation = "";
    public GameObject m_attackProjectile;
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public enum ItemType { None, Material, Consumable, OneHandedWeapon, Bow, Shield, Helmet, Chest, Ammo = 9, Customization, Legs, Hands, Trophy, TwoHandedWeapon, Torch, Misc, Shoulder, Utility, Tool, Attach_Atgeir, Fish, TwoHandedWeaponLeft, AmmoNonEquipable }

        public class SharedData
        {
            public string m_name = "";
            public ItemType m_itemType;
            public Skills.SkillType m_skillType = Skills.SkillType.Swords;
            public HitData.DamageTypes m_damages;
            public float m_blockPower;
            public string m_ammoType = "";
            public Attack m_attack = new Attack();
            public Attack m_secondaryAttack = new Attack();
            public Sprite[] m_icons = new Sprite[0];
        }

        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public GameObject m_dropPrefab;

        public HitData.DamageTypes GetDamage() => m_shared.m_damages;
        public float GetBaseBlockPower() => m_shared.m_blockPower;
        public Sprite GetIcon() => m_shared.m_icons[0];

        public bool IsWeapon() =>
            m_shared.m_itemType == ItemType.OneHandedWeapon || m_shared.m_itemType == ItemType.TwoHandedWeapon ||
            m_shared.m_itemType == ItemType.TwoHandedWeaponLeft || m_shared.m_itemType == ItemType.Bow ||
            m_shared.m_itemType == ItemType.Torch;

        public ItemData Clone() => (ItemData)MemberwiseClone();
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    /// <summary>Adds a stack of the item prefab, joined to a stack of the same item already there.</summary>
    public ItemDrop.ItemData AddItem(GameObject prefab, int amount)
    {
        // Stacks are joined by prefab with no cap on stack size or inventory room, unlike the
        // game's inventory, which limits both.
        ItemDrop drop = prefab.GetComponent<ItemDrop>();
        ItemDrop.ItemData pila = m_inventory.FirstOrDefault(i => i.m_dropPrefab == prefab);
        if (pila != null)
        {
            pila.m_stack += amount;
            return pila;
        }
        pila = drop.m_itemData.Clone();
        pila.m_stack = amount;
        pila.m_dropPrefab = prefab;
        m_inventory.Add(pila);
        return pila;
    }

    public ItemDrop.ItemData GetAmmoItem(string ammoName, string matchPrefabName = null) =>
        m_inventory.FirstOrDefault(i => i.m_shared.m_ammoType == ammoName &&
            (i.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Ammo || i.m_shared.m_itemType == ItemDrop.ItemData.ItemType.AmmoNonEquipable));

    public bool RemoveItem(ItemDrop.ItemData item, int amount)
    {
        if (!m_inventory.Contains(item)) return false;
        item.m_stack -= amount;
        if (item.m_stack <= 0) m_inventory.Remove(item);
        return true;
    }

    public void RemoveAll() => m_inventory.Clear();
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    private void Awake()
    {
        instance = this;
        m_items.AddRange(GameData.Items());
        ItemManager.Instance.RegistrarEn(this);
    }

    public GameObject GetItemPrefab(string name) => m_items.FirstOrDefault(i => i != null && i.name == name);
    public StatusEffect GetStatusEffect(int nameHash) => m_StatusEffects.FirstOrDefault(se => se != null && se.NameHash() == nameHash);
}
