/*
 * Shows a translated question with two button labels, used as given, and stores one callback per
 * answer; either button closes the prompt and runs its own callback.
 */
using System;
using UnityEngine;
using TMPro;

public class UI_YesNoPrompt : MonoBehaviour
{
    public TextMeshProUGUI text;
    public TextMeshProUGUI yesText;
    public TextMeshProUGUI noText;

    Action yes;
    Action no;

    public void ShowPrompt(string text, Action yes, string yesText, Action no, string noText)
    {
        this.text.text = GameController.instance.lang.Translate(text);
        this.yesText.text = yesText;
        this.noText.text = noText;
        this.yes = yes;
        this.no = no;
        gameObject.SetActive(true);
    }

    public void Yes()
    {
        Close(yes);
    }

    public void No()
    {
        Close(no);
    }

    void Close(Action answer)
    {
        GameController.instance.sound.PlayClick();
        gameObject.SetActive(false);
        // Both callbacks are cleared before the answer runs, so an answer that opens a new prompt
        // does not have that prompt's callbacks wiped afterwards.
        yes = null;
        no = null;
        if (answer != null)
            answer();
    }
}
