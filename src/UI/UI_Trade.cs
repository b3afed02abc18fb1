/*
 * Holds one chosen item stack and an asking price, which starts at the item's sell price times the
 * quantity. On confirm, it moves the stack from the inventory onto the player's trade node at that
 * price. Show clears the chosen item each time the panel opens.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Puts an inventory stack on the player's own trade node at a chosen price.
/// </summary>
public class UI_Trade : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI itemText;
    public TextMeshProUGUI priceText;

    ItemAsset item;
    int qty;
    int price;

    public bool Active
    {
        get
        {
            return gameObject.activeInHierarchy;
        }
    }

    public void Show()
    {
        SetItem(null, 0);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetItem(ItemAsset item, int qty)
    {
        this.item = item;
        this.qty = qty;
        icon.enabled = item != null;
        icon.sprite = item != null ? item.sprite : null;
        itemText.text = item != null ? item.Title + " x" + qty : string.Empty;
        // With no item, the 0 passed here becomes the floor of 1 in SetPrice; with sell price 5
        // and quantity 3, the price starts at 15.
        SetPrice(item != null ? item.sellPrice * qty : 0);
    }

    /// <summary>
    /// The price buttons (+/- 1, 10, 100); it never goes below 1.
    /// </summary>
    public void AddPrice(int amount)
    {
        SetPrice(price + amount);
    }

    void SetPrice(int value)
    {
        // Floor of 1: at price 5, AddPrice(-10) leaves 1, not -5.
        price = Mathf.Max(1, value);
        priceText.text = Definitions.PriceString(price);
    }

    public void Confirm()
    {
        GameController.instance.sound.PlayClick();
        if (item == null)
            return;

        // The node only takes items that have a prefab.
        if (!item.canTrade || item.prefab == null)
        {
            GameController.instance.hud.message.Show(Definitions.kCantSellText, true);
            return;
        }

        // The quantity set earlier is checked against the inventory at confirm time; when it falls
        // short, nothing is removed and nothing is loaded.
        if (!GameController.instance.hud.inventory.HaveItems(item.id, qty))
        {
            GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kMissingItem).Replace("%s", item.Title), true);
            return;
        }

        GameController.instance.hud.inventory.RemoveItems(item.id, qty);
        GameController.instance.myTradeNode.LoadItem(item.id, qty, price);
        GameController.instance.sound.PlaySfx(Sfx.sell);
        Hide();
    }
}
