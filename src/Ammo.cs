using UnityEngine;

/// <summary>
/// A shot (the ammo item's prefab): flies straight at the item's ammoSpeed for its lifeTime and hits
/// the first enemy it touches.
/// </summary>
public class Ammo : MonoBehaviour
{
    public ItemAsset itemAsset;

    Transform myTransform;
    SpriteRenderer sprite;
    float direction, endTime;
    int damage;
    bool flying;

    void Awake()
    {
        myTransform = transform;
        sprite = GetComponentInChildren<SpriteRenderer>();
    }

    /// <summary>
    /// direction 0 is left, 1 right.
    /// </summary>
    public void Shoot(int direction, Vector3 pos, int extraDmg)
    {
        this.direction = direction == 0 ? -1f : 1f;
        pos.y += itemAsset.yBuffer;
        myTransform.position = pos;
        sprite.flipX = direction == 0;
        damage = itemAsset.Damage + extraDmg;
        endTime = Time.time + itemAsset.lifeTime;
        flying = true;
    }

    void Update()
    {
        if (!flying)
            return;
        Vector3 p = myTransform.position;
        p.x += direction * itemAsset.ammoSpeed * Time.deltaTime;
        myTransform.position = p;
        if (Time.time >= endTime)
            Done();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (!flying || col.gameObject.layer != Definitions.kEnemyLayer)
            return;
        Unit unit = col.GetComponent<Unit>();
        if (unit == null || !unit.alive)
            return;
        // Every client flies its own copy of a shot; the master's copy deals the damage.
        if (PhotonNetwork.isMasterClient)
            unit.TakeDamage(damage, itemAsset.knockbackMultiplier);
        Done();
    }

    void Done()
    {
        flying = false;
        FastPoolManager.GetPool(itemAsset.id, itemAsset.prefab).FastDestroy(gameObject);
    }
}
