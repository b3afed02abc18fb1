/*
 * Spawns dropped items and placed traps, either locally from a pool or as network objects created
 * on the master client. In offline mode, or for a local drop, the object comes from
 * FastPoolManager. Otherwise the request reaches the master by RPC, or by a direct call when this
 * client is the master. The master turns the item id back into an asset and creates the object
 * with PhotonNetwork.Instantiate using the prefab name. Traps receive zone and facing through
 * Init, plus saved HP and gun ammo, where -1 means nothing to load.
 */
using UnityEngine;

public class DropManager : Photon.MonoBehaviour
{
	PhotonView photonView;
	/// <summary>
	/// Reused instantiation data, with zone at index 0 and facing at index 1, passed to
	/// PhotonNetwork.Instantiate and overwritten on each RPCPlaceItem call.
	/// </summary>
	object[] zoneData = new object[2];

	void Awake()
	{
		photonView = GetComponent<PhotonView>();
	}

	public void DropItem(Vector3 pos, int xForce, int yForce, ItemAsset item, int quantity = 1, int zone = 0, bool localDrop = false)
	{
		// Items without a prefab are not dropped at all.
		if (item.prefab != null)
		{
			if (localDrop || PhotonNetwork.offlineMode)
				_DropItem(pos, xForce, yForce, item, quantity, zone);
			else
				photonView.RPC("RPCDropItem", PhotonTargets.MasterClient, pos, xForce, yForce, item.id, quantity, zone);
		}
	}

	void _DropItem(Vector3 pos, int xForce, int yForce, ItemAsset item, int quantity, int zone)
	{
		//drop the item locally
		GameObject obj = FastPoolManager.GetPool(item.id, item.prefab, true).FastInstantiate();
		ItemDrop drop = obj.GetComponent<ItemDrop>();
		// The last argument is true for pooled local drops and false for networked ones.
		drop.Init(pos, xForce, yForce, quantity, zone, true);
	}

	[PunRPC]
	void RPCDropItem(Vector3 pos, int xForce, int yForce, int itemId, int quantity, int zone)
	{
		try
		{
			ItemAsset item = GameController.instance.itemList.Item(itemId);
			GameObject obj = PhotonNetwork.Instantiate(item.prefab.name, pos, Quaternion.identity, 0);
			ItemDrop drop = obj.GetComponent<ItemDrop>();
			drop.Init(pos, xForce, yForce, quantity, zone, false);
		}
		catch (System.Exception)
		{
			// Rethrows with the item id in the message; the caught exception is not kept as an
			// inner exception.
			throw new System.Exception("RPC Drop Item ID: "+ itemId);
		}
	}

	public void PlaceItem(Vector3 pos, ItemAsset item, int zone, bool left, bool load = false, int loadHP = -1, int loadAmmo = -1)
	{
		// New placements shift half a unit left or right by facing, while loaded placements keep
		// their saved position.
		if (!load)
			pos.x += (left ? -0.5f : 0.5f);

		if (PhotonNetwork.offlineMode)
			_PlaceItem(pos, item, zone, left, loadHP, loadAmmo);
		else if (PhotonNetwork.isMasterClient)
			RPCPlaceItem(pos, item.id, zone, left, loadHP, loadAmmo);
		else
			photonView.RPC("RPCPlaceItem", PhotonTargets.MasterClient, pos, item.id, zone, left, loadHP, loadAmmo);
	}

	void _PlaceItem(Vector3 pos, ItemAsset item, int zone, bool left, int loadHp, int loadAmmo)
	{
		GameObject trap = FastPoolManager.GetPool(item.id, item.prefab, true).FastInstantiate();
		// z is set to 5 for every trap, local or networked.
		pos.z = 5;
		trap.transform.position = pos;
		Trap t = trap.GetComponent<Trap>();
		t.Init(zone, left);
		if (loadHp != -1)
			t.LoadHP(loadHp);
		if (loadAmmo != -1 && t is GunTrap)
			((GunTrap)t).LoadSaveAmmo(loadAmmo);
	}

	[PunRPC]
	void RPCPlaceItem(Vector3 pos, int itemId, int zone, bool left, int loadHp, int loadAmmo)
	{
		zoneData[0] = zone;
		zoneData[1] = left;

		ItemAsset item = GameController.instance.itemList.Item(itemId);
		pos.z = 5;
		GameObject trap = PhotonNetwork.Instantiate(item.prefab.name, pos, Quaternion.identity, 0, zoneData);
		trap.transform.position = pos;
		Trap t = trap.GetComponent<Trap>();
		t.Init(zone, left);
		if (loadHp != -1)
			t.LoadHP(loadHp);
		if (loadAmmo != -1 && t is GunTrap)
			((GunTrap)t).LoadSaveAmmo(loadAmmo);
	}
}
