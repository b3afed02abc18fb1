/*
 * A harvestable world object that Init resets for reuse, and which loses hit points when struck by
 * the matching tool. Harvest checks the tool type and level and calls TakeDamage. Offline,
 * TakeDamage applies the hit locally. Online, it applies the hit locally and also sends it through
 * the zone's PhotonView so the other clients run RPCTakeDamage for the same networkObjectId. When
 * hit points reach zero, only the master client rolls loot from the drop table. Remove then
 * unregisters the object from its zone and fades it out before the base removal runs.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using rds;


public class Resource : Objects {


	public int currentHp;


	public Zone myZone;


	protected override void Setup()
	{
		sprite.sprite = itemAsset.sprite;
	}
	/// <summary>
	/// Restores full health, makes it alive, re-enables the collider and places it at z -5. A
	/// passed sprite overrides the one from the asset.
	/// </summary>
	public virtual void Init(float x, float y, Sprite sprite=null)
	{
		inited = true;
		this.sprite.color = Color.white;
		if(sprite != null)
		{
			this.sprite.sprite = sprite;
		}
		if(itemAsset.canFlip)
		{
			// The integer Range excludes its upper bound, so this yields 0 or 1, a coin flip.
			this.sprite.flipX = UnityEngine.Random.Range(0, 2) == 1;
		}
		myTransform.localPosition = new Vector3(x,y,-5);
		currentHp = itemAsset.maxhp;
		alive = true;
		collider.enabled = true;
	}

	/// <summary>
	/// Returns true only when a hit landed and hit points remain. It returns false for a null item,
	/// the wrong tool type, a dead object, or the killing blow. A tool below the required level
	/// shows a message and also returns false.
	/// </summary>
	public override bool Harvest(ItemAsset item)
	{
		if(alive && item != null)
		{
			if(item.type == itemAsset.toolType )
			{
                if (item.toolLevel>=itemAsset.minLevelReq)
                {
    				TakeDamage(item.toolDamage);
                    // Worked example: with maxhp 3 and toolDamage 2, the first hit leaves 1 and
                    // returns true, and the second leaves -1 and returns false.
                    if(currentHp <=0)
                    {
                        alive = false;
                            return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    GameController.instance.hud.message.Show(Definitions.kNeedBetterEquipement, true);
                    return false;
                }
			}
			else
			{
				return false;
			}
		}
		return false;
	}


	protected virtual void TakeDamage(int dmg = 1)
	{


		
		if(PhotonNetwork.offlineMode)
		{

			RPCTakeDamage(dmg);		



		}
		else
		{
			
			// Checking alive first stops a dead object from sending more damage RPCs.
			if(alive)
			{
				RPCTakeDamage(dmg);	

				myZone.PhotonView.RPC("RPCNodeTakeDamage", PhotonTargets.Others, networkObjectId, dmg);

			}
			
		}
	}

	public override void RPCTakeDamage(int dmg)
	{
		GameController.instance.sound.PlaySfx(itemAsset.hitSound);

		currentHp -= dmg;

		spriteTransform.DOShakePosition(.25f, 0.25f);

		// The alive check makes Drop and Remove run once, even if further damage arrives after
		// death.
		if(alive && gameObject.activeInHierarchy)
		{
			if(currentHp <= 0)
			{

				alive = false;
				// Loot spawns only on the master, so it appears once for all clients. It is
				// skipped while resumeWipe is set.
				if(PhotonNetwork.isMasterClient && !NetworkManager.resumeWipe)
				{
					Drop();
				}
				
				Remove();


			}
		}
	}
	protected void Drop()
	{

		// One is added because the integer Range excludes its maximum, so minDrop 1 and maxDrop 3
		// give 1, 2 or 3.
		int amount = UnityEngine.Random.Range(itemAsset.minDrop, itemAsset.maxDrop+1);

		if(amount > 0 && itemAsset.drops != null)
		{

			IEnumerator<IRDSObject> result;
			itemAsset.drops.lootTable.rdsCount = amount;
		   	result = itemAsset.drops.lootTable.rdsResult.GetEnumerator();
		   	while (result.MoveNext()) 
		   	{
		     RDSItem item = result.Current as RDSItem;
		     if(item.ItemAsset.prefab != null)
		     {
				
				// Each result drops as one unit, with a random spread of -150 to 149 and a height
				// value of 200 to 249. It is tagged with this zone's id.
				GameController.instance.dropManager.DropItem(myTransform.position, UnityEngine.Random.Range(-150, 150), UnityEngine.Random.Range(200, 250), item.ItemAsset, 1, myZone.zoneAsset.zoneId);
		     }
		   	}
		}


	}


	public override void Remove()
	{

		myZone.RemoveNetworkObject(networkObjectId);

		GameController.instance.sound.PlaySfx(itemAsset.deadSound);



		alive = false;
		collider.enabled = false;
		// The collider is disabled at once so the object can't be harvested during the 0.5 second
		// fade. base.Remove runs only when the fade completes.
		sprite.DOFade(0, 0.5f).OnComplete(base.Remove);
	}

	void OnEnable()
	{
		alive = true;
	}
	void OnDisable()
	{
		// Killing the tweens here stops a pending fade callback from firing on a pooled object
		// that has been disabled.
		sprite.DOKill();
		spriteTransform.DOKill();
	}
}
