/*
 * A zone portal that the local player uses by touching it or by hitting it. Entering its trigger
 * marks it usable and shows its title. With isTriggerEnter set, that entry fires TakeHit at once.
 * TakeHit either leaves the zone given by fromZone or, when exit is not set, opens zoneAsset's
 * zone. Entry is blocked by a pending quest when offline, or by an item limit. EnableTeleporter
 * routes the open or closed state: offline it applies locally, and online the master broadcasts it
 * to everyone, while other clients apply it only when forced. RPCEnableTeleporter toggles the
 * collider, sprite and title. When opening, it fades the sprite in, plays a sound, may spawn an
 * effect and resets arena zones.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
public class Teleporter : Objects {
	public Transform destination;
	public bool exit;
	public ZoneAsset zoneAsset;
	public TextMeshPro title;
	public DeathEffect enableEffect;
	public bool isTriggerEnter;
	public Sfx sfx;
	private bool usable;
	public int fromZone = -1;
	public void Reset()
	{
		// Disables this portal locally only, without any network message.
		RPCEnableTeleporter(false);
	}
	private void Start()
	{
		title.gameObject.SetActive(false);
		if(zoneAsset != null)
		{
			sprite.sprite = zoneAsset.portalSprite;
			title.text = GameController.instance.lang.Translate(zoneAsset.zoneTitle);
		}
	}


	/// <summary>
	/// Returns true whether or not anything happened.
	/// </summary>
	public override bool TakeHit(int hit)
	{
		if(usable)
		{
			if(exit)
			{
				ExitZone(isTriggerEnter);
			}
			else if(zoneAsset.zoneId != -1)
			{
				EnterZone(isTriggerEnter);
			}
		}
		return true;
	}

	private void ExitZone(bool isTriggerEnter)
	{
		
		GameController.instance.map.Zone(fromZone).ExitZone(!isTriggerEnter);
		// Closing on use applies only to portals whose fromZone is -1.
		if(fromZone == -1 && zoneAsset.closeOnUse)
		{
			RPCEnableTeleporter(false);
		}	
	}
	private void EnterZone(bool isTriggerEnter)
	{

		// Offline, an owner with a pending quest blocks entry with no message.
		if( PhotonNetwork.offlineMode && zoneAsset.npcOwner != null && zoneAsset.npcOwner.HasQuest())
		{
			return ;
		}

	
			if (zoneAsset.EighItemsMax || zoneAsset.OneItemMax)
		    {
		        // The eight-item limit takes precedence when both flags are set. When the check
		        // fails, the owner's error dialog is shown instead of entering.
		        int count = zoneAsset.EighItemsMax ? 8 : 1;
		        if (!GameController.instance.hud.inventory.ItemCountUnder(count))
		        {
		            GameController.instance.hud.conversation.Show(zoneAsset.npcOwner.dialogAnim,
		                GameController.instance.lang.Translate(zoneAsset.npcOwner.npcName),
		                zoneAsset.npcOwner.errorDialog);
		            return;
		        }
		    }

		if(fromZone == -1 && zoneAsset.closeOnUse)
		{
			RPCEnableTeleporter(false);
		}
		GameController.instance.map.Zone(zoneAsset.zoneId).Init(!isTriggerEnter);

		// The game is saved only after entering from a portal whose fromZone is -1.
		if(fromZone == -1)
		{
			GameController.instance.Save();
		}

		

	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		// A collider on the player layer must carry a PlayerController. Only the local player's
		// own object makes the portal usable.
		if(col.gameObject.layer == Definitions.kPlayerLayer && col.GetComponent<PlayerController>().PhotonView.isMine)
		{
			usable = true;
			title.gameObject.SetActive(true);
			if(isTriggerEnter)
			{
				TakeHit(1);
			}
		}
	}

	private void OnTriggerExit2D(Collider2D col)
	{
		if(col.gameObject.layer == Definitions.kPlayerLayer && col.GetComponent<PlayerController>().PhotonView.isMine)
		{
			usable = false;
			title.gameObject.SetActive(false);
		}
	}

	public void EnableTeleporter(bool enable, bool force=false)
	{
		if(PhotonNetwork.offlineMode)
		{
			RPCEnableTeleporter(enable);
		}
		else
		{
		if(PhotonNetwork.isMasterClient)
		{
			// PhotonTargets.All includes the master, so it applies the change to itself through
			// the RPC as well.
			photonView.RPC("RPCEnableTeleporter", PhotonTargets.All, enable);
		}
		else if(force)
		{
			RPCEnableTeleporter(enable);
		}
		}
	}

	public bool Enabled
	{
		get
		{return collider.enabled;}
	}
	[PunRPC]
	public void RPCEnableTeleporter(bool enable)
	{
		collider.enabled = enable;
		
		if(enable)
		{
			sprite.enabled = enable;
			// Alpha snaps to zero before the one-second fade-in so every opening starts from
			// invisible.
			sprite.DOFade(0, 0f);
			sprite.DOFade(1, 1f);
			GameController.instance.sound.PlaySfx(Sfx.portalOpen);
			// Only effect values above 10000 spawn anything, taken from the pool under that id and
			// raised half a unit.
			if((int)enableEffect > 10000)
			{
				GameObject instance = FastPoolManager.GetPool((int)enableEffect, null, false).FastInstantiate(null);
				Vector3 pos = myTransform.position;
				pos.y += 0.5f;
				instance.transform.position = pos;
			}
			title.gameObject.SetActive(true);
			if(zoneAsset.arena)
			{
				// Opening an arena portal also resets that arena zone.
				GameController.instance.map.Zone(zoneAsset.zoneId).StartedReset();
			}
			
		}
		else
		{
			sprite.enabled = enable;

			title.gameObject.SetActive(false);

		}
	}
}
