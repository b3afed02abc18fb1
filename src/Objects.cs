/*
 * Base for world objects that can be harvested, hit, interacted with and pooled. Awake caches the
 * transform, the first child's SpriteRenderer, a collider and the PhotonView, then calls Setup so
 * subclasses can build on those references. The base virtual actions return fixed defaults, and
 * Remove returns the GameObject to the pool keyed by the item asset's id.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class Objects : Photon.MonoBehaviour
{
	public ItemAsset itemAsset;

	public int networkObjectId;
	public bool alive;

	protected SpriteRenderer sprite;
	protected Transform myTransform, spriteTransform;
	protected Collider2D collider;
	protected bool inited;
	protected PhotonView photonView;

	private void Awake ()
	{
		myTransform = transform;
		spriteTransform = myTransform.GetChild(0);
		sprite = spriteTransform.GetComponent<SpriteRenderer>();

		// A CircleCollider2D wins when both kinds exist; otherwise the BoxCollider2D is used, or
		// null if there is neither.
		if (GetComponent<CircleCollider2D>() != null)
			collider = GetComponent<CircleCollider2D>();
		else
			collider = GetComponent<BoxCollider2D>();

        photonView = GetComponent<PhotonView>();
        networkObjectId = GetInstanceID();
        Setup();
	}

	protected virtual void Setup()
	{

	}

	public Vector3 Position
	{
		get { return myTransform.position; }
	}

	private void OnMouseDown()
	{
	}
	
	private void OnMouseUp()
	{
	}

	public virtual bool Left()
	{
		return true;
	}

	public virtual bool Harvest(ItemAsset item)
	{
		return false;
	}

    public virtual bool TakeHit(int dmg)
    {
        return true;
    }

    public virtual void RPCTakeDamage(int dmg)
    {

    }

	public virtual void Remove()
	{
		FastPoolManager.GetPool(itemAsset.id, itemAsset.prefab, true).FastDestroy(gameObject);
	}

	public virtual void Interact(ItemAsset item)
	{

	}

	public virtual bool ShowDialog()
	{
		return true;
	}

	public Collider2D Collider => collider;

	/// <summary>
	/// The Photon ID of the player who owns this object's view.
	/// </summary>
	public int NetID => photonView.owner.ID;
}
