/*
 * Steps through an NPC's lines, keeping the lines, the current index and the end callback between
 * calls, so Show must run before Next. Each line is translated as it is shown.
 */
using System;
using UnityEngine;
using TMPro;

/// <summary>
/// An NPC's dialog box: shows the lines one at a time (Next), then closes and calls onEnd.
/// </summary>
public class UI_Conversation : MonoBehaviour
{
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI lineText;
    public Animator portrait;

    string[] lines;
    int line;
    Action onEnd;

    public void Show(string anim, string npcName, string[] lines, Action onEnd = null)
    {
        this.lines = lines;
        this.onEnd = onEnd;
        // lines needs at least one entry, because ShowLine reads index 0 at once.
        line = 0;
        nameText.text = npcName;
        gameObject.SetActive(true);
        portrait.Play(anim);
        ShowLine();
    }

    void ShowLine()
    {
        lineText.text = GameController.instance.lang.Translate(lines[line]);
    }

    public void Next()
    {
        GameController.instance.sound.PlayClick();
        line++;
        if (line < lines.Length)
        {
            ShowLine();
            return;
        }

        gameObject.SetActive(false);
        // The callback is cleared before it runs, so a Show called from inside it keeps its own
        // onEnd.
        Action end = onEnd;
        onEnd = null;
        if (end != null)
            end();
    }
}
