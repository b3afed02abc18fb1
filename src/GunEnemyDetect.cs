/*
 * Trigger collider belonging to a GunTrap. Left moves its offset so it faces the same way as the
 * trap.
 */
using UnityEngine;

public class GunEnemyDetect : MonoBehaviour {
    [SerializeField]
    private GunTrap parent;

    private BoxCollider2D collider;

    public Vector2 leftCol;
    public Vector2 rightCol;

    void Awake()
    {
        collider = GetComponent<BoxCollider2D>();
    }

    public void Left(bool left)
    {
       if(left)
       {
           collider.offset = leftCol;
       }
       else 
       {
           collider.offset = rightCol;
       }
    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.layer == Definitions.kEnemyLayer)
        {
            // This runs on every stay callback, and the parent's canAttack cooldown limits how
            // often it actually fires.
            parent.Fire(col.gameObject);
        }
    }
}
