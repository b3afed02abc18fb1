/*
 * Describes one item kind as a ScriptableObject. Its inspector fields are grouped by use (food,
 * resources, tools, equipment, weapons, ammo, rings, traps, books, eggs), and each kind reads its
 * own group. The type field drives kind checks such as Weapon or Ring. Computed properties derive
 * attack, crit, drop weights, random quantities and translated text from the raw fields. The id
 * and prices are held as ObscuredInt and read back through plain int properties.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "ItemAsset", menuName = "Items/Item", order = 2)]
public class ItemAsset : ScriptableObject
{
    //Required properties
    public ObscuredInt _id;
    public Sprite sprite;
    [Header("0-Arm, 1-Leg")]
    public Sprite[] armorSprites;
    public Sprite[] spriteVariants;
    public ItemType type;
    [Header("Must Assign if can be picked up")]
    public GameObject prefab;
    public string title;
    public string desc;

    //Movement and Pickup
    public int stackSize = 99;
    //Can be picked up and stacked
    public bool stackable;

    [Header("If provided, it will only be placeable on the tile")]
    public string tileMapTile = string.Empty;

    //For Construction Items
    public bool placeable;
    public bool discardable;
    public bool canTrade;

    //Drop, Buy and Trading
    public int chance;
    [Header("Drop Chance")]
    public Chance rarity = Chance.Junk_2000;
    /// <summary>
    /// UnitAsset passes this as the unique flag of the item's loot table entry.
    /// </summary>
    public bool unique;

    [Header("Trading")]
    public bool sellable;
    public ObscuredInt _sellPrice;
    public ObscuredInt _buyPrice;
    public ObscuredInt _gemPrice;

    [Header("Only use tokens for now, if need others then need to modifiy shopcontroller to show different message")]
    public ItemAsset tradeAsset;

    //Used Universally
    public int maxQuantity = 1;
    public Sfx usedSound;
    public Sfx lootSound = Sfx.loot;

    [Header("Food")]
    //Food
    public int energy;
    public int hp;

    //Status
    public bool giveStatus;
    public bool removeStatus;
    public UnitStatus statusEffect;
    public float statusEffectDuration;

    //WorldObject
    [Header("Resource Property")]
    public int minDrop;
    public int maxDrop;
    public int maxhp;

    public Sfx hitSound;
    public Sfx deadSound;

    public DropAssetList drops;

    public bool allowWeaponDamage;
    public bool canShake;
    public bool canFlip;
    public int minLevelReq;

    public ItemType toolType;
    //tool
    [Header("Tool Properties")]
    public int toolLevel;
    public int toolDamage;

    //Equipment
    [Header("Equipable Properties")]
    public Vector2 transPos;
    public Vector2 colliderPos;
    public Vector2 colliderSize;

    public int extraHP;
    public int extraAtk;
    public int extraMP;
    public int extraStam;
    public int extraMagicAtk;
    public int extraDef;

    [Header("Weapon Properties")]
    public int minDamage;
    public int maxDamage;
    public float knockbackMultiplier;
    //Weapon
    public float weaponCrit;
    /// <summary>
    /// Zero is read as 0.5 through WeaponSpeed.
    /// </summary>
    public float weaponSpeed=0.45f;
    public Sfx swingSound;
    public ItemAsset ammo;
    public int mpUse;
    //Magic weapon will drain MP
    public bool magic;
    public ReceipesAsset[] upgradePath;
    public Magic castMagic;

    [Header("required to use")]
    public ItemAsset ammoLookup;
    //Ammo
    [Header("Ammo Properties")]
    public float yBuffer;
    public float lifeTime;
    public float ammoSpeed;

    [Header("Ring Properties")]
    public ItemProperty[] ringProperties;
    public float interval;

    //Item that can be attached to LevelTile
    [Header("Trap Properties")]
    public int trapDmg;
    public int trapHP;
    public float trapLifeTime;
    public float trapAttackInterval;
    public int trapLifePerUse;
    public DeathEffect deathEffect;
    public ItemAsset trapInteractItem;

    [Header("Book Property")]
    public CombineTier bookTier;

    [Header("Egg/Plant Property")]
    //Egg && plant
    public DropAssetList hatchList;

    [Header("Character Unlock")]
    public CharacterRaceAsset character;

    //Properties
    public int id { get { return _id; } }
    public void GenerateID()
    {
        // Only an unassigned id is set, so calling again never changes an existing id; the value
        // is the timestamp minus the constant, truncated to int.
        if (id == 0)
            _id = (int)(Helpers.GetTimeStamp() - 1.4698e+09);
    }

    public Sprite RandomSprite
    {
        get
        {
            // With exactly one variant, the base sprite is returned, not that variant. With three
            // variants, the index is 0, 1 or 2, because the integer Range excludes its upper
            // bound.
            if (spriteVariants.Length > 1)
            {
                return spriteVariants[UnityEngine.Random.Range(0, spriteVariants.Length)];
            }
            return sprite;
        }
    }

    public Sprite SpriteAtIndex(int i)
    {
        // Falls back to the base sprite when variants are null or i is past the end.
        return spriteVariants != null && spriteVariants.Length > i ? spriteVariants[i] : sprite;
    }

    public Sprite LegSprite { get { return armorSprites[1]; } }
    public Sprite ArmSprite { get { return armorSprites[0]; } }
    public int gemPrice { get { return _gemPrice; } }
    public int sellPrice { get { return _sellPrice; } }
    public int buyPrice { get { return _buyPrice; } }

    public bool Tool { get { return type == ItemType.Axe || type == ItemType.PickAxe; } }
    /// <summary>
    /// Rings and tools are not counted as equipment.
    /// </summary>
    public bool Equipment { get { return Weapon || Body || Hat || Shield; } }
    public bool Weapon { get { return type == ItemType.Weapon; } }
    public bool Body { get { return type == ItemType.Body; } }
    public bool Ring { get { return type == ItemType.Ring; } }
    public bool Hat { get { return type == ItemType.Hat; } }
    public bool Shield { get { return type == ItemType.Shield; } }
    public bool Food { get { return type == ItemType.Food; } }
    public bool ComboBook { get { return type == ItemType.ComboBook; } }

    public bool Pet { get { return type == ItemType.Pet; } }
    public bool Egg { get { return type == ItemType.Egg; } }
    public bool Scroll { get { return type == ItemType.Scroll; } }
    public bool TreasureChest { get { return type == ItemType.TreasureChest; } }
    public bool Trap { get { return type == ItemType.Traps; } }
    public float WeaponSpeed { get { return weaponSpeed == 0 ? .5f : weaponSpeed; } }


  

    string NumberVal(int num)
    {
        return num < 0 ? num.ToString() : "+" + num;
    }
   

    public int Damage
    {
        get
        {
            // Only the low end of the damage range; maxDamage is not used here.
            return this.minDamage;
        }
    }
    public int Def
    {
        get
        {
            return extraDef;
        }
    }

    /// <summary>
    /// Example: extraAtk 3 and minDamage 10 give 13. MagicAttack adds extraMagicAtk to the same
    /// base.
    /// </summary>
    public int MeleeAttack { get { return (extraAtk + minDamage); } }


    public int MagicAttack { get { return (extraMagicAtk + minDamage); } }

    public int HP { get { return (extraHP); } }


    public float Crit
    {
        get
        {
            // Weapons use their own crit, a ring with CriticalChance gives a flat 5, and every
            // other item gives 0.
            if (Weapon)
                return weaponCrit;
            else if (Ring)
            {
                if (ContainsItemProperty(ItemProperty.CriticalChance))
                    return 5f;
            }
            return 0f;
        }
    }

    public int ChestChance
    {
        get
        {
            // Example: with chance 0 this returns the int value of chestRarity; with chance 25 it
            // returns 25.
            return chance > 0 ? chance : (int)chestRarity;
        }
    }

    public int DropChance
    {
        get
        {
            return chance > 0 ? chance : (int)rarity;
        }
    }

    /// <summary>
    /// Rolls anew on each read; with maxQuantity 1 it always gives 1.
    /// </summary>
    public int Quantity { get { return UnityEngine.Random.Range(1, maxQuantity + 1); } }

    public Chance chestRarity = Chance.Common_1000;

    public bool ContainsItemProperty(ItemProperty prop)
    {
        for (int i = 0; i < ringProperties.Length; i++)
        {
            if (ringProperties[i] == prop)
                return true;
        }
        return false;
    }

    string RingString { get { return string.Empty; } }

    public string Title
    {
        get
        {
            // Translates on every read, and needs GameController.instance to exist.
            return GameController.instance.lang.Translate(title);
        }
    }
    public string Desc
    {
        get
        {
            return GameController.instance.lang.Translate(desc);
        }
    }
}
