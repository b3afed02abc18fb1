using UnityEngine;
using DG.Tweening;

/// <summary>
/// A placed trap (Objects): it blocks enemies, takes their hits on itemAsset.trapHP hit points, and
/// when it has trapDmg it hurts the enemies touching it, losing trapLifePerUse each time.
/// </summary>
public class Trap : Objects
{
    protected int hp;
    protected int zone = -1;
    float nextAttack;

    protected virtual void Start()
    {
        // Copies made on the other clients by the master's PhotonNetwork.Instantiate.
        if (!inited && photonView.instantiationData != null)
        {
            inited = true;
            alive = true;
            zone = (int)photonView.instantiationData[0];
            hp = itemAsset.trapHP;
        }
    }

    public virtual void Init(int zone, bool left)
    {
        inited = true;
        alive = true;
        this.zone = zone;
        hp = itemAsset.trapHP;
        collider.enabled = true;
        sprite.color = Color.white;
        sprite.flipX = left;
        GameController.instance.map.AddSpawned(this);
    }

    public void LoadHP(int hp)
    {
        this.hp = hp;
    }

    public int HP { get { return hp; } }

    public int ZoneId { get { return zone; } }

    public override bool Left()
    {
        return sprite.flipX;
    }

    public override bool TakeHit(int dmg)
    {
        if (!alive)
            return false;
        hp -= dmg;
        spriteTransform.DOShakePosition(0.25f, 0.1f);
        if (hp <= 0)
            Break();
        return alive;
    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (!alive || itemAsset.trapDmg <= 0 || Time.time < nextAttack || col.gameObject.layer != Definitions.kEnemyLayer)
            return;
        Unit unit = col.GetComponent<Unit>();
        if (unit == null || !unit.alive)
            return;
        nextAttack = Time.time + itemAsset.trapAttackInterval;
        if (PhotonNetwork.isMasterClient)
            unit.TakeDamage(itemAsset.trapDmg, 0);
        hp -= itemAsset.trapLifePerUse;
        if (hp <= 0)
            Break();
    }

    void Break()
    {
        alive = false;
        GameController.instance.sound.PlaySfx(itemAsset.deadSound);
        Remove();
    }
}
