using UnityEngine;

/// <summary>
/// The town portal a player joining a running game takes to the zone the host is in. It closes when
/// that host leaves or the town resets.
/// </summary>
public class HostPortal : Objects
{
    int zone = -1;
    string hostId;

    protected override void Setup()
    {
        Disable();
    }

    public void CheckHostForPortal()
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;
        for (int i = 0; i < players.Length; i++)
        {
            if (!players[i].isMasterClient || players[i].isLocal)
                continue;
            object z = players[i].customProperties["zone"];
            if (z is int && (int)z != -1)
            {
                zone = (int)z;
                hostId = players[i].userId;
                alive = true;
                collider.enabled = true;
                sprite.enabled = true;
                GameController.instance.sound.PlaySfx(Sfx.portalOpen);
            }
        }
    }

    public void ClearOldHostPortal(string userId)
    {
        if (hostId == userId)
            Disable();
    }

    public void Disable()
    {
        zone = -1;
        hostId = null;
        alive = false;
        collider.enabled = false;
        sprite.enabled = false;
    }

    public override bool TakeHit(int dmg)
    {
        if (alive)
            GameController.instance.map.Zone(zone).Init(true);
        return true;
    }
}
