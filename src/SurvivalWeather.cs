using UnityEngine;

/// <summary>
/// Weather effects: now and then rain over a survival zone, snow over the town in December.
/// </summary>
public class SurvivalWeather : MonoBehaviour
{
    public GameObject rain;
    public GameObject snow;

    /// <summary>
    /// Shown, it rains one time in three.
    /// </summary>
    public void ShowWeather(bool show)
    {
        rain.SetActive(show && Random.Range(0, 3) == 0);
        snow.SetActive(false);
    }

    public void Town()
    {
        rain.SetActive(false);
        snow.SetActive(System.DateTime.Now.Month == 12);
    }
}
