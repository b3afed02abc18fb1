/*
 * Photon-networked gun trap that shows its ammo count on a text label. Its detection child calls
 * Fire, and only the owning client shoots. The owner spawns a pooled projectile and, when online,
 * sends RpcFireBullet so the other clients spawn theirs and decrement their own counts. A
 * coroutine keeps canAttack false for trapAttackInterval after each shot. LoadAmmo spends one
 * interact item to add 10 rounds and pushes the new total to the other clients.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;

public class GunTrap : Trap {
	protected int ammo;
	protected bool left;
	[SerializeField]
	protected GunEnemyDetect child;
	[SerializeField]
	protected TMPro.TextMeshPro ammoText;

	public Vector2 leftCol;
	public Vector2 rightCol;

	protected int maxAmmo = 90;
	protected bool canAttack = true;

	protected override void Start() {
		base.Start();
		// Online, every instance starts with 30 rounds. Offline, ammo stays at whatever Init or
		// LoadSaveAmmo set.
		if (!PhotonNetwork.offlineMode) {
			ammo = 30;
		}
		canAttack = true;
		if (photonView.instantiationData != null) {
			// Element 1 of the instantiation data is the facing flag. The label is only refreshed
			// when that data exists.
			left = (bool)photonView.instantiationData[1];
			if(left) {
				sprite.flipX = true;
				child.Left(left);
				collider.offset = leftCol;
			}
			ammoText.text = ammo.ToString();
		}
	}

	public override void Interact (ItemAsset item)
	{
		//check if item is proper interact item
		if(item == itemAsset.trapInteractItem) {
			LoadAmmo();
		}
	}

	public override void Init(int zone, bool left)
	{
		base.Init(zone, left);

		this.left = left;
		ammo = 30;
		canAttack = true;
		sprite.flipX = left;
		child.Left(left);
		ammoText.text = ammo.ToString();
		if(left)
		{
			collider.offset = leftCol;
		}
		else
		{
			collider.offset = rightCol;
		}
	}

	public override bool Left()
	{
		return left;
	}

	public virtual void Fire(GameObject targ)
	{
		// The isMine check means remote copies never fire on their own, and RpcFireBullet keeps
		// them in step instead.
		if(canAttack && photonView.isMine && ammo > 0)
		{
			sprite.transform.DOShakePosition(0.25f, 0.25f, 10, 90, false);
			canAttack = false;
			if(PhotonNetwork.offlineMode) {
				GameObject projObject = FastPoolManager.GetPool(itemAsset.ammo.id, itemAsset.ammo.prefab).FastInstantiate();
				// The first argument is the direction: 0 when facing left, 1 when facing right.
				projObject.GetComponent<Ammo>().Shoot(left ? 0 : 1, myTransform.position, 0);
			}
			else
			{
				GameObject projObject = FastPoolManager.GetPool(itemAsset.ammo.id, itemAsset.ammo.prefab).FastInstantiate();
				projObject.GetComponent<Ammo>().Shoot(left ? 0 : 1, myTransform.position, 0);
				photonView.RPC("RpcFireBullet", PhotonTargets.Others, itemAsset.ammo.id, left, myTransform.position);
			}
			ammo --;
			ammoText.text = ammo.ToString();
			Timing.RunCoroutine(_Delay());
		}
	}

	protected IEnumerator<float> _Delay()
	{
		yield return Timing.WaitForSeconds(itemAsset.trapAttackInterval);
		canAttack = true;
	}

	public int CurrentAmmo
	{
		get{
			return ammo;
		}
	}

	public void LoadSaveAmmo(int am)
	{
		ammo = am;
		ammoText.text = ammo.ToString();
	}

	public void LoadAmmo()
	{
		// The cap is checked before the 10 rounds are added, so a trap holding 89 ends up with 99.
		if(ammo < maxAmmo) {
			ammo += 10;
			GameController.instance.hud.inventory.RemoveItems(itemAsset.trapInteractItem.id, 1);
			GameController.instance.sound.PlaySfx(itemAsset.trapInteractItem.usedSound);
			ammoText.text = ammo.ToString();
			if(!PhotonNetwork.offlineMode)
			{
				photonView.RPC("RpcLoadAmmo", PhotonTargets.Others, ammo);
			}

		}
	}

	[PunRPC]
	protected void RpcLoadAmmo(int ammo)
	{
		// The receiver takes the sender's absolute total instead of adding 10, so every copy ends
		// with the same count.
		this.ammo = ammo;
		GameController.instance.sound.PlaySfx(itemAsset.trapInteractItem.usedSound);
		ammoText.text = ammo.ToString();
	}

	[PunRPC]
	protected void RpcFireBullet(int ammoId, bool left, Vector3 pos)
	{
		ItemAsset ammoAsset = GameController.instance.itemList.Item(ammoId);
		GameObject projObject = FastPoolManager.GetPool(ammoAsset.id, ammoAsset.prefab).FastInstantiate();
		projObject.GetComponent<Ammo>().Shoot(left ? 0 : 1, pos, 0);
		// Mirrors the owner's decrement so the remote label shows the same count.
		this.ammo --;
		ammoText.text = this.ammo.ToString();
	}
}
