/*
 * Keeps a friend list that maps user ids to nicknames and stores it with ES2 under the character
 * save path with the friendss tag. Start loads the list, and each add, nickname update or removal
 * saves it at once. Refresh asks Photon for the friends' status, or clears the menu list when no
 * friends remain.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FriendsController : MonoBehaviour 
{
	Dictionary<string, string> friendss = new Dictionary<string, string>();

	void Start()
	{
		Load ();
	}

	public void Load()
	{
		if (ES2.Exists (Definitions.m_CharacterSavePath + "&tag=friendss"))
			friendss = ES2.LoadDictionary<string, string> (Definitions.m_CharacterSavePath + "&tag=friendss");
	}

	/// <summary>
	/// Empty ids and ids already present are ignored, so an existing nickname is never overwritten
	/// here; silent skips the refresh.
	/// </summary>
	public void AddFriend(string friend, string nickname="", bool silent = false)
	{
		if (friend == string.Empty)
			return;

		if (!friendss.ContainsKey (friend))
		{
			friendss.Add (friend, nickname);
			Save ();
			if (!silent)
				Refresh ();
		}
	}

	public void Refresh()
	{
		if (HasFriends ())
			PhotonNetwork.FindFriends (Friends ());
		else
			GameController.instance.hud.menu.ClearFriendsList ();
	}

	public string Nickname(string uid)
	{
		if (friendss.ContainsKey (uid))
			return friendss[uid].ToString();
		else
			return string.Empty;
	}

	public void Clear()
	{
		GameController.instance.sound.PlayClick ();
		// Deletion happens only through the Yes callback.
		GameController.instance.hud.yesNoPrompt.ShowPrompt (GameController.instance.lang.Translate ("Clear friends list?"), DeleteFriendsList, GameController.instance.lang.Translate ("Yes"), null, GameController.instance.lang.Translate ("No"));
	}

	void DeleteFriendsList()
	{
		// Both the stored entry and the in-memory list are cleared, so Refresh then clears the
		// menu list.
		ES2.Delete (Definitions.m_CharacterSavePath+"&tag=friendss");
		friendss.Clear ();
		Refresh ();
	}

	public bool HasFriends()
	{
		return friendss.Count > 0;
	}

	public string[] Friends()
	{
		return friendss.Keys.ToArray ();
	}

	public void UpdateFriend(string uid, string nick)
	{
		if (friendss.ContainsKey (uid))
		{
			friendss [uid] = nick;
			Save ();
		}
	}

	public bool IsFriend(string uid)
	{
		return friendss.ContainsKey (uid);
	}

	public void RemoveFriend(string friend)
	{
		// Removing an id that is absent still saves and refreshes.
		friendss.Remove (friend);
		Save ();

		Refresh ();
	}

	void Save()
	{
		ES2.Save(friendss, Definitions.m_CharacterSavePath+"&tag=friendss");
	}
}
