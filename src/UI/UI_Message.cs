using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// A one-line notice that hides itself after a few seconds; important ones stay longer, in
/// another colour.
/// </summary>
public class UI_Message : MonoBehaviour
{
    public TextMeshProUGUI text;

    Coroutine hiding;

    public void Show(string message, bool important = false)
    {
        text.text = GameController.instance.lang.Translate(message);
        text.color = important ? new Color(1f, 0.85f, 0.2f, 1f) : Color.white;
        text.gameObject.SetActive(true);

        if (hiding != null)
            StopCoroutine(hiding);
        hiding = StartCoroutine(_Hide(important ? 4f : 2.5f));
    }

    IEnumerator _Hide(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        text.gameObject.SetActive(false);
        hiding = null;
    }
}
