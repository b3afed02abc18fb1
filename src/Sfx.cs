/// <summary>
/// Each value indexes a child of the sound node, so the order must match the node's children.
/// </summary>
public enum Sfx
{
    none,
    click,
    loot,
    gem,
    coin,
    sell,
    craft,
    furnace,
    combineSlot,
    combining,
    combineSuccess,
    combineFail,
    bossEnd,
    mineStone,
    healing,
    camera,
    portalOpen
}
