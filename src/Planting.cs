/*
 * Furnace variant that grows a crop from a seed. BakeItem either harvests a finished product or
 * checks the seed and all its ingredients, removes them, rolls the crop from a loot table, stores
 * finishTime and saves. CheckProduction restores a saved planting. Without a server time check it
 * restarts the full duration. With one, it compares finishTime to the current timestamp, then
 * either marks the crop ready or resumes at the matching growth stage. Both coroutines are tagged
 * with the instance ID, so Reset stops them together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MovementEffects;

public class Planting : Furnace {
    [SerializeField]
    private SpriteRenderer plant;
	
    private PlantRecipeAsset receipe;


    public override void CheckProduction() {
        plant.enabled = false;
        if(product != null) {
            // A stored product with no valid recipe index is logged as a failure and cleared.
            if(actualReceipeIndex < 0) {
                MyAnalytics.LogFail(product.title, "FailPlant");
                Reset();
                return;
            }
            receipe  = receipes.GetReceipe(actualReceipeIndex) as PlantRecipeAsset;
			//is not server connected use local clock
            if(!ServerCheck.UPDATED) {
                // Without a server check the stored finishTime is ignored, and growth restarts
                // from stage 0 with the full duration.
                bakeRoutine = Timing.RunCoroutine(_BakeIt(receipe.duration), GetInstanceID().ToString());
                Timing.RunCoroutine(_GrowPlant(0), GetInstanceID().ToString());
            }
            else {
				// When the local UTC clock is more than a day past the server timestamp, growth
				// restarts with the full duration and the stored finishTime is not used.
				if(DateTime.UtcNow.AddDays(-1L) > Helpers.ConvertFromUnixTimestamp(ServerCheck.TS)) {
                    bakeRoutine = Timing.RunCoroutine(_BakeIt(receipe.duration), GetInstanceID().ToString());
                    Timing.RunCoroutine(_GrowPlant(0), GetInstanceID().ToString());
                    return;
                }
                // Starts at the last stage, which is kept if the loop below never breaks.
                int stage = receipe.plantStages.Length - 1;
                if((int)Helpers.GetTimeStamp() > finishTime) {
                    IsReady();
                    plant.enabled = true;
                    plant.sprite  = receipe.plantStages[stage].stage;
                }
                else {
                    // Walks back from the last stage, subtracting each stage's time from the
                    // remaining seconds. With stage times 10, 20 and 30 and 40 seconds left:
                    // 40-30=10, then 10-20=-10, so growth resumes at stage 1.
                    float seconds = finishTime - (int)Helpers.GetTimeStamp();
                    bakeRoutine = Timing.RunCoroutine(_BakeIt(seconds), GetInstanceID().ToString());
                    for(int i = stage; i >= 0; i --) {
                        seconds -= receipe.plantStages[i].time;
                        if(seconds <= 0.0f) {
                            stage = i;
                            break;
                        }
                    }
                    Timing.RunCoroutine(_GrowPlant(stage), GetInstanceID().ToString());
                }
            }
        }
    }

    public override void BakeItem(ItemAsset item) {

        if(product != null) {
            TakeItem();
            return;
        }
        //bake fail
        if(item == null) {
            // A missing item and a seed that matches no recipe both show the same need-seed
            // message.
            GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kNeedText).Replace("%s",GameController.instance.lang.Translate("seed.title")), false);
            return;
        }
        int idx = receipes.FindReceipeIndex(item.id);
        if(idx < 0) {
            GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kNeedText).Replace("%s",GameController.instance.lang.Translate("seed.title")), false);
            return;
        }
        actualReceipeIndex = idx;
        receipe = receipes.GetReceipe(idx) as PlantRecipeAsset;
        bool canBake = true;
        // Every ingredient is checked before any is removed, so a shortfall takes nothing from the
        // inventory.
        for(int i = 0; i < receipe.receipes.Length; i ++) {
            if(!GameController.instance.hud.inventory.HaveItems(receipe.receipes[i].itemAsset.id, receipe.receipes[i].quantity)) {
                canBake = false;
                break;
            }
        }
        //can't bake not enough items
        if(!canBake) {
            return;
        }
        GameController.instance.sound.PlaySfx(bakeSound);
        for(int i = 0; i < receipe.receipes.Length; i ++) {
            GameController.instance.hud.inventory.RemoveItems(receipe.receipes[i].itemAsset.id, receipe.receipes[i].quantity);
        }
        quantity = receipe.productQty;
        AssignHarvest(receipe.productAsset);
        // finishTime is stored as a timestamp in seconds, which lets CheckProduction resume after
        // a reload.
        finishTime = (int)Helpers.GetTimeStamp() + receipe.duration;
        bakeRoutine = Timing.RunCoroutine(_BakeIt(receipe.duration), GetInstanceID().ToString());
        Timing.RunCoroutine(_GrowPlant(0), GetInstanceID().ToString());
        Save();
        GameController.instance.Save();
        MyAnalytics.LogClick(item.title, "Furnace");
    }

    /// <summary>
    /// Shows the sprite for this stage, waits that stage's time, then chains the next stage. After
    /// the last stage it stops and leaves the final sprite showing.
    /// </summary>
    private IEnumerator<float> _GrowPlant(int stage)
    {
        plant.enabled = true;
        plant.sprite = receipe.plantStages[stage].stage;
        yield return Timing.WaitForSeconds(receipe.plantStages[stage].time);
        stage ++;
        if(stage < receipe.plantStages.Length)
            Timing.RunCoroutine(_GrowPlant(stage), GetInstanceID().ToString());
    }

    private void AssignHarvest(ItemAsset crop)
    {
        // Asks the table for one drop. The loop keeps the last result whose asset has a prefab, so
        // with no such result product stays null.
        crop.hatchList.lootTable.rdsCount = 1;
        IEnumerator<rds.IRDSObject> result = crop.hatchList.lootTable.rdsResult.GetEnumerator();
        while (result.MoveNext())
        {
            RDSItem item = result.Current as RDSItem;
            if (item.ItemAsset.prefab != null)
            {
                product = item.ItemAsset;
            }
        }
    }

    protected override void Reset()
    {
        // Killing by the instance-ID tag stops both the bake and the growth coroutines.
        Timing.KillCoroutines(GetInstanceID().ToString());
        bubble.SetActive(false);
        ready = false;
        plant.enabled = false;
        finishTime = -1;
        quantity = -1;
        product = null;
        productSprite.sprite = null;
        // Removes the saved state, so a reload finds nothing growing here.
        ES2.Delete(savePath);
    }
}
