/*
 * Runs a survival zone on top of Zone. Update watches the day clock; on the change to night the
 * master spawns day + 2 monsters drawn from that day's list, and on the change to day the players
 * in the zone are paid and the zone is saved. Save and Load keep the day number and the living
 * traps under per-zone, per-slot ES2 tags; Save writes only on the master. Init loads them only
 * when the master enters a zone that was not active, and ExitZone saves before the zone closes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A zone where every night brings a wave of monsters from the list for that day. Each morning pays
/// the days survived in survival coins; the day and the traps placed are saved so the run can be
/// resumed.
/// </summary>
public class SurvivalZoneController : Zone
{
    public SurvivalMonsterAssetList monsters;

    bool night;

    string DayPath { get { return Definitions.m_CharacterSavePath + "&tag=survivalDay_" + zoneAsset.zoneId + "_pSlot" + GameController.instance.playerSlot; } }

    string TrapPath { get { return Definitions.m_CharacterSavePath + "&tag=survivalTraps_" + zoneAsset.zoneId + "_pSlot" + GameController.instance.playerSlot; } }

    public override void Init(bool teleport)
    {
        // Read before base.Init so it reflects whether the zone was running before this entry.
        bool fresh = !active;
        base.Init(teleport);
        night = false;
        GameController.instance.SaveZone(zoneAsset.zoneId);
        if (fresh && PhotonNetwork.isMasterClient)
            Load();
    }

    public override void ExitZone(bool teleport)
    {
        Save();
        GameController.instance.DeleteZoneSave();
        base.ExitZone(teleport);
    }

    void Update()
    {
        GameController gc = GameController.instance;
        bool here = gc.map.myCurrentZone == zoneAsset.zoneId;
        if (!active && !here)
            return;
        bool isNight = !gc.time.dayTime;
        // Acts only on a change between day and night, so each transition is handled once per
        // client.
        if (isNight == night)
            return;
        night = isNight;
        if (night)
        {
            if (PhotonNetwork.isMasterClient)
                SpawnWave(gc.time.day);
        }
        else if (here)
        {
            // The reward uses day - 1: reaching day 4 pays 3 coins.
            NewDay(gc.time.day - 1);
        }
    }

    void SpawnWave(int day)
    {
        UnitAssetList[] lists = monsters.dayMonsters;
        if (lists.Length == 0 || enemyPoints.Length == 0)
            return;
        // Days past the list's end reuse the last list: with 5 lists, day 7 uses lists[4] and
        // spawns 9 monsters.
        UnitAssetList list = lists[System.Math.Min(day, lists.Length) - 1];
        for (int i = 0; i < day + 2; i++)
        {
            Vector3 p = enemyPoints[Random.Range(0, enemyPoints.Length)].localPosition;
            AddEnemy(p.x, p.y, Draw(list.lootTable).UnitAsset);
        }
    }

    void NewDay(int days)
    {
        GameController gc = GameController.instance;
        Save();
        // Day 0 or earlier is still saved, but nothing is paid or posted.
        if (days <= 0)
            return;
        gc.hud.inventory.AddToInventory(gc.survivalCurrency, days, true);
        gc.hud.message.Show(days + gc.lang.Translate(Definitions.kDaysRewardText), true);
        gc.social.PostHighScore(days);
    }

    /// <summary>
    /// Six numbers per trap: item id, x and y in hundredths, facing, hit points, ammo (-1 if none).
    /// </summary>
    void Save()
    {
        GameController gc = GameController.instance;
        if (!PhotonNetwork.isMasterClient)
            return;
        ES2.Save(gc.time.day, DayPath);
        List<int> data = new List<int>();
        for (int i = 0; i < gc.map.spawned.Count; i++)
        {
            Trap trap = gc.map.spawned[i] as Trap;
            // Only living traps of this zone are kept, since Map.spawned also holds drops and
            // objects of other zones.
            if (trap == null || !trap.alive || trap.ZoneId != zoneAsset.zoneId)
                continue;
            GunTrap gun = trap as GunTrap;
            data.Add(trap.itemAsset.id);
            data.Add(Mathf.RoundToInt(trap.Position.x * 100));
            data.Add(Mathf.RoundToInt(trap.Position.y * 100));
            data.Add(trap.Left() ? 1 : 0);
            data.Add(trap.HP);
            data.Add(gun != null ? gun.CurrentAmmo : -1);
        }
        ES2.Save(data.ToArray(), TrapPath);
    }

    void Load()
    {
        GameController gc = GameController.instance;
        gc.time.SetTime(0, ES2.Exists(DayPath) ? ES2.Load<int>(DayPath) : 1);
        if (!ES2.Exists(TrapPath))
            return;
        int[] saved = ES2.LoadArray<int>(TrapPath);
        // The i + 5 bound skips a trailing incomplete group; every trap is restored at z 5 with
        // the saved facing, hit points and ammo.
        for (int i = 0; i + 5 < saved.Length; i += 6)
            gc.dropManager.PlaceItem(new Vector3(saved[i + 1] / 100f, saved[i + 2] / 100f, 5), gc.itemList.Item(saved[i]), zoneAsset.zoneId, saved[i + 3] == 1, true, saved[i + 4], saved[i + 5]);
    }

    public void DeleteSurvivalSave()
    {
        // Deleting both tags makes the next Load start on day 1 with no traps.
        ES2.Delete(DayPath);
        ES2.Delete(TrapPath);
    }
}
