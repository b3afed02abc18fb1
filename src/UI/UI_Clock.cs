using UnityEngine;
using TMPro;

/// <summary>
/// The day counter shown while in a zone.
/// </summary>
public class UI_Clock : MonoBehaviour
{
    public TextMeshProUGUI dayText;

    public void SetDay(int day)
    {
        dayText.text = GameController.instance.lang.Translate(Definitions.kDayText).Replace("%d", day.ToString());
    }

    public void ShowDay(bool show)
    {
        dayText.gameObject.SetActive(show);
    }
}
