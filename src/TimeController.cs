using UnityEngine;

/// <summary>
/// The day cycle while playing: day, sunset, dusk, then night, tinting the background and switching
/// the town music between day and night. Each new day counts up on the HUD clock.
/// </summary>
public class TimeController : MonoBehaviour
{
    /// <summary>
    /// Seconds in a whole day; the last 30% of it is night.
    /// </summary>
    public float dayLength = 240f;
    public bool dayTime = true;
    public int day = 1;

    float clock;
    int phase;

    void Update()
    {
        if (!GameController.instance.Playing)
            return;
        clock += Time.deltaTime;
        if (clock >= dayLength)
        {
            clock -= dayLength;
            day++;
            GameController.instance.hud.clock.SetDay(day);
        }
        float t = clock / dayLength;
        SetPhase(t < 0.5f ? 0 : t < 0.6f ? 1 : t < 0.7f ? 2 : 3);
    }

    void SetPhase(int p)
    {
        if (p == phase)
            return;
        phase = p;
        GameController gc = GameController.instance;
        if (p == 0)
            gc.background.Day();
        else if (p == 1)
            gc.background.SunSet();
        else if (p == 2)
            gc.background.Dusk();
        else
            gc.background.Night();

        bool wasDay = dayTime;
        dayTime = p != 3;
        if (wasDay != dayTime && gc.map.myCurrentZone == -1)
            gc.sound.PlayTownMusic();
    }

    public float CurrentTime { get { return clock; } }

    /// <summary>
    /// From the master, or a resumed survival save; the phase follows on the next frame.
    /// </summary>
    public void SetTime(float time, int day)
    {
        clock = time;
        this.day = day;
        GameController.instance.hud.clock.SetDay(day);
    }

    public void Reset()
    {
        clock = 0;
        day = 1;
        phase = 0;
        dayTime = true;
    }
}
