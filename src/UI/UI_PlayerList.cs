/*
 * Keeps its own list of players, fed by join, leave and clear calls, and after each change
 * rebuilds the whole text with one name per line in join order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using TMPro;

/// <summary>
/// The in-game list of the other players in the room.
/// </summary>
public class UI_PlayerList : MonoBehaviour
{
    public TextMeshProUGUI list;

    List<PhotonPlayer> players = new List<PhotonPlayer>();

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void PlayerJoin(PhotonPlayer player)
    {
        // A player reported twice is kept only once, so a repeated join just redraws the list.
        if (!players.Contains(player))
            players.Add(player);
        Refresh();
    }

    public void PlayerLeft(PhotonPlayer player)
    {
        players.Remove(player);
        Refresh();
    }

    public void ClearList()
    {
        players.Clear();
        Refresh();
    }

    void Refresh()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < players.Count; i++)
            sb.AppendLine(players[i].name);
        list.text = sb.ToString();
    }
}
