using UnityEngine;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using rds;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// An area entered through a teleporter. The master client fills it with resource nodes and
/// enemies; every client keeps the nodes under the same ids so hits on them can be sent by id.
/// </summary>
public class Zone : Photon.MonoBehaviour
{
    public ZoneAsset zoneAsset;
    public Transform entryPoint;
    public UnitAssetList enemyList;
    /// <summary>
    /// One node drawn from this table for each resource point.
    /// </summary>
    public DropAssetList resources;
    public Transform[] resourcePoints = new Transform[0];
    public Transform[] enemyPoints = new Transform[0];
    public int mapWidth, mapHeight;

    protected Transform myTransform;
    protected bool active;
    protected List<Objects> nodes = new List<Objects>();
    protected List<Unit> enemies = new List<Unit>();

    void Awake()
    {
        myTransform = transform;
        Setup();
    }

    protected virtual void Setup()
    {
    }

    public PhotonView PhotonView { get { return photonView; } }

    public virtual void Init(bool teleport)
    {
        GameController gc = GameController.instance;
        gc.map.myCurrentZone = zoneAsset.zoneId;
        SetZoneProperty(zoneAsset.zoneId);
        gc.hud.suicideButton.SetActive(true);
        gc.hud.clock.ShowDay(zoneAsset.survival);
        gc.suvivalWeather.ShowWeather(zoneAsset.survival);
        gc.sound.PlaySfx(zoneAsset.enterSound);
        if (zoneAsset.arena)
            gc.sound.PlayArenaMusic();
        SetBounds();
        if (teleport && gc.player != null)
            gc.player.transform.position = entryPoint.position;

        if (PhotonNetwork.isMasterClient)
            Populate();
        else
            photonView.RPC("RPCRequestNodes", PhotonTargets.MasterClient, PhotonNetwork.player);
    }

    public virtual void ExitZone(bool teleport)
    {
        GameController gc = GameController.instance;
        SetZoneProperty(-1);
        gc.town.Init();
        if (teleport && gc.player != null)
            gc.player.transform.position = gc.town.entry.position;
    }

    static void SetZoneProperty(int zone)
    {
        Hashtable h = new Hashtable();
        h["zone"] = zone;
        PhotonNetwork.player.SetCustomProperties(h);
    }

    void SetBounds()
    {
        ProCamera2DNumericBoundaries camBound = ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>();
        Vector3 p = myTransform.position;
        camBound.BottomBoundary = p.y;
        camBound.TopBoundary = p.y + mapHeight;
        camBound.LeftBoundary = p.x;
        camBound.RightBoundary = p.x + mapWidth - 0.5f;
    }

    void Populate()
    {
        if (active)
            return;
        active = true;
        if (resources != null)
        {
            for (int i = 0; i < resourcePoints.Length; i++)
            {
                int id = Draw(resources.lootTable).ItemAsset.id;
                if (PhotonNetwork.offlineMode)
                    RPCSpawnNode(i, id);
                else
                    photonView.RPC("RPCSpawnNode", PhotonTargets.All, i, id);
            }
        }
        // The arena spawns its own when its trigger starts it.
        if (!zoneAsset.arena)
            GenerateEnemyList();
    }

    /// <summary>
    /// The node's id is its resource point, the same on every client.
    /// </summary>
    [PunRPC]
    void RPCSpawnNode(int index, int itemId)
    {
        ItemAsset item = GameController.instance.itemList.Item(itemId);
        Resource node = FastPoolManager.GetPool(item.id, item.prefab, true).FastInstantiate(myTransform).GetComponent<Resource>();
        node.myZone = this;
        node.networkObjectId = index;
        Vector3 p = resourcePoints[index].localPosition;
        node.Init(p.x, p.y);
        nodes.Add(node);
    }

