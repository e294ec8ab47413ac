// Stand-in for the game's content, kept small: the items (weapons with their skill, damage, block
// power, ammo and projectile; ammo; the offering items), the creatures (bosses and undead marked),
// the player, a ship, the altars, the projectiles and the effect prefabs that the mod names, with
// their names in English and Spanish. Prefabs sit under an inactive root, so they never run.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameData
{
    private static GameObject _raiz;
    private static List<GameObject> _items, _prefabs;

    private static GameObject Raiz
    {
        get
        {
            if (_raiz == null)
            {
                _raiz = new GameObject("_GameDataPrefabs");
                _raiz.SetActive(false);
            }
            return _raiz;
        }
    }

    public static List<GameObject> Items()
    {
        if (_items != null) return _items;
        _items = new List<GameObject>();
        Textos();
        var tipo = ItemDrop.ItemData.ItemType.OneHandedWeapon;
        var dos = ItemDrop.ItemData.ItemType.TwoHandedWeapon;
        Arma("PlayerUnarmed", "Fists", "Puños", tipo, Skills.SkillType.Unarmed, blunt: 10f, bloqueo: 0f);
        Arma("AxeBronze", "Bronze axe", "Hacha de bronce", tipo, Skills.SkillType.Axes, slash: 40f, bloqueo: 10f);
        Arma("MaceIron", "Iron mace", "Maza de hierro", tipo, Skills.SkillType.Clubs, blunt: 60f, bloqueo: 14f);
        Arma("SledgeIron", "Iron sledge", "Almádena de hierro", dos, Skills.SkillType.Clubs, blunt: 80f, bloqueo: 20f);
        Arma("SwordIron", "Iron sword", "Espada de hierro", tipo, Skills.SkillType.Swords, slash: 55f, bloqueo: 15f);
        Arma("SwordBronze", "Bronze sword", "Espada de bronce", tipo, Skills.SkillType.Swords, slash: 35f, bloqueo: 10f);
        Arma("KnifeFlint", "Flint knife", "Cuchillo de sílex", tipo, Skills.SkillType.Knives, pierce: 20f, bloqueo: 4f);
        Arma("SpearBronze", "Bronze spear", "Lanza de bronce", tipo, Skills.SkillType.Spears, pierce: 40f, bloqueo: 10f);
        Arma("AtgeirBronze", "Bronze atgeir", "Atgeir de bronce", dos, Skills.SkillType.Polearms, pierce: 45f, bloqueo: 20f);
        Arma("PickaxeAntler", "Antler pickaxe", "Pico de asta", dos, Skills.SkillType.Pickaxes, pierce: 12f, bloqueo: 5f);
        Arma("Bow", "Crude bow", "Arco tosco", ItemDrop.ItemData.ItemType.Bow, Skills.SkillType.Bows, pierce: 22f, bloqueo: 0f, municion: "$ammo_arrows");
        Arma("CrossbowArbalest", "Arbalest", "Arbalesta", ItemDrop.ItemData.ItemType.Bow, Skills.SkillType.Crossbows, pierce: 60f, bloqueo: 0f, municion: "$ammo_bolts");
        Arma("StaffFireball", "Staff of embers", "Bastón de ascuas", dos, Skills.SkillType.ElementalMagic, fire: 50f, bloqueo: 0f, proyectil: "staff_fireball_projectile");
        Arma("StaffShield", "Staff of protection", "Bastón de protección", dos, Skills.SkillType.BloodMagic, blunt: 5f, bloqueo: 0f);
        Item("ShieldWood", "Wood shield", "Escudo de madera", ItemDrop.ItemData.ItemType.Shield).m_shared.m_blockPower = 20f;
        Item("ShieldBronzeBuckler", "Bronze buckler", "Rodela de bronce", ItemDrop.ItemData.ItemType.Shield).m_shared.m_blockPower = 28f;
        Municion("ArrowWood", "Wood arrow", "Flecha de madera", "$ammo_arrows", 22f, "bow_projectile");
        Municion("BoltBone", "Bone bolt", "Virote de hueso", "$ammo_bolts", 32f, "arbalest_projectile_bone");
        foreach (var (prefab, en, es) in new[] { ("Flint", "Flint", "Sílex"), ("Feathers", "Feathers", "Plumas"), ("Dandelion", "Dandelion", "Diente de león"),
            ("Resin", "Resin", "Resina"), ("GreydwarfEye", "Greydwarf eye", "Ojo de enano gris"), ("Mushroom", "Mushroom", "Seta"),
            ("Blueberries", "Blueberries", "Arándanos"), ("TrophyDeer", "Deer trophy", "Trofeo de ciervo"), ("Wood", "Wood", "Madera") })
            Item(prefab, en, es, ItemDrop.ItemData.ItemType.Material);
        return _items;
    }

    public static List<GameObject> Prefabs()
    {
        if (_prefabs != null) return _prefabs;
        _prefabs = new List<GameObject>(Items());
        Criatura("Player", "Viking", "Vikingo", Character.Faction.Players, 100f, ia: null);
        Criatura("Greyling", "Greyling", "Grisáceo", Character.Faction.ForestMonsters, 40f, typeof(MonsterAI));
        Criatura("Greydwarf", "Greydwarf", "Enano gris", Character.Faction.ForestMonsters, 60f, typeof(MonsterAI));
        Criatura("Troll", "Troll", "Trol", Character.Faction.ForestMonsters, 600f, typeof(MonsterAI), radio: 1.2f, alto: 4f);
        Criatura("Skeleton", "Skeleton", "Esqueleto", Character.Faction.Undead, 40f, typeof(MonsterAI));
        Criatura("Draugr", "Draugr", "Draugr", Character.Faction.Undead, 100f, typeof(MonsterAI));
        Criatura("Deer", "Deer", "Ciervo", Character.Faction.AnimalsVeg, 10f, typeof(AnimalAI));
        Criatura("Boar", "Boar", "Jabalí", Character.Faction.ForestMonsters, 10f, typeof(AnimalAI));
        Criatura("Eikthyr", "Eikthyr", "Eikthyr", Character.Faction.Boss, 500f, typeof(MonsterAI), jefe: true, radio: 1.2f, alto: 3f);
        Criatura("gd_king", "The Elder", "El Anciano", Character.Faction.Boss, 2500f, typeof(MonsterAI), jefe: true, radio: 2f, alto: 8f);

        GameObject jugador = _prefabs.Last(p => p.name == "Player");
        jugador.GetComponent<Player>().m_unarmedWeapon = _items[0].GetComponent<ItemDrop>();
        jugador.GetComponent<Player>().m_speed = 5f;

        GameObject barco = Prefab("Karve", typeof(ZNetView), typeof(Rigidbody), typeof(Ship));
        barco.GetComponent<Rigidbody>().useGravity = false;
        barco.GetComponent<Rigidbody>().m_friccion = 1f;
        Altar("offeraltar_deer", "$piece_offerbowl_eikthyr", "Eikthyr", "TrophyDeer");
        Altar("offerbowl_plain", "$piece_offerbowl", null, null);

        Proyectil("bow_projectile", 0f, 0f);
        Proyectil("arbalest_projectile_bone", 0f, 0f);
        Proyectil("staff_fireball_projectile", 2.5f, 0f);

        foreach (string n in Efectos) Efecto(n);
        return _prefabs;
    }

    /// <summary>Every effect prefab the mod names. Looping ones stay on their target; the rest end on their own.</summary>
    private static readonly string[] Efectos =
    {
        "fx_Bonemass_aoe_start", "fx_BonemawSerpent_Spit_Hit", "fx_DvergerMage_Ice_hit", "fx_DvergerMage_MistileSpawn",
        "fx_DvergerMage_Mistile_attack", "fx_DvergerMage_Mistile_die", "fx_DvergerMage_Nova_ring", "fx_DvergerMage_Support_hit",
        "fx_DvergerMage_Support_start", "fx_FallenValkyrie_projectile_explosion", "fx_GP_Activation", "fx_JotunWitch_LightningBolt_Explosion",
        "fx_Lightning", "fx_StaffShield_Break", "fx_StaffShield_Hit", "fx_WaterImpact_Big", "fx_blobtar_tarball_hit", "fx_chainlightning_hit",
        "fx_charred_firestaff_chargeup", "fx_eikthyr_forwardshockwave", "fx_eikthyr_stomp", "fx_fallenvalkyrie_poisonbreath",
        "fx_fenring_burning_hand", "fx_fenring_flames", "fx_fenring_icenova", "fx_fireball_staff_explosion", "fx_float_hitwater",
        "fx_goblinking_meteor_hit", "fx_iceshard_hit", "fx_iceshard_launch", "fx_lightningstaffprojectile_hit", "fx_lightningweapon_hit",
        "fx_shaman_protect", "fx_shield_start", "fx_summon_spirit_spawn", "sfx_Poison_Start", "sfx_StaffLightning_fire",
        "sfx_dragon_coldball_explode", "sfx_dragon_coldbreath_start", "sfx_dverger_heal_finish", "sfx_dverger_ice_projectile_start",
        "sfx_fader_firewall_start", "sfx_fader_spawn_meteor_arrival", "sfx_fallenvalkyrie_wingflap", "sfx_firestaff_launch",
        "sfx_frozenking_chainflurry_coldvortex", "sfx_frozenking_spikerain_explosion", "sfx_ghost_attack", "sfx_ice_hit",
        "sfx_imp_fireball_explode", "sfx_land_water", "sfx_metal_shield_blocked_overlay", "sfx_shieldgenerator_shutdown",
        "sfx_spear_throw", "sfx_stafffrostorbs_shield_spawn", "sfx_stafforbofahri_cast", "sfx_stafforbofahri_explosion",
        "sfx_staffspiritcaller_cast", "sfx_staffthunderblood_thunder", "vfx_BombBlob_explode_frost", "vfx_Cold", "vfx_ColdBall_Hit",
        "vfx_Frost", "vfx_FrostOrbs", "vfx_StaffShield", "vfx_WaterImpact_VikingShip", "vfx_Wet", "vfx_dragon_ice_hit",
        "vfx_ghost_death", "vfx_ghost_spawn",
    };

    private static readonly HashSet<string> EnBucle = new HashSet<string> { "fx_Lightning", "vfx_Frost", "vfx_Cold", "vfx_StaffShield", "fx_shaman_protect", "vfx_Wet", "vfx_FrostOrbs" };

    private static void Textos()
    {
        foreach (var (clave, en, es) in new[]
        {
            ("enemy_eikthyr", "Eikthyr", "Eikthyr"), ("enemy_gdking", "The Elder", "El Anciano"), ("enemy_dragon", "Moder", "Moder"),
            ("enemy_bonemass", "Bonemass", "Masa Ósea"), ("enemy_goblinking", "Yagluth", "Yagluth"),
            ("piece_offerbowl", "Offering bowl", "Cuenco de ofrendas"), ("piece_offerbowl_eikthyr", "Mystical altar", "Altar místico"),
            ("piece_offerbowl_offeritem", "Offer", "Ofrecer"), ("msg_offerwrong", "That's not the right offering", "Esa no es la ofrenda correcta"),
            ("msg_offerdone", "The offering was accepted", "La ofrenda ha sido aceptada"), ("msg_youdied", "You died", "Has muerto"),
        })
        {
            Palabra(clave, en, es);
        }
    }

    /// <summary>A prefab is made under the inactive root first, so its components never wake.</summary>
    private static void Palabra(string clave, string en, string es)
    {
        // Only English and Spanish words are filled in here, while the game ships translations for
        // many more languages.
        Localization.AddWord("English", clave, en);
        Localization.AddWord("Spanish", clave, es);
    }

    private static GameObject Prefab(string nombre, params System.Type[] componentes) => Prefab(nombre, Raiz.transform, componentes, lista: true);

    private static GameObject Prefab(string nombre, Transform padre, System.Type[] componentes, bool lista = false)
    {
        var go = new GameObject(nombre);
        go.transform.SetParent(padre, false);
        foreach (System.Type tipo in componentes) go.AddComponent(tipo);
        if (lista) _prefabs?.Add(go);
        return go;
    }

    private static ItemDrop.ItemData Item(string prefab, string en, string es, ItemDrop.ItemData.ItemType tipo)
    {
        GameObject go = Prefab(prefab, typeof(ZNetView), typeof(ItemDrop));
        _items.Add(go);
        ItemDrop.ItemData datos = go.GetComponent<ItemDrop>().m_itemData;
        datos.m_dropPrefab = go;
        datos.m_shared.m_name = "$item_" + prefab.ToLowerInvariant();
        datos.m_shared.m_itemType = tipo;
        datos.m_shared.m_icons = new[] { new Sprite { name = prefab } };
        Palabra("item_" + prefab.ToLowerInvariant(), en, es);
        return datos;
    }

    private static void Arma(string prefab, string en, string es, ItemDrop.ItemData.ItemType tipo, Skills.SkillType habilidad,
        float blunt = 0f, float slash = 0f, float pierce = 0f, float fire = 0f, float bloqueo = 0f, string municion = "", string proyectil = null)
    {
        ItemDrop.ItemData.SharedData s = Item(prefab, en, es, tipo).m_shared;
        s.m_skillType = habilidad;
        s.m_damages = new HitData.DamageTypes { m_blunt = blunt, m_slash = slash, m_pierce = pierce, m_fire = fire };
        s.m_blockPower = bloqueo;
        s.m_ammoType = municion;
        s.m_attack.m_attackAnimation = habilidad == Skills.SkillType.Bows ? "bow_fire" : "swing";
        s.m_secondaryAttack.m_attackAnimation = municion.Length > 0 ? "" : "secondary";
        if (proyectil != null) s.m_attack.m_attackProjectile = ProyectilPendiente(proyectil);
    }

    private static void Municion(string prefab, string en, string es, string tipoMunicion, float pierce, string proyectil)
    {
        ItemDrop.ItemData.SharedData s = Item(prefab, en, es, ItemDrop.ItemData.ItemType.Ammo).m_shared;
        s.m_ammoType = tipoMunicion;
        s.m_skillType = Skills.SkillType.Bows;
        s.m_damages = new HitData.DamageTypes { m_pierce = pierce };
        s.m_attack.m_attackProjectile = ProyectilPendiente(proyectil);
    }

    private static readonly Dictionary<string, GameObject> _proyectiles = new Dictionary<string, GameObject>();

    /// <summary>Projectiles exist before the scene lists them, since the items that fire them refer to them.</summary>
    private static GameObject ProyectilPendiente(string nombre)
    {
        if (!_proyectiles.TryGetValue(nombre, out GameObject go))
        {
            go = Prefab(nombre, Raiz.transform, new[] { typeof(ZNetView), typeof(Projectile) });
            _proyectiles[nombre] = go;
        }
        return go;
    }

    private static void Proyectil(string nombre, float aoe, float gravedad)
    {
        GameObject go = ProyectilPendiente(nombre);
        go.GetComponent<Projectile>().m_aoe = aoe;
        go.GetComponent<Projectile>().m_gravity = gravedad;
        _prefabs.Add(go);
    }

    private static void Criatura(string nombre, string en, string es, Character.Faction bando, float vida, System.Type ia,
        bool jefe = false, float radio = 0.5f, float alto = 1.8f)
    {
        var componentes = new List<System.Type> { typeof(ZNetView), typeof(Rigidbody), typeof(ZSyncAnimation), typeof(Collider) };
        componentes.Add(nombre == "Player" ? typeof(Player) : typeof(Humanoid));
        if (ia != null) componentes.Add(ia);
        GameObject go = Prefab(nombre, componentes.ToArray());
        GameObject visual = Prefab("Visual", go.transform, new[] { typeof(SkinnedMeshRenderer), typeof(Animator) });
        visual.GetComponent<SkinnedMeshRenderer>().sharedMaterials = new[] { new Material { name = nombre + "_mat" } };
        Character c = go.GetComponent<Character>();
        c.m_name = "$enemy_" + nombre.ToLowerInvariant();
        c.m_faction = bando;
        c.m_health = vida;
        c.m_boss = jefe;
        c.m_radius = radio;
        c.m_height = alto;
        c.m_visual = visual;
        Palabra("enemy_" + nombre.ToLowerInvariant(), en, es);
    }

    private static void Altar(string nombre, string texto, string jefe, string item)
    {
        OfferingBowl altar = Prefab(nombre, typeof(ZNetView), typeof(OfferingBowl)).GetComponent<OfferingBowl>();
        altar.m_name = texto;
        altar.m_bossPrefab = jefe != null ? _prefabs.First(p => p.name == jefe) : null;
        altar.m_bossItem = item != null ? _items.First(p => p.name == item).GetComponent<ItemDrop>() : null;
    }

    private static void Efecto(string nombre)
    {
        bool bucle = EnBucle.Contains(nombre);
        var componentes = new List<System.Type>();
        if (nombre.StartsWith("sfx_")) componentes.AddRange(new[] { typeof(AudioSource), typeof(ZSFX) });
        else componentes.AddRange(new[] { typeof(ParticleSystem), typeof(ParticleSystemRenderer) });
        if (!bucle) componentes.Add(typeof(TimedDestruction));
        if (nombre == "fx_Bonemass_aoe_start") componentes.AddRange(new[] { typeof(ZNetView), typeof(Aoe) });
        GameObject go = Prefab(nombre, componentes.ToArray());
        if (go.GetComponent<AudioSource>() != null) go.GetComponent<AudioSource>().clip = new AudioClip { name = nombre.Substring(4) };
        if (go.GetComponent<ParticleSystem>() != null) go.GetComponent<ParticleSystem>().m_bucle = bucle;
        if (go.GetComponent<TimedDestruction>() != null) go.GetComponent<TimedDestruction>().m_timeout = 5f;
        if (nombre.Contains("ightning") || nombre == "vfx_Frost")
        {
            GameObject luz = Prefab("Point light", go.transform, new[] { typeof(Light) });
            luz.GetComponent<Light>().range = nombre == "vfx_Frost" ? 3f : 8f;
            GameObject chispas = Prefab("sparcs", go.transform, new[] { typeof(ParticleSystem), typeof(ParticleSystemRenderer) });
            chispas.GetComponent<ParticleSystem>().m_bucle = bucle;
        }
    }
}
