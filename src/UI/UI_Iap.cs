/*
 * Fills in each buy button as the store reports its product, and passes a click on to
 * pppp.BuyProductID with the id stored at that button's index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using TMPro;

/// <summary>
/// The gem packs: one buy button per store product, with its gems and price.
/// </summary>
public class UI_Iap : MonoBehaviour
{
    public Button[] buttons;
    public TextMeshProUGUI[] prices;

    string[] productIds;

    public void InitIAP(Product product, string id, int index)
    {
        // The id array is created on first use and sized to buttons, so index must be below
        // buttons.Length.
        if (productIds == null)
            productIds = new string[buttons.Length];

        productIds[index] = id;
        prices[index].text = Definitions.GemPrice(PPPP.coinsValue[index]) + " " + product.metadata.localizedPriceString;
        buttons[index].interactable = true;
    }

    public void Buy(int index)
    {
        GameController.instance.sound.PlayClick();
        // A button whose product has not been reported yet does nothing beyond the click sound.
        if (productIds != null && productIds[index] != null)
            GameController.instance.pppp.BuyProductID(productIds[index]);
    }
}
