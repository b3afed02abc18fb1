using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// After death: counts down the seconds left to be resurrected by a teammate, then returns the
/// player to town.
/// </summary>
public class UI_DeathCountDown : MonoBehaviour
{
    public TextMeshProUGUI text;

    Coroutine countDown;

    public void StartCountDown(int seconds)
    {
        EndCountDown();
        countDown = StartCoroutine(_CountDown(seconds));
    }

    IEnumerator _CountDown(int seconds)
    {
        text.gameObject.SetActive(true);
        for (int s = seconds; s > 0; s--)
        {
            text.text = GameController.instance.lang.Translate(Definitions.kBeResurrectedText).Replace("%d", s.ToString());
            yield return new WaitForSeconds(1f);
        }
        text.gameObject.SetActive(false);
        countDown = null;
        GameController.instance.BackToTown();
    }

    public void EndCountDown()
    {
        if (countDown != null)
            StopCoroutine(countDown);
        countDown = null;
        text.gameObject.SetActive(false);
    }
}
