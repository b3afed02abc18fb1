/*
 * Drives an enemy. The client with authority (offline, or the owner of its view) walks it each
 * frame toward the nearest living player in sight range, or back and forth when it may wander.
 * Contact is checked on every client: each client hurts only its own player, while traps stop the
 * walk and are hit by the authority alone. Damage is shown where it is dealt and sent to the
 * master, which lowers hp, applies knockback, drops loot and tells all clients to remove the unit.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

/// <summary>
/// An enemy made from a UnitAsset. The master (or the offline game) moves it toward the nearest
/// living player in sight; it hurts the players and traps it touches and drops its loot when killed.
/// </summary>
public class Unit : Objects
{
    public UnitAsset unitAsset;

    Zone zone;
    int hp;
    /// <summary>
    /// Walking direction, -1 or 1; it is also the side that knockback pushes against.
    /// </summary>
    int facing = 1;
    float nextAttack, nextTurn;
    /// <summary>
    /// Set by trap contact and cleared at the end of each Update, so it holds the unit for the next
    /// Update only; to stay blocked, the trigger must report contact again.
    /// </summary>
    bool blocked;

    void Start()
    {
        // Copies made on the other clients by the master's PhotonNetwork.Instantiate.
        if (!inited && photonView.instantiationData != null)
        {
            object[] data = photonView.instantiationData;
            Init(GameController.instance.map.Zone((int)data[0]), GameController.instance.unitsList.Unit((int)data[1]), myTransform.position);
        }
    }

    public void Init(Zone zone, UnitAsset asset, Vector3 pos)
    {
        inited = true;
        alive = true;
        this.zone = zone;
        unitAsset = asset;
        hp = asset.maxHp;
        myTransform.position = pos;
        sprite.color = Color.white;
        collider.enabled = true;
        // Registers the unit with its zone so the zone can remove it later; Remove undoes this.
        zone.TrackEnemy(this, true);
    }

    bool Authority { get { return PhotonNetwork.offlineMode || photonView.isMine; } }

    void Update()
    {
        if (!alive || !inited || !Authority)
            return;

        PlayerController target = Target();
        Vector3 p = myTransform.position;
        float dx = 0;
        if (target != null)
        {
            dx = target.Position.x - p.x;
        }
        else if (unitAsset.canWander)
        {
            if (Time.time >= nextTurn)
            {
                facing = -facing;
                nextTurn = Time.time + Random.Range(2f, 4f);
            }
            dx = facing;
        }

        // A gap within 0.1 leaves the unit standing, facing the way it was.
        if (dx > 0.1f || dx < -0.1f)
        {
            facing = dx < 0 ? -1 : 1;
            sprite.flipX = dx < 0;
            // A trap in the way holds the unit back.
            if (!blocked)
            {
                // For example, maxVelocity 3 at 60 frames a second moves the unit 0.05 per frame.
                p.x += facing * unitAsset.maxVelocity * Time.deltaTime;
                myTransform.position = p;
            }
        }
        blocked = false;
    }

    PlayerController Target()
    {
        PlayerController best = null;
        // The search starts at the sight range, so a player farther away is never chosen; on a
        // tie, the later player in the list wins.
        double bestDistance = unitAsset.sightRange;
        List<PlayerController> players = GameController.instance.networkManager.players;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] == null || players[i].dead)
                continue;
            float dx = players[i].Position.x - myTransform.position.x;
            float dy = players[i].Position.y - myTransform.position.y;
            double d = System.Math.Sqrt(dx * dx + dy * dy);
            if (d <= bestDistance)
            {
                bestDistance = d;
                best = players[i];
            }
        }
        return best;
    }

    /// <summary>
    /// Each client hurts its own player; any client's copy of a trap slows the unit.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if (!alive || !inited)
            return;
        if (col.gameObject.layer == Definitions.kPlayerLayer)
        {
            PlayerController player = GameController.instance.player;
            // Only this client's own player is damaged, at most once per attackSpeed seconds;
            // other clients damage their own players.
            if (unitAsset.canAttack && player != null && col.gameObject == player.gameObject && !player.dead && Time.time >= nextAttack)
            {
                nextAttack = Time.time + unitAsset.attackSpeed;
                player.TakeDamage(unitAsset.damage);
            }
            return;
        }
        Trap trap = col.GetComponent<Trap>();
        if (trap != null && trap.alive)
        {
            // Blocking happens on every client's copy, but only the authority hits the trap.
            blocked = true;
            if (unitAsset.canAttack && Authority && Time.time >= nextAttack)
            {
                nextAttack = Time.time + unitAsset.attackSpeed;
                trap.TakeHit(unitAsset.damage);
            }
        }
    }

    /// <summary>
    /// The hit shows where it lands; the master keeps the hit points.
    /// </summary>
    public void TakeDamage(int dmg, float knockback)
    {
        if (!alive || !unitAsset.canBeAttacked)
            return;
        // Defense is subtracted, but a hit always deals at least 1: damage 5 against defense 8
        // deals 1.
        dmg = System.Math.Max(1, dmg - unitAsset.defense);
        GameController.instance.sound.PlaySfx(unitAsset.hitSound);
        spriteTransform.DOShakePosition(0.25f, 0.25f);
        FloatText(myTransform.position, dmg.ToString(), Color.white);
        // The number and the shake appear on the hitting client right away; only the master
        // changes hp.
        if (PhotonNetwork.isMasterClient)
            RPCUnitDamage(dmg, knockback);
        else
            photonView.RPC("RPCUnitDamage", PhotonTargets.MasterClient, dmg, knockback);
    }

    [PunRPC]
    void RPCUnitDamage(int dmg, float knockback)
    {
        if (!alive)
            return;
        hp -= dmg;
        // Each hit pushes the unit's next attack back by attackDelayOnHit.
        nextAttack = Time.time + unitAsset.attackDelayOnHit;
        if (unitAsset.knockBackOnHit)
        {
            // Pushed back against the way it faces, knockBackForce 100 being one unit.
            Vector3 p = myTransform.position;
            // For example, facing 1, knockback 2 and force x 50 move the unit 1 unit to the left.
            p.x -= facing * knockback * unitAsset.knockBackForce_Right.x / 100f;
            myTransform.position = p;
        }
        if (hp <= 0)
        {
            // Set at once, so damage RPCs still in flight return early.
            alive = false;
            // Loot is dropped on the master only, and not while NetworkManager.resumeWipe is set.
            if (!NetworkManager.resumeWipe)
                Drop();
            if (PhotonNetwork.offlineMode)
                RPCUnitDie();
            else
                photonView.RPC("RPCUnitDie", PhotonTargets.All);
        }
    }

    [PunRPC]
    void RPCUnitDie()
    {
        alive = false;
        GameController.instance.sound.PlaySfx(unitAsset.deathSound);
        Remove();
    }

    void Drop()
    {
        int zoneId = zone.zoneAsset.zoneId;
        if (unitAsset.alwaysDrop != null)
            GameController.instance.dropManager.DropItem(myTransform.position, Random.Range(-150, 150), Random.Range(200, 250), unitAsset.alwaysDrop, 1, zoneId);
        ItemDrop.DropLoot(unitAsset.lootTable, Random.Range(unitAsset.minLoot, unitAsset.maxLoot + 1), myTransform.position, zoneId, false);
    }

    public override void Remove()
    {
        alive = false;
        zone.TrackEnemy(this, false);
        if (PhotonNetwork.offlineMode)
            FastPoolManager.GetPool(unitAsset.id, unitAsset.prefab, true).FastDestroy(gameObject);
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// A rising number from the damage text pool, handed back when its hop ends.
    /// </summary>
    public static void FloatText(Vector3 pos, string text, Color color)
    {
        FastPool pool = FastPoolManager.GetPool(Definitions.kDmgTextPoolId);
        GameObject go = pool.FastInstantiate(null);
        TextMeshPro label = go.GetComponentInChildren<TextMeshPro>();
        label.text = text;
        label.color = color;
        go.transform.position = new Vector3(pos.x, pos.y + 1f, pos.z);
        // The text starts 1 above pos and hops to 1.5 above over 0.6 seconds; then the object
        // returns to the pool.
        go.transform.DOLocalJump(new Vector3(pos.x, pos.y + 1.5f, pos.z), 0.5f, 1, 0.6f).OnComplete(() => pool.FastDestroy(go));
    }
}
