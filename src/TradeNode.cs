/*
 * Runs one player's market stall, which holds one listed item stack or, after a sale, the coins it
 * earned, and keeps that stall in step across Photon clients. The stall that is first among its
 * siblings is the local player's own; only it saves and loads its contents under the character
 * save path, and only it can take them back. A buyer's Interact calls Buy, which asks the owner
 * through RpcRequestTradeNode. The owner waits a random moment, locks through CanTrade, tells the
 * buyer to take the goods and then turns its listing into coins through ItemSold. Other clients
 * copy stall contents through RpcLoadItem and RpcClear, which the trade manager routes by player.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using MovementEffects;

public class TradeNode : Objects {
	[SerializeField]TextMesh playerName;
	[SerializeField]TextMesh cost;
	[SerializeField]TextMesh qty;
	[SerializeField]SpriteRenderer itemIcon;

	/// <summary>
	/// An itemID of -1 means the stall holds nothing.
	/// </summary>
	ObscuredInt itemQty = 0;
	ObscuredInt itemID = -1;
	ObscuredInt itemPrice = 0;
	PhotonPlayer owner;
	
	bool locked;

	protected override void Setup () {
		Clear();
	}

	void Start () {
		if (Mine) {
			Load();
		}
	}

	/// <summary>
	/// Ownership comes only from position in the hierarchy, so moving this node to another sibling
	/// index changes which stall saves, loads and loots.
	/// </summary>
	bool Mine {
		get {
			return myTransform.GetSiblingIndex() == 0;
		}
	}

	/// <summary>
	/// Stores the values as [quantity, id, price], and Load reads them back by position in that
	/// same order.
	/// </summary>
	void Save () {
		if (Mine) {
			int[] item = new int[3];
			item[0] = itemQty;
			item[1] = itemID;
			item[2] = itemPrice;
			
			ES2.Save<int>(item, Definitions.m_CharacterSavePath+"&tag=tradeNode");
		}
	}

	void Delete () {
		if (Mine) {
			ES2.Delete (Definitions.m_CharacterSavePath+"&tag=tradeNode");
		}
	}


	void Load () {
		if (ES2.Exists (Definitions.m_CharacterSavePath+"&tag=tradeNode")) {
			int[] load = ES2.LoadArray<int>(Definitions.m_CharacterSavePath+"&tag=tradeNode");
			
			// Maps the stored [qty, id, price] onto LoadItem's (id, qty, cost) order.
			LoadItem (load[1], load[0], load[2]);
		}
	}

	public void SetName () {
		if (!PhotonNetwork.offlineMode) {
			playerName.text = GameController.instance.hero.nickname;
		}
	}

	public PhotonPlayer Owner {
		get {
			return owner;
		}
	}


	public void SetOwner (PhotonPlayer player) {
		owner = player;
		if (player == null) {
			playerName.text = string.Empty;

			Clear();
		} else {
			playerName.text = player.name;
		}
	}

	[PunRPC]void RpcSetOwner (PhotonPlayer owner) {
		this.owner = owner;
	}




	/// <summary>
	/// Does nothing when GameController reports Hacker or UFO. Online, an empty stall of your own
	/// opens the trade panel, a filled one is looted, and another player's stall is bought from.
	/// </summary>
	public override void Interact (ItemAsset item) {
		if (GameController.instance.Hacker() || GameController.UFO) {
			return;
		}

		if (PhotonNetwork.offlineMode) {
			// Empty also covers coins, so this returns only when itemID is -1.
			if (Empty && itemID != GameController.instance.coinCurrency.id) {
				return;
			}

			if (Mine) {
				Loot();
			}
		} else {
			if (Mine) {
				if (Empty && itemID != GameController.instance.coinCurrency.id) {
					ShowLoad();
				} else {
					Loot();
				}
			} else {
				Buy();
			}
		}
	}

	/// <summary>
	/// Checks only that the buyer has itemPrice coins and inventory room. No coins or goods move
	/// here; they move later in RpcCanSellItem, after the owner agrees.
	/// </summary>
	void Buy () {
		if (!Empty) {
			ItemAsset loot = GameController.instance.itemList.Item(itemID);
			if (loot != null && loot.prefab != null) {
				if (GameController.instance.hud.inventory.HaveItems(GameController.instance.coinCurrency.id, itemPrice)) {
					if (GameController.instance.hud.inventory.EmptySlotsOver(1)) {
						DoBuyItems();
					}	
				} else {
					GameController.instance.hud.message.Show(Definitions.kNotEnoughtCoins, true);
				}
			}
		}
	}


	/// <summary>
	/// While the stall is locked during a sale, it can't be emptied. Coins left by a sale can be
	/// looted even though Empty reports true for them.
	/// </summary>
	void Loot () {
		if (locked) {
			return;
		}

		if (!Empty || itemID == GameController.instance.coinCurrency.id) {
			ItemAsset loot = GameController.instance.itemList.Item(itemID);
			if (loot != null && loot.prefab != null) {
				if (GameController.instance.hud.inventory.AddToInventory(loot, itemQty)) {
					Clear();
					Delete();
					GameController.instance.SaveNoSync();

					// Tells every client to clear this player's stall on its copy of the market.
					if (Mine) {	
						photonView.RPC ("RpcClear", PhotonTargets.All, PhotonNetwork.player);
					}
				} else {
					GameController.instance.hud.message.Show (Definitions.kInventoryFullText, true);
				}
			}
		}
	}
	
	[PunRPC]void RpcClear (PhotonPlayer player) {
		GameController.instance.trade.FindAndClear (player);
	}





	void DoBuyItems () {
		photonView.RPC ("RpcRequestTradeNode", owner, PhotonNetwork.player);
	}


	[PunRPC]void RpcRequestTradeNode (PhotonPlayer from) {
		Timing.RunCoroutine(_Wait (from));
	}

	/// <summary>
	/// The wait comes before the lock check. Once CanTrade locks the stall, later requests fail
	/// until the lock ends. RpcSoldItem is called directly here, so it runs only on the owner.
	/// </summary>
	IEnumerator<float> _Wait (PhotonPlayer from) {
		yield return Timing.WaitForSeconds (UnityEngine.Random.Range (0.1f, 0.35f));
		if (GameController.instance.myTradeNode.CanTrade()) {
			photonView.RPC ("RpcCanSellItem", from);			
			RpcSoldItem ();
		}
	}


	/// <summary>
	/// The coroutine started here clears the lock after 5 s. That includes the lock ItemSold sets,
	/// so the sale's coins become lootable 5 s after CanTrade. Clear also ends the lock.
	/// </summary>
	public bool CanTrade () {
		if (!Empty && !locked) {
			locked = true;
			StartCoroutine(_Unlock());

			return true;
		}

		return false;
	}

	IEnumerator _Unlock () {
		yield return new WaitForSeconds (5f);
		locked = false;
	}



	/// <summary>
	/// Runs on the buyer's copy of the seller's stall. Coins are removed only after the goods have
	/// been added to the inventory.
	/// </summary>
	[PunRPC]void RpcCanSellItem () {
		if (!Empty) {
			ItemAsset loot = GameController.instance.itemList.Item(itemID);
			if (GameController.instance.hud.inventory.HaveItems(GameController.instance.coinCurrency.id, itemPrice)) {
				if (GameController.instance.hud.inventory.AddToInventory(loot, itemQty)) {
					GameController.instance.hud.inventory.RemoveItems(GameController.instance.coinCurrency.id, itemPrice);
					Clear();
					
					GameController.instance.SaveNoSync();
				}
			} else {
				GameController.instance.hud.message.Show (Definitions.kNotEnoughtCoins, true);
			}
		}
	}
	
	[PunRPC]void RpcSoldItem () {
		GameController.instance.myTradeNode.ItemSold ();
	}

	/// <summary>
	/// The current id is the sold item and not coin, so LoadItem replaces the listing. For example,
	/// an item sold for 50 leaves coin id, qty 50, price 50, and Loot later adds 50 coins.
	/// </summary>
	public void ItemSold () {
		if (itemID != -1) {
			locked = true;

			LoadItem (GameController.instance.coinCurrency.id, itemPrice, itemPrice);
			
			photonView.RPC ("RpcClear", PhotonTargets.All, PhotonNetwork.player);
		}
	}



	public void LoadItem (int id, int qty, int cost) {
		if (!Mine) {
			return;
		}
		
		ItemAsset loot = GameController.instance.itemList.Item(id);
		if (loot != null && loot.prefab != null) {
			// If the stall already holds coins, the new cost is added to the price and qty becomes
			// 1. Example: a price of 50 plus a cost of 30 gives 80.
			if (itemID == GameController.instance.coinCurrency.id) {
				itemPrice += cost;
				itemQty = 1;
			} else {
				itemPrice = cost;
				itemQty = qty;
			}

			itemID = id;


			itemIcon.sprite = loot.sprite;
			itemIcon.enabled = true;
			this.cost.text = cost.ToString();
			this.qty.text = "x "+qty;
			
			Save ();
			
			GameController.instance.SaveNoSync();
			
			// Coin contents are never broadcast, so other clients keep the stall cleared after
			// ItemSold sends RpcClear.
			if (!PhotonNetwork.offlineMode) {
				if (id != GameController.instance.coinCurrency.id) {
					photonView.RPC ("RpcLoadItem", PhotonTargets.All, PhotonNetwork.player, cost, qty, id);
				}
			}
		}
	}

	public void PostMyContent () {
		if (!Empty && Mine) {
			int price = itemPrice;
			int qty = itemQty;
			int id = itemID;
			
			photonView.RPC ("RpcLoadItem", PhotonTargets.All, PhotonNetwork.player, price, qty, id);
		}
	}


	/// <summary>
	/// Asks the stall's owner to send its listing back to the local player only.
	/// </summary>
	public void LoadItemContent () {
		photonView.RPC ("RpcLoadItemContent", owner, PhotonNetwork.player);
	}


	[PunRPC]void RpcLoadItemContent (PhotonPlayer player) {
		GameController.instance.myTradeNode.PostMyContent(player);
	}

	public void PostMyContent (PhotonPlayer player) {
		if (!Empty && Mine) {
			int price = itemPrice;
			int qty = itemQty;
			int id = itemID;
			
			photonView.RPC ("RpcLoadItem", player, PhotonNetwork.player, price, qty, id);
		}
	}


	/// <summary>
	/// Applies a listing received over the network, and an id of -1 clears the stall. Unlike
	/// LoadItem, it has no Mine check and does not save.
	/// </summary>
	public void LoadNetworkItem (int id, int qty, int cost) {
		if (id == -1) {
			Clear();
			return;
		}

		this.cost.text = cost.ToString();
		this.qty.text = "x "+qty;
		itemPrice = cost;
		itemQty = qty;
		itemID = id;

		ItemAsset loot = GameController.instance.itemList.Item(id);
		itemIcon.sprite = loot.sprite;
		itemIcon.enabled = true;
	}

	[PunRPC]void RpcLoadItem (PhotonPlayer player, int price, int qty, int id) {
		GameController.instance.trade.FindAndLoad(player, id, price, qty);
	}


	public void RequestAllTrades (PhotonPlayer requester) {
		if (!Empty) {
			int price = itemPrice;
			int qty = itemQty;
			int id = itemID;
			
			photonView.RPC ("RpcLoadItem", requester, PhotonNetwork.player, price, qty, id);
		}
	}


	void ShowLoad () {
		GameController.instance.hud.ShowTrade();
	}

	public bool Locked {
		get {
			return locked;
		}
	}



	/// <summary>
	/// A stall holding sale coins counts as empty, so nobody can buy from it.
	/// </summary>
	public bool Empty {
		get {
			return itemID == -1 || itemID == GameController.instance.coinCurrency.id;
		}
	}
	
	/// <summary>
	/// Only offline is the name cleared here; online, SetOwner controls it.
	/// </summary>
	void Clear () {
		itemIcon.enabled = false;
		itemQty = 0;
		itemID = -1;
		cost.text = string.Empty;
		qty.text = string.Empty;

		if (PhotonNetwork.offlineMode) {
			playerName.text = string.Empty;
		}

		locked = false;
	}
}
