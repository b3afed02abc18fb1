using UnityEngine;
using DG.Tweening;
using rds;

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
        if (!alive)
            return;
        alive = false;
        GameController gc = GameController.instance;
        int amount = Random.Range(itemAsset.minDrop, itemAsset.maxDrop + 1);
        if (amount > 0 && itemAsset.drops != null)
        {
            itemAsset.drops.lootTable.rdsCount = amount;
            foreach (IRDSObject o in itemAsset.drops.lootTable.rdsResult)
            {
                RDSItem r = o as RDSItem;
                if (r != null && r.ItemAssetId.prefab != null)
                    gc.dropManager.DropItem(myTransform.position, Random.Range(-150, 150), Random.Range(200, 250), r.ItemAssetId, 1, gc.map.myCurrentZone, true);
            }
        }
        gc.sound.PlaySfx(itemAsset.deadSound);
        gc.adPromo.AdChestOpened();
        Remove();
    }
}
