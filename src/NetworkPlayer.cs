using UnityEngine;

public class NetworkPlayer : Photon.MonoBehaviour
{
	private Vector3 correctPlayerPos;	//We lerp towards this
	private Quaternion correctPlayerRot;	//We lerp towards this


	/// <summary>
	/// Invoked over the network through Photon; it only logs.
	/// </summary>
	[PunRPC]
    public void Attack()
    {
		Debug.Log("ATTACK");
    }
}
