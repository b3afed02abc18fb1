// Stand-in for Photon PUN's PhotonNetwork (classic API): offline mode and an in-process server with this one client, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    static bool isOffline, isConnected;
    static List<KeyValuePair<string, object[]>> callbacks = new List<KeyValuePair<string, object[]>>();

    public static PhotonLogLevel logLevel;
    public static AuthenticationValues AuthValues;
    public static List<FriendInfo> Friends;
    public static PhotonPlayer player = new PhotonPlayer(true, 1);
    public static Room room { get; private set; }

    static PhotonNetwork()
    {
        Engine.Ticked += DeliverCallbacks;
        Engine.Resetting += Reset;
    }

    static void Reset()
    {
        isOffline = isConnected = false;
        callbacks.Clear();
        AuthValues = null;
        Friends = null;
        player = new PhotonPlayer(true, 1);
        room = null;
    }

    public static bool offlineMode
    {
        get { return isOffline; }
        set
        {
            if (value == isOffline)
                return;
            if (value && isConnected)
                return;
            isOffline = value;
            room = null;
            if (value)
            {
                // Offline: a local room where the local player is master.
                room = new Room { name = "offline room" };
                SendCallback("OnConnectedToMaster");
            }
        }
    }

    public static bool connected { get { return isOffline || isConnected; } }
    public static bool inRoom { get { return room != null; } }
    public static PhotonPlayer masterClient { get { return inRoom ? player : null; } }
    public static bool isMasterClient { get { return masterClient == player; } }
    public static PhotonPlayer[] playerList { get { return inRoom ? new[] { player } : new PhotonPlayer[0]; } }
    // This client is the only one on the in-process server.
    public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }

    /// <summary>
    /// gameVersion is ignored and nothing here can fail: the connection is made at once, whereas
    /// PUN connects over the network asynchronously and can report a failure.
    /// </summary>
    public static bool ConnectToBestCloudServer(string gameVersion)
    {
        if (isOffline || isConnected)
            return false;
        isConnected = true;
        player.userId = AuthValues != null ? AuthValues.UserId : null;
        SendCallback("OnConnectedToMaster");
        return true;
    }

    public static bool Reconnect()
    {
        return ConnectToBestCloudServer(null);
    }

    public static void Disconnect()
    {
        if (inRoom && !isOffline)
            SendCallback("OnLeftRoom");
        isOffline = isConnected = false;
        room = null;
        SendCallback("OnDisconnectedFromPhoton");
    }

    public static bool JoinLobby()
    {
        if (isOffline || !isConnected || inRoom)
            return false;
        SendCallback("OnJoinedLobby");
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || (inRoom && !isOffline))
            return false;
        roomOptions = roomOptions ?? new RoomOptions();
        // Only IsVisible and CustomRoomProperties are used; MaxPlayers,
        // CustomRoomPropertiesForLobby, PublishUserId and the lobby are ignored here, unlike PUN.
        room = new Room { name = roomName ?? Guid.NewGuid().ToString(), visible = roomOptions.IsVisible };
        if (roomOptions.CustomRoomProperties != null)
            room.customProperties.Merge(roomOptions.CustomRoomProperties);
        SendCallback("OnCreatedRoom");
        SendCallback("OnJoinedRoom");
        return true;
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        // Every matchmaking argument, including the expected properties, player count, mode,
        // lobby, SQL filter and expected users, is ignored.
        return Join(null, "OnPhotonRandomJoinFailed");
    }

    public static bool JoinRoom(string roomName)
    {
        return Join(roomName, "OnPhotonJoinRoomFailed");
    }

    // Offline, joining makes the local room; online, no other client ever opens a room, so the join fails
    // (code 0: no room here; the game tells apart only a full room).
    static bool Join(string roomName, string failed)
    {
        if (isOffline)
            return CreateRoom(roomName, null, null);
        if (!isConnected || inRoom)
            return false;
        SendCallback(failed, (object)new object[] { (short)0, "no room" });
        return true;
    }

    public static bool FindFriends(string[] friendsToFind)
    {
        if (isOffline || !isConnected)
            return false;
        // Every friend comes back with IsOnline and IsInRoom false, whereas PUN fills these in
        // from the server's answer.
        Friends = new List<FriendInfo>();
        foreach (string id in friendsToFind)
            Friends.Add(new FriendInfo { Name = id });
        SendCallback("OnUpdatedFriendList");
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null)
    {
        // Prefabs come from Engine's registry rather than from a Resources folder as in PUN, and
        // the group argument is ignored.
        GameObject prefab = Engine.Prefab(prefabName);
        if (!inRoom || prefab == null)
        {
            Debug.Log("PhotonNetwork.Instantiate of \"" + prefabName + "\" failed: " + (prefab == null ? "no such prefab" : "not in a room"));
            return null;
        }
        // The owner is set on the prefab while it is copied, so Awake already sees it.
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        foreach (PhotonView v in views)
            v.ownerId = player.ID;
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView v in views)
            v.ownerId = 0;
        foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true))
            v.instantiationData = data == null ? null : (object[])data.Clone();
        return go;
    }

    // Callbacks are delivered on the next frame (Engine.Ticked), as PUN's service loop does.
    internal static void SendCallback(string methodName, params object[] args)
    {
        callbacks.Add(new KeyValuePair<string, object[]>(methodName, args));
    }

    // Sent as engine messages: an exception from a receiver is reported and does not stop the others.
    static void DeliverCallbacks()
    {
        var due = callbacks.ToArray();
        callbacks.Clear();
        foreach (var cb in due)
            Engine.Broadcast(cb.Key, cb.Value);
    }

    // The most derived [PunRPC] method of that name taking the argument count (a trailing PhotonMessageInfo aside).
    internal static MethodInfo FindRpc(Type type, string name, int argCount)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name || !m.IsDefined(typeof(PunRPC), true))
                    continue;
                ParameterInfo[] ps = m.GetParameters();
                int n = ps.Length;
                if (n > 0 && ps[n - 1].ParameterType == typeof(PhotonMessageInfo))
                    n--;
                if (n == argCount)
                    return m;
            }
        }
        return null;
    }

    internal static void Invoke(MethodInfo m, object target, object[] args)
    {
        try
        {
            m.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }
}
