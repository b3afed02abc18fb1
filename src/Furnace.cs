/*
 * Timed crafting station. An interaction with an ingredient consumes a recipe's materials from the
 * HUD inventory, stores the product, quantity and finish timestamp, and starts a Timing coroutine
 * that shakes the sprite until the bake ends. IsReady shows a bubble with the product icon. The
 * next interaction calls TakeItem, which moves the product into the inventory, then Reset clears
 * the state and deletes the save. State survives restarts in a five-int ES2 array: Start loads it,
 * and CheckProduction, invoked three seconds later, resumes or finishes the bake. Every coroutine
 * is tagged with the instance id, so one KillCoroutines call stops both the bake and the shake.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;

public class Furnace : Machine
{
	public ReceipesAssetList receipes;
	public Sprite[] spriteVariants;
    public string saveTag;
    public Sfx bakeSound;

	protected int actualReceipeIndex = -1;
	protected int finishTime;
	protected int quantity;
	protected ItemAsset product;
	protected bool ready;
	protected int furnaceId;
	protected SpriteRenderer productSprite;
	protected GameObject bubble;

	protected IEnumerator<float> bakeRoutine;
	protected IEnumerator<float> shakeRoutine;
    protected string savePath;
    /// <summary>
    /// The first four slots hold finish time, quantity, product id and recipe index, in that order.
    /// </summary>
    protected int[] saveData = new int[5];

    /// <summary>
    /// When no save exists nothing is restored, so product stays null from Setup and
    /// CheckProduction does nothing.
    /// </summary>
    void Load() {
        if (ES2.Exists(savePath))
        {
            saveData = ES2.LoadArray<int>(savePath);
            finishTime = saveData[0];
            quantity = saveData[1];
            product = GameController.instance.itemList.Item(saveData[2]);
            actualReceipeIndex = saveData[3];
        }
    }
    /// <summary>
    /// product must be non-null, because its id is written. Both BakeItem paths save only after a
    /// product has been assigned.
    /// </summary>
    protected void Save()
    {
        saveData[0] = finishTime;
        saveData[1] = quantity;
        saveData[2] = product.id;
        saveData[3] = actualReceipeIndex;
        ES2.Save(saveData, savePath);
    }

    protected override void Setup()
	{
        // Appending saveTag keeps each furnace's entry separate within the character save file.
        // Two furnaces with the same saveTag would overwrite each other's state.
        savePath = Definitions.m_CharacterSavePath + saveTag;
        // The prefab layout must have the bubble as child 1, with a SpriteRenderer for the product
        // icon on its child 0.
        bubble = myTransform.GetChild(1).gameObject;
		productSprite = myTransform.GetChild (1).GetChild (0).GetComponent<SpriteRenderer> ();
		bubble.SetActive (false);
        product = null;
	}

	private void Start()
	{
		sprite.sprite = spriteVariants [0];
        Load();
        Invoke("CheckProduction", 3);
	}

	/// <summary>
	/// This parameterless method is a separate overload and does not override Machine's
	/// CheckProduction(int, int, bool).
	/// </summary>
	public virtual void CheckProduction()
    {
		if (product != null) {
            // Without a confirmed server time, or when the device's UTC clock is more than a day
            // past ServerCheck.TS, the saved finish time is ignored and a fixed 600 s bake
            // starts instead.
            if (ServerCheck.UPDATED == false)
            {
                bakeRoutine = Timing.RunCoroutine(_BakeIt(600f), GetInstanceID().ToString());
                return;
            }
			if (System.DateTime.UtcNow.AddDays(-1) > Helpers.ConvertFromUnixTimestamp(ServerCheck.TS)){
                bakeRoutine = Timing.RunCoroutine(_BakeIt(600f), GetInstanceID().ToString());
                return;
            }
			// Example: with finishTime 1000 and now 940, the bake resumes with a 60 s wait. With
			// now 1001 the product is ready at once. With now exactly 1000, the else branch runs
			// with a 0 s wait.
			if ((int)Helpers.GetTimeStamp () > finishTime) {
				IsReady ();
			} else {
				float time = finishTime - (int)Helpers.GetTimeStamp ();
				bakeRoutine = Timing.RunCoroutine (_BakeIt (time), GetInstanceID().ToString());
			}
		}
    }

	public override void Interact (ItemAsset item) {
		BakeItem (item);
	}

    /// <summary>
    /// Base flow: collect if a product exists; otherwise find the recipe by the offered item's id.
    /// Every ingredient is checked before any is removed, so a failed check leaves the inventory
    /// unchanged.
    /// </summary>
    public virtual void BakeItem(ItemAsset item)
    {
        if (product != null)
        {
            TakeItem();
            return;
        }
        if (item == null)
        {
            return;
        }
        int recipeIndex = receipes.FindReceipeIndex(item.id);
        if (recipeIndex < 0)
        {
            return;
        }
        actualReceipeIndex = recipeIndex;

        ReceipesAsset recipe = receipes.GetReceipe(recipeIndex);
        bool checkMats = true;
        for (int i = 0; i < recipe.receipes.Length; i++)
        {
            if (!GameController.instance.hud.inventory.HaveItems(recipe.receipes[i].itemAsset.id, recipe.receipes[i].quantity))
            {
                checkMats = false;
                break;
            }
        }

        if (!checkMats)
        {
            GameController.instance.hud.message.Show(Definitions.kMissingMaterialsText, true);
            return;
        }
        GameController.instance.sound.PlaySfx(bakeSound);
        for (int i = 0; i < recipe.receipes.Length; i++)
        {
            GameController.instance.hud.inventory.RemoveItems(recipe.receipes[i].itemAsset.id, recipe.receipes[i].quantity);
        }
        quantity = recipe.productQty;
        product = recipe.productAsset;
        finishTime = (int)Helpers.GetTimeStamp() + recipe.duration;
        bakeRoutine = Timing.RunCoroutine(_BakeIt(recipe.duration), GetInstanceID().ToString());
        // The furnace state and then the game are saved right after the materials are removed, so
        // both are written together.
        Save();
        GameController.instance.Save();
        MyAnalytics.LogClick(item.title, "Furnace");
        // Per-product counters are kept in the character save. Two fixed product ids have their
        // own tags, and other recipes with log set count under the product asset's name. Each
        // started bake adds one.
        if (recipe.productAsset.id == 323225)//fire
        {
            int fireSmelts = 0;
            if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=firesmelt"))
            {
                fireSmelts = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=firesmelt");
            }
            fireSmelts++;
            ES2.Save<int>(fireSmelts, Definitions.m_CharacterSavePath + "&tag=firesmelt");
        }
        else if (recipe.productAsset.id == 267920)//erbiumingot
        {
            int erbiumSmelts = 0;
            if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=erbiumsmelt"))
            {
                erbiumSmelts = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=erbiumsmelt");
            }
            erbiumSmelts++;
            ES2.Save<int>(erbiumSmelts, Definitions.m_CharacterSavePath + "&tag=erbiumsmelt");
        }
        else if(recipe.log)
        {
            int log = 0;
            if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=" + recipe.productAsset.name))
            {
                log = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=" + recipe.productAsset.name);
            }
            log++;
            ES2.Save<int>(log, Definitions.m_CharacterSavePath + "&tag=" + recipe.productAsset.name);
        }
    }

    /// <summary>
    /// Switches to the working sprite and starts the shake under the same instance-id tag as the
    /// bake.
    /// </summary>
    protected IEnumerator<float> _BakeIt(float time) {
		sprite.sprite = spriteVariants [1];
		//shake
		shakeRoutine = Timing.RunCoroutine(_Shake(), GetInstanceID().ToString());
        yield return Timing.WaitForSeconds(time);
		IsReady ();
	}

	IEnumerator<float> _Shake()
	{
		while (!ready)
		{
			// While not ready, the sprite shakes for 0.5 s and then pauses, repeating every 2.5 s.
			spriteTransform.DOShakePosition (0.5f, 0.1f, 10, 90, false, true);
			yield return Timing.WaitForSeconds (2.5f);
		}
	}

	protected void IsReady()
    {
		// Killing by tag ends the shake and also the bake coroutine that may have called IsReady.
		Timing.KillCoroutines (GetInstanceID ().ToString ());
		ready = true;
		bubble.SetActive (true);
		 sprite.sprite = spriteVariants [0];
		productSprite.sprite = product.sprite;
	}

	public void TakeItem()
	{
		if (ready)
		{
            GameController.instance.sound.PlaySfx(Sfx.loot);
            // If the inventory is full, nothing is reset, so the product stays in the furnace and
            // the player can try again.
            if (GameController.instance.hud.inventory.AddToInventory(product, quantity, false))
            {
                Reset();
                GameController.instance.Save();
            }
            else
            {
                GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
            }
		}
	}

	protected virtual void Reset() {
		Timing.KillCoroutines (GetInstanceID ().ToString ());
		bubble.SetActive (false);
		ready = false;
		// -1 marks an empty furnace in memory. The save entry is deleted rather than rewritten, so
		// the next Load finds nothing.
		finishTime = quantity = -1;
		product = null;
		productSprite.sprite = null;
		ES2.Delete(savePath);
	}
}
