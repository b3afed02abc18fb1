/*
 * Routes requests between clients and the master client through Photon RPCs on this object's view.
 * Time and teleporter queries go from a non-master client to the master, which answers only the
 * player who asked. Game start and zone resets go to all clients, or run directly in offline mode.
 */
using UnityEngine;

/// <summary>
/// Questions the master client answers over RPC; offline this client is the master and answers
/// itself.
/// </summary>
public class ServerController : Photon.MonoBehaviour
{
    public void GetTime(PhotonPlayer player)
    {
        // The master already holds the clock, so it sends nothing; the answer reaches only the
        // passed player.
        if (!PhotonNetwork.isMasterClient)
            photonView.RPC("RPCGetTime", PhotonTargets.MasterClient, player);
    }

    [PunRPC]
    void RPCGetTime(PhotonPlayer player)
    {
        // Sends the master's current time and day so the asker's clock matches.
        photonView.RPC("RPCSetTime", player, GameController.instance.time.CurrentTime, GameController.instance.time.day);
    }

    [PunRPC]
    void RPCSetTime(float time, int day)
    {
        GameController.instance.time.SetTime(time, day);
    }

    public void StartingGame()
    {
        if (PhotonNetwork.offlineMode)
            RPCStartingGame();
        else
            photonView.RPC("RPCStartingGame", PhotonTargets.All);
    }

    [PunRPC]
    void RPCStartingGame()
    {
        GameController.instance.StartGame();
    }

    /// <summary>
    /// Zone -1 is the town, which has nothing to reset.
    /// </summary>
    public void ResetZone(int zone)
    {
        if (zone < 0)
            return;
        if (PhotonNetwork.offlineMode)
            RPCResetZone(zone);
        else
            photonView.RPC("RPCResetZone", PhotonTargets.All, zone);
    }

    [PunRPC]
    void RPCResetZone(int zone)
    {
        GameController.instance.map.ResetZone(zone);
    }

    public void GetEnabledTeleporter(PhotonPlayer player)
    {
        if (!PhotonNetwork.isMasterClient)
            photonView.RPC("RPCGetEnabledTeleporter", PhotonTargets.MasterClient, player);
    }

    [PunRPC]
    void RPCGetEnabledTeleporter(PhotonPlayer player)
    {
        int index = GameController.instance.town.GetActiveTeleporter();
        // -1 means no teleporter is active, so no reply is sent.
        if (index != -1)
            photonView.RPC("RPCEnableTeleporter", player, index);
    }

    [PunRPC]
    void RPCEnableTeleporter(int index)
    {
        GameController.instance.town.EnableTeleporterFromMaster(index);
    }
}
