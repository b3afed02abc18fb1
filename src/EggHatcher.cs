/*
 * Variant of Furnace for eggs. It uses the same recipe and material checks, but instead of the
 * recipe's fixed product it rolls the egg's hatch loot table and stores the rolled item as
 * product. After that it follows the base timer, save and collection path. A hatcher that already
 * holds a product hands it out on the next interaction through TakeItem.
 */
using System.Collections.Generic;
using MovementEffects;

public class EggHatcher : Furnace
{
	public override void BakeItem(ItemAsset item) {
		// A stored product means a hatch is pending or finished, so this call only tries to
		// collect it.
		if (product != null) {
			TakeItem ();
			return;
		}

		// Unlike the base Furnace, a missing or unknown item shows "You need" followed by the
		// translated egg title.
		if (item == null) {
			GameController.instance.hud.message.Show (GameController.instance.lang.Translate (Definitions.kNeedText).Replace ("%s", GameController.instance.lang.Translate ("monsteregg.title")), false);
			return;
		}
		int receipeIndex = receipes.FindReceipeIndex (item.id);
		if (receipeIndex < 0) {
			GameController.instance.hud.message.Show (GameController.instance.lang.Translate (Definitions.kNeedText).Replace ("%s", GameController.instance.lang.Translate ("monsteregg.title")), false);
			return;
		}

		ReceipesAsset recipe = receipes.GetReceipe (receipeIndex);
		bool checkMats = true;
		for (int i = 0; i < recipe.receipes.Length; i++) {
			if (!GameController.instance.hud.inventory.HaveItems (recipe.receipes [i].itemAsset.id, recipe.receipes [i].quantity)) {
				checkMats = false;
				break;
			}
		}
        if (!checkMats) return;
        // The roll happens before any material is removed. If no rolled result has a prefab,
        // product stays null and the inventory is untouched.
        AssignHatchedEgg(recipe.productAsset);
        if (product == null) return;
		GameController.instance.sound.PlaySfx (Sfx.furnace);
		for (int i = 0; i < recipe.receipes.Length; i++) {
			GameController.instance.hud.inventory.RemoveItems (recipe.receipes [i].itemAsset.id, recipe.receipes [i].quantity);
		}
		quantity = recipe.productQty;
		// The finish time is saved as an absolute Unix-style timestamp, so CheckProduction can
		// resume the hatch after a restart.
		finishTime = (int)Helpers.GetTimeStamp () + recipe.duration;
		bakeRoutine = Timing.RunCoroutine (_BakeIt (recipe.duration), GetInstanceID ().ToString ());
		Save ();
		GameController.instance.Save ();
		MyAnalytics.LogClick (item.title, "Furnace");
    }

    /// <summary>
    /// Rolls exactly one result. The last result that has a prefab wins; if none has one, product
    /// stays null and nothing is taken.
    /// </summary>
    private void AssignHatchedEgg(ItemAsset egg)
    {
        egg.hatchList.lootTable.rdsCount = 1;
        IEnumerator<rds.IRDSObject> enumer = egg.hatchList.lootTable.rdsResult.GetEnumerator();
        while (enumer.MoveNext())
        {
            RDSItem item = enumer.Current as RDSItem;
            if (item.ItemAsset.prefab != null)
                product = item.ItemAsset;
        }
    }
}
