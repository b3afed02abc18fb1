/*
 * Holds the zones by teleporter index and lists them with their costs when shown. On activation,
 * only the master client can act: it pays the zone's item cost from its inventory and then opens
 * that zone's teleporter in town.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using TMPro;

/// <summary>
/// The town's portal board: the host opens one zone's teleporter, paying the zone's cost.
/// </summary>
public class UI_Teleport : MonoBehaviour
{
    public TextMeshProUGUI zoneList;

    List<ZoneAsset> zones = new List<ZoneAsset>();

    public void AddZone(int index, ZoneAsset zone)
    {
        // Pads the list with nulls so a zone can be set at any index; adding index 3 to an empty
        // list gives three nulls and then the zone. Show reads a title from every slot, so each
        // index below the highest needs a zone before Show runs.
        while (zones.Count <= index)
            zones.Add(null);
        zones[index] = zone;
    }

    public void Show()
    {
        GameController.instance.sound.PlayClick();
        LanguageController lang = GameController.instance.lang;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < zones.Count; i++)
        {
            sb.Append(i).Append(". ").Append(lang.Translate(zones[i].zoneTitle));
            if (zones[i].cost > 0)
                sb.Append(" - ").Append(zones[i].cost).Append(' ').Append(zones[i].costAsset.Title);
            sb.AppendLine();
        }
        zoneList.text = sb.ToString();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Activate(int index)
    {
        GameController.instance.sound.PlayClick();
        if (!PhotonNetwork.isMasterClient)
        {
            GameController.instance.hud.message.Show(Definitions.kNotHost, true);
            return;
        }

        ZoneAsset zone = zones[index];
        if (zone.cost > 0)
        {
            if (!GameController.instance.hud.inventory.HaveItems(zone.costAsset.id, zone.cost))
            {
                GameController.instance.hud.message.Show(Definitions.kZoneCostNeed, true);
                return;
            }
            // The cost is taken only after the check passes, so a short inventory loses nothing.
            GameController.instance.hud.inventory.RemoveItems(zone.costAsset.id, zone.cost);
        }

        GameController.instance.town.EnableTeleporter(index);
        Hide();
    }
}
