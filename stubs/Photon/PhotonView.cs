// Stand-in for Photon PUN's PhotonView and Photon.MonoBehaviour/PunBehaviour, written from the game's calls.
using System.Reflection;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
        public virtual void OnUpdatedFriendList() { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    // 0: a scene view, run by the master client.
    public int ownerId;
    public object[] instantiationData;

    public PhotonPlayer owner
    {
        get { return ownerId == 0 ? PhotonNetwork.masterClient : (ownerId == PhotonNetwork.player.ID ? PhotonNetwork.player : null); }
    }

    public bool isMine { get { return owner != null && owner == PhotonNetwork.player; } }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // No other client exists: Others reaches nobody, every other target is this client.
        if (target != PhotonTargets.Others)
            RPC(methodName, PhotonNetwork.player, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.Log("RPC " + methodName + " can't be sent: not in a room");
            return;
        }
        if (targetPlayer != PhotonNetwork.player)
            return;
        parameters = parameters ?? new object[0];
        bool found = false;
        foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo m = PhotonNetwork.FindRpc(mb.GetType(), methodName, parameters.Length);
            if (m == null)
                continue;
            found = true;
            object[] args = parameters;
            if (m.GetParameters().Length > parameters.Length)
            {
                args = new object[parameters.Length + 1];
                parameters.CopyTo(args, 0);
                // This PhotonMessageInfo is empty, with no sender, view or timestamp, all of which
                // PUN's carries.
                args[parameters.Length] = new PhotonMessageInfo();
            }
            PhotonNetwork.Invoke(m, mb, args);
        }
        if (!found)
            Debug.Log("RPC " + methodName + ": no [PunRPC] method on " + name + " takes " + parameters.Length + " arguments");
    }
}
