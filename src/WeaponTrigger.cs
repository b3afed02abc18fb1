/*
 * Drives the hit box of a player's held weapon. A local swing briefly enables a trigger collider
 * and, for weapons with ammo, fires a pooled bullet or casts magic. Whatever the collider touches
 * is passed on for harvesting, damage, NPC talk or object interaction. Remote copies of the player
 * only play the swing sound, and a trigger that isn't real hands Swing to its linked trigger.
 * Equip stores the item's offsets plus x-mirrored copies, and Direction picks one set based on the
 * player's facing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;

public class WeaponTrigger : MonoBehaviour {
	[SerializeField]new Collider2D collider;
	[SerializeField]SpriteRenderer sprite;
	public WeaponTrigger trigger;
	public bool real;


	PhotonView photonView;
	PlayerController player;
	ItemAsset weapon;
	Transform myTransform;
	Vector2 baseTrans;
	Vector2 baseCol;
	Vector2 baseTransFlip;
	Vector2 baseColFlip;

	void Awake () {
		collider.enabled = false;
		myTransform = transform;

		photonView = GetComponent<PhotonView>();
		player = GetComponentInParent<PlayerController>();
	}

	/// <summary>
	/// A weapon without an ammoLookup always succeeds without using anything. Otherwise it removes
	/// one unit, or shows the out-of-ammo text with the ammo title put in place of %s and returns
	/// false.
	/// </summary>
	public bool ConsumeAmmo () {
		if (weapon.ammoLookup != null) {
			if (GameController.instance.hud.inventory.HaveItems(weapon.ammoLookup.id, 1)) {
				GameController.instance.hud.inventory.RemoveItems (weapon.ammoLookup.id, 1);
				return true;
			} else {
				GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kOutOfAmmoCustom).Replace("%s", weapon.ammoLookup.Title), false);
				return false;
			}
		}	
		
		return true;
	}


	public void Swing () {
		if (player.PhotonView.isMine && !player.SwitchWeaponDelay) {	// Local player only
			if (real) {
				// Check if the weapon requires an ammo type
				if (weapon != null) {
					if (weapon.ammo != null) {
						// Check if the player has the ammo used with this weapon
						if (player.UseMp(weapon.mpUse) && ConsumeAmmo()) {

							// Any castMagic value above none spawns an effect in place of a
							// bullet.
							if (weapon.castMagic > Magic.none) {
								CastMagic();
							} else {
								// If StandAlone, no need to RPC and pause
								if (PhotonNetwork.offlineMode) {
									GameObject load = FastPoolManager.GetPool(weapon.ammo.id, weapon.ammo.prefab).FastInstantiate(null);
									load.GetComponent<Ammo>().Shoot(player.Left ? 0 : 1, myTransform.position, player.Stats.ExtraMDamageValue+weapon.extraMagicAtk);
								} else {
									// The shooter runs the RPC method directly and sends it only
									// to Others, so the shooter is not sent its own copy.
									RpcFireBullet(weapon.ammo.id, player.Left, myTransform.position, player.Stats.ExtraMDamageValue+weapon.extraMagicAtk);
									photonView.RPC ("RpcFireBullet",PhotonTargets.Others,weapon.ammo.id, player.Left, myTransform.position, player.Stats.ExtraMDamageValue+weapon.extraMagicAtk);
								}
							}
						}

					} else {	// Else, play swing sound
						GameController.instance.sound.PlaySfx(weapon.swingSound);
					}
				}


				collider.enabled = false;

				// Stops any swing coroutine tagged with this instance id before starting a new
				// one. Rapid swings therefore restart the 0.06 s hit window instead of
				// overlapping, and the coroutine is tied to this GameObject.
				Timing.KillCoroutines(GetInstanceID().ToString());
				Timing.RunCoroutine(_Swing().CancelWith(this.gameObject), GetInstanceID().ToString());
			} else {
				trigger.Swing();
			}
		} else {
			if (player.EquippedWeapon != null) {
				GameController.instance.sound.PlaySfx(player.EquippedWeapon.swingSound);
			}
		}	
	}

	void CastMagic () {
		if (PhotonNetwork.offlineMode) {
			RpcCastMagic(myTransform.position);
		} else {
			photonView.RPC ("RpcCastMagic", PhotonTargets.All, myTransform.position);
		}
	}

	[PunRPC]void RpcCastMagic (Vector3 pos) {
		// The Magic value itself is used as the pool key.
		GameObject effect = FastPoolManager.GetPool((int)weapon.castMagic).FastInstantiate(null);
		effect.transform.position = pos;
	}

	[PunRPC]void RpcFireBullet (int ammoId, bool left, Vector3 pos, int extraDmg) {
		ItemAsset ammo = GameController.instance.itemList.Item(ammoId);					
		GameObject load = FastPoolManager.GetPool(ammo.id, ammo.prefab).FastInstantiate(null);
		load.GetComponent<Ammo>().Shoot(left ? 0 : 1, pos, extraDmg);
	}


	public ItemAsset Weapon {
		get {
			return weapon;
		}

		set {
			weapon = value;
		}
	}

	/// <summary>
	/// Mirroring negates only x, so a transPos of (0.3, 0.1) flips to (-0.3, 0.1). With null, only
	/// the transform offsets are zeroed; the collider offset and size keep their last values.
	/// </summary>
	public void Equip (ItemAsset item) {
		weapon = item;

		// Adjust position + collider
		if (item != null) {
			baseTrans = item.transPos;
			baseCol = item.colliderPos;
			
			baseTransFlip = baseTrans;
			baseColFlip = baseCol;
			
			baseTransFlip.x *= -1;
			baseColFlip.x *= -1;

			((BoxCollider2D)collider).size = item.colliderSize;
			Direction();
		} else {
			baseTrans = Vector2.zero;
			baseTransFlip = Vector2.zero;
			Direction();
		}
	}

	public void Direction () {
		if (player.Left) {
			myTransform.localPosition = baseTransFlip;
			collider.offset = baseColFlip;
		} else {
			myTransform.localPosition = baseTrans;
			collider.offset = baseCol;
		}
	}

	IEnumerator<float> _Swing () {
		collider.enabled = true;
		yield return Timing.WaitForSeconds(0.06f);
		collider.enabled = false;
	}


	/// <summary>
	/// Resources are checked before layers and are harvested with the player's equipped weapon.
	/// With a weapon, enemies are damaged only if minDamage is nonzero and, online, only on the
	/// owning client, so each hit counts once. Without a weapon, only NPCs, interactables and block
	/// traps respond.
	/// </summary>
	void OnTriggerEnter2D (Collider2D col) {
		Resource resource = col.GetComponent<Resource>();
		if (resource != null) {
			resource.Harvest(player.EquippedWeapon);
		} else if (weapon != null) {
			if (col.gameObject.layer == Definitions.kEnemyLayer) {
				if (weapon.minDamage == 0) {
					return;
				}

				if (PhotonNetwork.offlineMode) {
					col.GetComponent<Unit>().TakeDamage(WeaponDamage, weapon.knockbackMultiplier);
				} else {
					if (photonView.isMine) {
						col.GetComponent<Unit>().TakeDamage(WeaponDamage, weapon.knockbackMultiplier);
					}
				}
			} else if (col.gameObject.layer == Definitions.kNPCLayer) {
				GameController.instance.hud.attackButton.Up();
				col.GetComponent<Npc>().Talk();
			} else if (col.gameObject.layer == Definitions.kBlockTrap) {
				GameController.instance.hud.attackButton.Up();
				col.GetComponent<Objects>().Interact(weapon);
			} else {
				Objects obj = col.GetComponent<Objects>();
				if (obj != null) {
					obj.TakeHit(WeaponDamage);
				}
			}
		} else {
			if (col.gameObject.layer == Definitions.kNPCLayer) {
				GameController.instance.hud.attackButton.Up();
				col.GetComponent<Npc>().Talk();
			} else if (col.gameObject.layer == Definitions.kInteractableLayer) {
				GameController.instance.hud.attackButton.Up();

				col.GetComponent<Objects>().TakeHit(0);
			} else if (col.gameObject.layer == Definitions.kBlockTrap) {
				GameController.instance.hud.attackButton.Up();
				col.GetComponent<Objects>().Interact(weapon);
			}
		}
	}

	/// <summary>
	/// Example: a weapon Damage of 12 plus a stat bonus of 3 gives 15.
	/// </summary>
	int WeaponDamage {
		get {
			return weapon.Damage+player.Stats.ExtraDamageValue;
		}
	}
}
