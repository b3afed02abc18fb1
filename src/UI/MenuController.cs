/*
 * Switches between the main panel and the lobby panel and lists the names of joined players and
 * friends. PlayerJoin adds a player only once and moves to the lobby view. Connected(false)
 * empties the list and shows the friends button again, and Disconnected removes entries by userId.
 * ShowFriendsList writes one line per friend and uses the stored nickname when there is one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using TMPro;

/// <summary>
/// The main menu, the room lobby (who has joined) and the friends list.
/// </summary>
public class MenuController : MonoBehaviour
{
    public GameObject mainPanel;
    public GameObject lobbyPanel;
    public GameObject friendsButton;
    public GameObject friendsPanel;
    public TextMeshProUGUI uidText;
    public TextMeshProUGUI playersText;
    public TextMeshProUGUI friendsText;

    List<PhotonPlayer> players = new List<PhotonPlayer>();

    void Start()
    {
        SetUID(GameController.instance.uid);
    }

    public void SetUID(string uid)
    {
        uidText.text = uid;
    }

    public void MainMenu()
    {
        GameController.instance.hud.inGame.SetActive(false);
        GameController.instance.hud.characterCreate.gameObject.SetActive(true);
        gameObject.SetActive(true);
        // Going back to the main menu also empties the lobby list through Connected(false).
        Connected(false);
    }

    public void Connected(bool connected)
    {
        mainPanel.SetActive(!connected);
        lobbyPanel.SetActive(connected);
        if (!connected)
        {
            players.Clear();
            RefreshPlayers();
            friendsButton.SetActive(true);
        }
    }

    public void PlayerJoin(PhotonPlayer player)
    {
        // A player reported twice is still listed once.
        if (!players.Contains(player))
            players.Add(player);
        Connected(true);
        RefreshPlayers();
    }

    public void Disconnected(string userId)
    {
        // Every entry with this userId is removed; an unknown id leaves the list unchanged.
        players.RemoveAll(p => p.userId == userId);
        RefreshPlayers();
    }

    void RefreshPlayers()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < players.Count; i++)
            sb.AppendLine(players[i].name);
        playersText.text = sb.ToString();
    }

    public void ShowFriendsList(List<FriendInfo> list)
    {
        friendsPanel.SetActive(true);
        StringBuilder sb = new StringBuilder();
        // A null list still opens the panel, with empty text.
        if (list != null)
        {
            LanguageController lang = GameController.instance.lang;
            for (int i = 0; i < list.Count; i++)
            {
                string nick = GameController.instance.friends.Nickname(list[i].Name);
                // Being in a room outranks being online, so a friend in a game shows "In game".
                string state = list[i].IsInRoom ? "In game" : list[i].IsOnline ? "Online" : "Offline";
                // An empty stored nickname falls back to the friend's Name, giving lines like
                // "Name - Offline".
                sb.AppendLine((nick.Length > 0 ? nick : list[i].Name) + " - " + lang.Translate(state));
            }
        }
        friendsText.text = sb.ToString();
    }

    public void HideFriendsListButton()
    {
        friendsButton.SetActive(false);
        friendsPanel.SetActive(false);
    }

    public void ClearFriendsList()
    {
        friendsText.text = string.Empty;
    }
}
