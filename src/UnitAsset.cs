/*
 * Defines one unit: health, movement, attack, sight, prefab, sounds and loot. OnEnable builds the
 * loot table from drops when none is set. Awake and GenerateID give the unit an id once.
 */
using rds;
using UnityEngine;

[CreateAssetMenu(fileName = "UnitAsset", menuName = "Items/Unit")]
public class UnitAsset : ScriptableObject
{
    public int id;

    [Header("Also used to determine pet healing rate")]
    public int maxHp;

    [Header("This is the force value - 40 is standard")]
    public int moveSpeed;
    public float maxVelocity;

    [Header("Recheck for target frequency")]
    public float recheckTarget;
    public int damage;

    //Attack
    [Header("Range attack uses Witch Script, will also use ammo damage")]
    public ItemAsset rangeAttack;
    [Header("Smaller value = faster")]
    public float attackSpeed;
    public bool wallPasser;
    public bool air;
    public bool canBeAttacked;
    public bool canAttack;
    public bool canWander;
    public bool canTeleport;
    public float attackDelayOnHit;
    [Header("Status such as poison")]
    public UnitStatus specialSkill;
    [Header("Not used atm")]
    public int level;
    public int defense;

    //Sight and Seek
    public float sightRange;
    public bool canJump;
    [Header("Not used atm")]
    public bool stopAtEdge;
    public bool knockBackOnHit;
    public LayerMask seekingLayer;


    //Prefab and Death Effect
    public GameObject prefab;
    public DeathEffect deathId;
    public Sfx hitSound;
    public Sfx deathSound;

    //Loot table

    public float rarity;
    /// <summary>
    /// Passed as the unique flag of this unit's entry in a UnitAssetList spawn table.
    /// </summary>
    public bool unqiueSpawn;
    public int minLoot;
    public int maxLoot;

    public ItemAsset[] drops;
   

    public ItemAsset alwaysDrop;
    public bool localDropOnly;


    public RDSTable lootTable;
    
    /// <summary>
    /// The two knockback forces mirror each other on x, and both push upward.
    /// </summary>
    public Vector2 knockBackForce_Left = new Vector2(-100f, 200);
    public Vector2 knockBackForce_Right = new Vector2(100f, 200);

    public Vector2 jumpForce = new Vector2(0f, 350f);
    //This is for range attack(using witch script only)
    public float rangeAttackDistance = 5f;
    public float jumpDelay = 4f;

    [Header("Normal enemy should be around 2.5, Boss should be like 10?")]
    public float jumpDistanceCheck = 2.5f;

    void OnEnable()
    {
        // Built once, only when no table is set and drops is assigned. Each entry carries its
        // index in drops as its value, that item's DropChance as its probability, and the item's
        // unique flag.
        if (lootTable == null && drops != null)
        {
            lootTable = new RDSTable();
            for (int i = 0; i < drops.Length; i++)
            {
                // Example: an item with chance 0 uses its rarity enum's int value, while an item
                // with chance 40 uses 40.
                lootTable.AddEntry(new RDSItem(i, drops[i]), drops[i].DropChance, drops[i].unique);
            }
        }
    }

    void Awake()
    {
        if (id == 0)
            GenerateID();
    }

    public void GenerateID()
    {
        // The zero guard keeps any existing id; the value is the timestamp minus the constant,
        // truncated to int.
        if(id==0)
            id = (int)(Helpers.GetTimeStamp() - 1.4698e+09);
    }
}
