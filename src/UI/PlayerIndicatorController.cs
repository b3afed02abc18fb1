/*
 * Keeps one indicator for each other player, matched by that player's Photon owner. Each frame it
 * walks networkManager.players and creates an indicator for any owner it has not yet found, so a
 * player who joins later gets one on the next frame. Remove destroys the indicator of one owner,
 * and Reset destroys them all.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gives every other player in the game an edge-of-screen PlayerIndicator.
/// </summary>
public class PlayerIndicatorController : MonoBehaviour
{
    public GameObject indicatorPrefab;

    List<PlayerIndicator> indicators = new List<PlayerIndicator>();

    void Update()
    {
        PlayerController me = GameController.instance.player;
        // Nothing is added until the local player exists, since each indicator is given it as
        // player.
        if (me == null)
            return;

        List<PlayerController> players = GameController.instance.networkManager.players;
        for (int i = 0; i < players.Count; i++)
        {
            // Null entries and the local player are skipped; Find searches linearly, so each frame
            // costs players times indicators comparisons.
            if (players[i] != null && players[i] != me && Find(players[i].PhotonView.owner) == null)
                Add(players[i], me);
        }
    }

    void Add(PlayerController other, PlayerController me)
    {
        GameObject go = Instantiate(indicatorPrefab);
        // Passing false keeps the prefab's local layout under this container.
        go.transform.SetParent(transform, false);
        PlayerIndicator indicator = go.GetComponent<PlayerIndicator>();
        indicator.target = other.transform;
        indicator.player = me;
        indicator.photonPlayer = other.PhotonView.owner;
        indicators.Add(indicator);
    }

    PlayerIndicator Find(PhotonPlayer player)
    {
        for (int i = 0; i < indicators.Count; i++)
        {
            if (indicators[i].photonPlayer == player)
                return indicators[i];
        }
        return null;
    }

    public void Remove(PhotonPlayer player)
    {
        PlayerIndicator indicator = Find(player);
        if (indicator != null)
        {
            indicators.Remove(indicator);
            Destroy(indicator.gameObject);
        }
    }

    public void Reset()
    {
        for (int i = 0; i < indicators.Count; i++)
            Destroy(indicators[i].gameObject);
        indicators.Clear();
    }
}
