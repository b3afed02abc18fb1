// Stand-in for Photon PUN's classic types (players, rooms, options, enums, ExitGames Hashtable), written from the game's calls.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }

        internal void Merge(Hashtable props)
        {
            foreach (KeyValuePair<object, object> p in props)
                base[p.Key] = p.Value;
        }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets { All, Others, MasterClient }

public enum PhotonLogLevel { ErrorsOnly }

public enum MatchmakingMode { RandomMatching }

// Nothing here disconnects by accident; the game's handlers name the type.
public enum DisconnectCause { }

public enum CustomAuthenticationType { Custom }

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType;
    public string AuthGetParameters = "";
    public string UserId;

    public void AddAuthParameter(string key, string value)
    {
        string prefix = AuthGetParameters.Length == 0 ? "" : "&";
        AuthGetParameters += prefix + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? "");
    }
}

public class PhotonPlayer
{
    public readonly int ID;
    public readonly bool isLocal;
    public string name = "";
    public string userId;
    public object TagObject;
    public Hashtable customProperties = new Hashtable();

    public PhotonPlayer(bool isLocal, int id)
    {
        this.isLocal = isLocal;
        ID = id;
    }

    public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        // A null value is stored under its key here, whereas PUN removes a key whose new value is
        // null.
        customProperties.Merge(propertiesToSet);
        if (PhotonNetwork.inRoom)
            PhotonNetwork.SendCallback("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, propertiesToSet });
    }
}

public class Room
{
    public string name;
    public Hashtable customProperties = new Hashtable();
    public bool visible = true;

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        // No OnPhotonCustomRoomPropertiesChanged callback is sent here, unlike PUN.
        customProperties.Merge(propertiesToSet);
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
    public bool PublishUserId;
}

public class TypedLobby
{
}

public class FriendInfo
{
    public string Name;
    public bool IsOnline, IsInRoom;
}

public class PhotonMessageInfo
{
}

// Nothing remote is ever serialized here; the type exists for OnPhotonSerializeView's signature.
public class PhotonStream
{
    List<object> data = new List<object>();
    int read;
    public bool isWriting;
    public void SendNext(object obj) { data.Add(obj); }
    public object ReceiveNext() { return data[read++]; }
}
