using UnityEngine;
using DG.Tweening;
using rds;

/// <summary>
/// An item lying in the world (the item's prefab). It hops out from where it was dropped; the local
/// player touching it takes it into the inventory, and it goes back to its pool.
/// </summary>
public class ItemDrop : Objects
{
    int quantity = 1;
    bool local;
    float lootTime;

    void Start()
    {
        // Copies made on the other clients by the master's PhotonNetwork.Instantiate.
        if (!inited)
            Init(myTransform.position, 0, 0, quantity, GameController.instance.map.myCurrentZone, false);
    }

    /// <summary>
    /// A force of 100 moves the item half a unit sideways or makes the hop half a unit high. Every
    /// drop is listed in Map.spawned, so resetting the map clears it whatever its zone.
    /// </summary>
    public void Init(Vector3 pos, int xForce, int yForce, int qty, int zone, bool local)
    {
        inited = true;
        alive = true;
        quantity = qty;
        this.local = local;
        sprite.sprite = itemAsset.sprite;
        sprite.color = Color.white;
        collider.enabled = true;
        myTransform.DOKill();
        myTransform.position = pos;
        myTransform.DOLocalJump(new Vector3(pos.x + xForce / 200f, pos.y, pos.z), yForce / 200f, 1, 0.5f);
        lootTime = Time.time + 0.5f;
        GameController.instance.map.AddSpawned(this);
    }

    void OnTriggerStay2D(Collider2D col)
    {
        PlayerController player = GameController.instance.player;
        if (!alive || Time.time < lootTime || player == null || col.gameObject != player.gameObject || player.dead)
            return;
        if (GameController.instance.hud.inventory.AddToInventory(itemAsset, quantity))
        {
            alive = false;
            GameController.instance.sound.PlaySfx(itemAsset.lootSound);
            if (local || PhotonNetwork.offlineMode)
                Remove();
            else
                photonView.RPC("RPCLooted", PhotonTargets.All);
        }
        else
        {
            // Full: tell once, then try again a little later.
            lootTime = Time.time + 3f;
            GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
        }
    }

    [PunRPC]
    void RPCLooted()
    {
        alive = false;
        Remove();
    }

    /// <summary>
    /// amount draws from the table, each dropped as one item hopping out from pos.
    /// </summary>
    public static void DropLoot(RDSTable table, int amount, Vector3 pos, int zone, bool local)
    {
        table.rdsCount = amount;
        foreach (RDSItem r in table.rdsResult)
            GameController.instance.dropManager.DropItem(pos, Random.Range(-150, 150), Random.Range(200, 250), r.ItemAsset, 1, zone, local);
    }
}
