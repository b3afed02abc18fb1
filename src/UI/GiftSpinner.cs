/*
 * Gives out a random gift only after a stored timestamp is old enough. FreeSpin compares the
 * current time from Helpers.GetTimeStamp with the last saved spin. Spin records the new time only
 * after the gift fits in the inventory.
 */
using UnityEngine;

/// <summary>
/// One free gift spin a day: the button shows once 24 hours have passed since the last spin.
/// </summary>
public class GiftSpinner : MonoBehaviour
{
    public GameObject freeSpinButton;
    public ItemAsset[] gifts;

    string SavePath
    {
        get
        {
            return Definitions.m_CharacterSavePath + "&tag=freespin";
        }
    }

    bool FreeSpin
    {
        get
        {
            double now = Helpers.GetTimeStamp();
            // 86400 seconds is 24 hours, and with no saved time the first spin is free.
            return !ES2.Exists(SavePath) || now - ES2.Load<double>(SavePath) >= 86400d;
        }
    }

    public void CheckForFreeSpin()
    {
        freeSpinButton.SetActive(FreeSpin);
    }

    public void Spin()
    {
        GameController.instance.sound.PlayClick();
        if (!FreeSpin)
            return;

        ItemAsset gift = gifts[Random.Range(0, gifts.Length)];
        if (!GameController.instance.hud.inventory.AddToInventory(gift, gift.Quantity))
        {
            GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
            // Returning before the timestamp is saved keeps the spin available after a full
            // inventory.
            return;
        }

        double now = Helpers.GetTimeStamp();
        ES2.Save(now, SavePath);
        GameController.instance.Save();
        CheckForFreeSpin();
    }
}
