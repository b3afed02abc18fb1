using UnityEngine;
using DG.Tweening;

/// <summary>
/// The chest AdPromoController puts in town: hit, it offers an ad, and watching it drops the chest's
/// loot.
/// </summary>
public class AdChest : Objects
{
    public void Init(Vector3 pos)
    {
        myTransform.position = pos;
        alive = true;
        sprite.color = Color.white;
        collider.enabled = true;
    }

    public override bool TakeHit(int dmg)
    {
        if (alive)
        {
            GameController gc = GameController.instance;
            spriteTransform.DOShakePosition(0.25f, 0.1f);
            gc.hud.yesNoPrompt.ShowPrompt(gc.lang.Translate(Definitions.kWatchAdOpen), WatchAd, gc.lang.Translate(Definitions.kYes), null, gc.lang.Translate(Definitions.kNo));
        }
        return true;
    }

    void WatchAd()
    {
        AdManager.instance.ShowAdWithCallback(Open);
    }

    void Open()
    {
        // Only the first Open after Init drops loot; alive is cleared before anything else, so a
        // repeated call returns here.
        if (!alive)
            return;
        alive = false;
        GameController gc = GameController.instance;
        // The int Random.Range excludes its max, hence the +1: minDrop 1 and maxDrop 3 give 1 to 3
        // items.
        ItemDrop.DropLoot(itemAsset.drops.lootTable, Random.Range(itemAsset.minDrop, itemAsset.maxDrop + 1), myTransform.position, gc.map.myCurrentZone, true);
        gc.sound.PlaySfx(itemAsset.deadSound);
        gc.adPromo.AdChestOpened();
        Remove();
    }
}
