using UnityEngine;

/// <summary>
/// Remote copies ease toward the last received pose; only the owner's transform is authoritative.
/// </summary>
public class NetworkEnemy : Photon.MonoBehaviour
{
	private Vector3 correctEnemyPos;	//We lerp towards this
	private Quaternion correctEnemyRot;	//We lerp towards this

	private void Update()
	{
		if (!this.photonView.isMine)
		{
			// A factor of Time.deltaTime * 5 closes roughly 5/60 of the gap per frame at 60 fps,
			// so motion smooths out between updates.
			transform.position = Vector3.Lerp(transform.position, this.correctEnemyPos, Time.deltaTime * 5);
			transform.rotation = Quaternion.Lerp(transform.rotation, this.correctEnemyRot, Time.deltaTime * 5);	
		}
	}
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// The photonView owner in this case is the player who is sending the update.
		if (stream.isWriting)
		{
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
		}
		else
		{
			// Reads must follow the same order as the writes above: position first, then rotation.
			correctEnemyPos = (Vector3)stream.ReceiveNext();
			correctEnemyRot = (Quaternion)stream.ReceiveNext();
		}
	}
}
