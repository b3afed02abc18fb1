using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game over screen, with a snapshot of the moment (TakeScreenShot puts it in screenshotImage).
/// </summary>
public class UI_GameOver : MonoBehaviour
{
    public Image screenshotImage;

    public void Show()
    {
        GameController.instance.screenshot.ScreenIt();
        gameObject.SetActive(true);
    }
}
