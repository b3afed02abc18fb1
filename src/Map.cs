/*
 * Holds the zones found under this object and the objects spawned in them, and tracks which zone
 * the local side is in through myCurrentZone, where -1 means none. Most calls fan out to every
 * zone (RPC reset, enemy restart, empty checks), while Reset also removes spawned objects and
 * resets each zone.
 */
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class Map : MonoBehaviour {

    public Tilemap map;

    public Transform townEntry;
    
    [SerializeField]
    private Zone[] zones;

    public int myCurrentZone = -1;


    public List<Objects> spawned = new List<Objects> ();

	void Awake () {
        // Replaces whatever was assigned in the inspector with the Zone components of this object
        // and its children.
        zones = GetComponentsInChildren<Zone>();
    }
    void Start () {
	}
    

    public void ResetRpcs () {
        for ( int i = 0; i < zones.Length; i++ ) {
            zones[i].ResetRpcs();
        }
	}


    public void Reset (){
        myCurrentZone = -1;
        for ( int i = 0; i < spawned.Count; i++ ) {
            // Destroyed or inactive entries are skipped, but the Clear below still drops them.
            if ( spawned[i] != null && spawned[i].gameObject.activeInHierarchy )
                spawned[i].Remove();
        }
        spawned.Clear();
        for(int i=0; i<zones.Length; i++){
            ResetZone(i);
        }
    }

    public void Delete(){
        for(int i=0; i<zones.Length; i++){
            // Each zone flagged survival must be a SurvivalZoneController, or the cast throws.
            if(zones[i].zoneAsset.survival){
                ((SurvivalZoneController) zones[i]).DeleteSurvivalSave();
            }
        }
    }

    public void AddSpawned ( Objects obj ) {
        // Keeps each object once, so Reset removes it a single time.
        if ( !spawned.Contains ( obj ) ) { 
            spawned.Add ( obj );
        }
    }

    public void ResetZone ( int zone ) {
        zones[zone].Reset();
    }

    /// <summary>
    /// There is no range check, so an index outside the zones array throws.
    /// </summary>
    public Zone Zone ( int i ) {
        return zones[i];
    }

    public bool InSurvivalZone {
        get {
            if(myCurrentZone == -1) return false;
            return CurrentZone.zoneAsset.survival;
        }
    }

    public bool InSurvivalArena {
        get {
            if(myCurrentZone == -1) return false;
            return CurrentZone.zoneAsset.arena;
        }
    }

    public void RestartEnemies(){
        for(int i=0; i<zones.Length; i++){
            zones[i].RestartEnemies();
        }
    }

    public Zone CurrentZone {
        get {
            if(myCurrentZone == -1) return null;
            return zones[myCurrentZone];
        }
    }

    public Vector3 ZoneEntryPoint(int zone){
        return zones[zone].entryPoint.position;
    }

    public bool InArena(){
        if(myCurrentZone == -1) return false;
        return CurrentZone.zoneAsset.arena;
    }

    public void CheckEmptyZone(){
        for(int i=0; i<zones.Length; i++){
            zones[i].CheckEmptyZone();
        }
    }
}
