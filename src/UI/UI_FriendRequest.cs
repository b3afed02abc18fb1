using UnityEngine;
using TMPro;

/// <summary>
/// "Add friend?" for a player met in the game; accepting keeps them in the friends list.
/// </summary>
public class UI_FriendRequest : MonoBehaviour
{
    public TextMeshProUGUI text;

    string uid;
    string nickname;

    public void Show(string uid, string nickname)
    {
        this.uid = uid;
        this.nickname = nickname;
        text.text = nickname;
        gameObject.SetActive(true);
    }

    public void Accept()
    {
        if (GameController.instance.friends.IsFriend(uid))
        {
            Clear();
            return;
        }
        GameController.instance.friends.AddFriend(uid, nickname);
        GameController.instance.hud.message.Show(Definitions.kAddedFriendText);
        Clear();
    }

    public void Clear()
    {
        uid = string.Empty;
        nickname = string.Empty;
        gameObject.SetActive(false);
    }
}
