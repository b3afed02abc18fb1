/*
 * Fills the info panel from an ItemAsset. Show sets the icon, title and description and builds a
 * stat line that depends on the item's kind. ShowCraft shows the recipe's product the same way,
 * then fills the ingredient icons and counts for the recipe's entries.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Describes an item (title, description, stats) or, for crafting, a recipe's ingredients.
/// </summary>
public class UI_ItemInfo : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI title;
    public TextMeshProUGUI desc;
    public TextMeshProUGUI stats;

    public Image[] ingredientIcons;
    public TextMeshProUGUI[] ingredientQty;

    public void Show(ItemAsset item)
    {
        // A null item hides the icon and empties all three texts.
        icon.enabled = item != null;
        if (item == null)
        {
            title.text = desc.text = stats.text = string.Empty;
            return;
        }

        icon.sprite = item.sprite;
        title.text = item.Title;
        desc.text = item.Desc;
        stats.text = Stats(item);
    }

    string Stats(ItemAsset item)
    {
        string s = string.Empty;
        if (item.Equipment || item.Ring)
        {
            // Weapons show MeleeAttack and magic items show MagicAttack; other equipment and rings
            // show their extra attack values instead.
            s = Definitions.AtkStr(item.Weapon ? item.MeleeAttack : item.extraAtk) + " " + Definitions.MAtkStr(item.magic ? item.MagicAttack : item.extraMagicAtk) + " "
                + Definitions.DefStr(item.Def) + " " + Definitions.HpStr(item.HP) + " " + Definitions.MpStr(item.extraMP) + " " + Definitions.StaminaStr(item.extraStam);
            if (item.Weapon)
                s += " " + Definitions.SpdStr(item.WeaponSpeed);
        }
        else if (item.Food)
        {
            s = Definitions.HpStr(item.hp) + " " + Definitions.StaminaStr(item.energy);
        }

        // The price is added for any sellable item, so a sellable item that is not equipment, a
        // ring or food shows a space and then the price.
        if (item.sellable)
            s += " " + Definitions.PriceString(item.sellPrice);
        return s;
    }

    public void ShowCraft(ReceipesAsset recipe)
    {
        Show(recipe.productAsset);
        for (int i = 0; i < ingredientIcons.Length; i++)
        {
            // Icons past the recipe's ingredient count are hidden and blanked; for example, a
            // two-ingredient recipe with four icons fills icons 0 and 1 and clears 2 and 3.
            bool used = i < recipe.receipes.Length;
            ingredientIcons[i].enabled = used;
            ingredientIcons[i].sprite = used ? recipe.receipes[i].itemAsset.sprite : null;
            ingredientQty[i].text = used ? "x" + recipe.receipes[i].quantity : string.Empty;
        }
    }
}
