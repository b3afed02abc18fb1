/*
 * Settings for one zone: title, image and description, and mode flags such as arena and survival.
 * It also sets what happens on death, the entry cost paid in costAsset, the portal sprite and
 * sound, and a required item and npc owner.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ZoneAsset", menuName = "Items/ZoneAsset")]
public class ZoneAsset : ScriptableObject
{
    public int zoneId = 0;
    public Sprite zoneImage;
    public string zoneTitle;
    public string desc;
    public bool arena;
    public bool survival;
    public bool townOnDeath;
    public bool canResurrect;
    public bool saveOnDeath;
    //Close teleporter on use?
    [Header("Close teleporter on use?")]
    public bool closeOnUse;
    public int cost;
    public ItemAsset costAsset;
    public Sprite portalSprite;
    public Sfx enterSound;

    [Header("Check for selected item, if not blocked by npc")]
    public ItemAsset itemRequired;
    public Npc npcOwner;
    public bool EighItemsMax;
    public bool OneItemMax;
}
