/*
 * Controls the town area. Awake fits the ProCamera2D numeric boundaries to the town's rectangle,
 * and Init applies them again on each town entry, together with HUD, music, weather and map
 * resets. Start collects the child Teleporters, disables them, and registers each zone with the
 * HUD teleport list. The master client enables exactly one teleporter, and other clients receive
 * the master's choice.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class TownController : MonoBehaviour
{
	public Transform entry;
	public Transform otherEntry;
	public int mapHeight;
	public int mapWidth;
	Teleporter[] teleporters;
	ProCamera2DNumericBoundaries camBound;
	private Transform myTransform;
	public HostPortal hostPortal;

	private bool started;
	void Awake() {
		myTransform = transform;
		camBound = ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>();
		SetBounds ();
	}

	void SetBounds() {
		// The bounds start at the transform position. Position (0,0) with mapWidth 40 and
		// mapHeight 30 gives left 0, right 39.5, bottom 0 and top 30.
		camBound.BottomBoundary = myTransform.position.y;
		camBound.TopBoundary = myTransform.position.y + mapHeight;
		camBound.LeftBoundary = myTransform.position.x;
		camBound.RightBoundary = myTransform.position.x + mapWidth - 0.5f;
	}

	void Start () {
		teleporters = transform.GetComponentsInChildren<Teleporter>();
		for (int i = 0; i < teleporters.Length; i++) {
			teleporters[i].EnableTeleporter(false, false);
			GameController.instance.hud.teleport.AddZone(i, teleporters[i].zoneAsset);
		}
	}

	public void Reset() {
		started = false;
		ClosePortals ();
	}

	public void ClosePortals() {
		for (int i = 0; i < teleporters.Length; i++) {
			teleporters[i].Reset();
		}
		hostPortal.Disable ();
	}

	public void Init(bool boundsOnly = false) {
		GameController.instance.hud.suicideButton.SetActive(false);
		GameController.instance.map.myCurrentZone = -1;
		GameController.instance.hud.clock.ShowDay (false);
		GameController.instance.suvivalWeather.ShowWeather (false);
		if (!boundsOnly)
			GameController.instance.sound.PlayTownMusic ();
		SetBounds ();
		// The map is reset on every entry after the first, and on the first entry too when
		// offline.
		if (started || PhotonNetwork.offlineMode)
			GameController.instance.map.Reset();
		started = true;
		// Non-master clients ask through the server object for the teleporter the master has
		// enabled.
		if (!PhotonNetwork.isMasterClient)
			GameController.instance.server.GetEnabledTeleporter (PhotonNetwork.player);
		GameController.instance.adPromo.CheckForAdPromo();
		GameController.instance.hud.giftSpinner.CheckForFreeSpin();
		GameController.instance.suvivalWeather.Town ();
	}

	/// <summary>
	/// Returns the index of the first enabled teleporter, or -1 if none is enabled.
	/// </summary>
	public int GetActiveTeleporter() {
		for (int i = 0; i < teleporters.Length; i++) {
			if (teleporters [i].Enabled)
				return i;
		}
		return -1;
	}

	public Teleporter Teleporter(int index) {
		return teleporters [index];
	}

	public Transform Transform {
		get {
			return myTransform;
		}
	}

	/// <summary>
	/// Applies the master's choice locally without checking for master status, and passes true as
	/// the second argument, unlike EnableTeleporter.
	/// </summary>
	public void EnableTeleporterFromMaster(int index) {
		teleporters [index].EnableTeleporter (true, true);
	}

	/// <summary>
	/// Only the master client acts. The chosen index is enabled and all others are disabled, so an
	/// index outside the array leaves every teleporter disabled.
	/// </summary>
	public void EnableTeleporter(int index) {
		if (PhotonNetwork.isMasterClient) {
			for (int i = 0; i < teleporters.Length; i++) {
				if (i == index)
					teleporters [i].EnableTeleporter (true, false);
				else
					teleporters [i].EnableTeleporter (false, false);
			}
		}
	}

}
