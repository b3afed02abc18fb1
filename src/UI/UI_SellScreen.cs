/*
 * Opens and closes the sell panel and switches the inventory's selling flag with it, so dropped
 * items are sold only while the panel is up; the price shown starts at zero each time it opens.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// While open, items dropped on the sell area are sold (InventoryManager.selling).
/// </summary>
public class UI_SellScreen : MonoBehaviour
{
    public TextMeshProUGUI price;

    public bool Active
    {
        get
        {
            return gameObject.activeInHierarchy;
        }
    }

    public void Show()
    {
        GameController.instance.sound.PlayClick();
        gameObject.SetActive(true);
        GameController.instance.hud.inventory.selling = true;
        SetPrice(0);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        GameController.instance.hud.inventory.selling = false;
    }

    public void SetPrice(int value)
    {
        price.text = Definitions.PriceString(value);
    }
}