    /// <summary>
    /// A client entering asks the master: a zone nobody was in gets filled, otherwise the client
    /// gets the nodes still standing.
    /// </summary>
    [PunRPC]
    void RPCRequestNodes(PhotonPlayer player)
    {
        if (!active)
        {
            Populate();
            return;
        }
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i].alive)
                photonView.RPC("RPCSpawnNode", player, nodes[i].networkObjectId, nodes[i].itemAsset.id);
        }
    }

    [PunRPC]
    public void RPCNodeTakeDamage(int id, int dmg)
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i].networkObjectId == id && nodes[i].alive)
            {
                nodes[i].RPCTakeDamage(dmg);
                return;
            }
        }
    }

    public void RemoveNetworkObject(int id)
    {
        nodes.RemoveAll(n => n.networkObjectId == id);
    }

    /// <summary>
    /// Forgets the node ids handed out, so late hits for them find nothing.
    /// </summary>
    public void ResetRpcs()
    {
        nodes.Clear();
    }

    /// <summary>
    /// The master spawns one enemy at each enemy point.
    /// </summary>
    public void GenerateEnemyList()
    {
        if (!PhotonNetwork.isMasterClient || enemyList == null)
            return;
        for (int i = 0; i < enemyPoints.Length; i++)
            AddEnemy(enemyPoints[i].localPosition.x, enemyPoints[i].localPosition.y);
    }

    /// <summary>
    /// x and y are relative to the zone. Offline the unit comes from its pool; online the master
    /// instantiates it for everyone with the zone and unit ids as data.
    /// </summary>
    public void AddEnemy(float x, float y, UnitAsset unit = null)
    {
        if (unit == null)
            unit = Draw(enemyList.lootTable).UnitAsset;
        Vector3 p = myTransform.position;
        Vector3 pos = new Vector3(p.x + x, p.y + y, p.z);
        GameObject go = PhotonNetwork.offlineMode
            ? FastPoolManager.GetPool(unit.id, unit.prefab, true).FastInstantiate()
            : PhotonNetwork.Instantiate(unit.prefab.name, pos, Quaternion.identity, 0, new object[] { zoneAsset.zoneId, unit.id });
        go.GetComponent<Unit>().Init(this, unit, pos);
    }

    protected static RDSItem Draw(RDSTable table)
    {
        table.rdsCount = 1;
        foreach (RDSItem r in table.rdsResult)
            return r;
        return null;
    }

    public void TrackEnemy(Unit unit, bool add)
    {
        if (!add)
            enemies.Remove(unit);
        else if (!enemies.Contains(unit))
            enemies.Add(unit);
    }

    /// <summary>
    /// A new master rebuilds the enemies of a zone in use, since the old master ran them.
    /// </summary>
    public void RestartEnemies()
    {
        if (!active || !PhotonNetwork.isMasterClient)
            return;
        RemoveEnemies();
        GenerateEnemyList();
    }

    void RemoveEnemies()
    {
        Unit[] list = enemies.ToArray();
        for (int i = 0; i < list.Length; i++)
            list[i].Remove();
    }

    /// <summary>
    /// Resets the zone once no player has it as their "zone" property.
    /// </summary>
    public void CheckEmptyZone()
    {
        if (!active)
            return;
        PhotonPlayer[] players = PhotonNetwork.playerList;
        for (int i = 0; i < players.Length; i++)
        {
            object zone = players[i].customProperties["zone"];
            if (zone is int && (int)zone == zoneAsset.zoneId)
                return;
        }
        Reset();
    }

    public virtual void Reset()
    {
        active = false;
        RemoveEnemies();
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i] != null && nodes[i].gameObject.activeSelf)
                FastPoolManager.GetPool(nodes[i].itemAsset.id, nodes[i].itemAsset.prefab, true).FastDestroy(nodes[i].gameObject);
        }
        nodes.Clear();
    }

    /// <summary>
    /// Called when the zone's teleporter opens again: the next entry starts it afresh.
    /// </summary>
    public virtual void StartedReset()
    {
        Reset();
    }
}
