using UnityEngine;
using TMPro;

public class UI_Gems : MonoBehaviour
{
    public TextMeshProUGUI inGameGemCount;

    void Awake()
    {
        // GameController reads this text as a number at start.
        inGameGemCount.text = "0";
    }

    public void UpdateGemCount(int gems)
    {
        inGameGemCount.text = gems.ToString();
    }
}
