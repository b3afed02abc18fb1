/*
 * Plays sound effects and background music through InAudio and keeps the player's sound and music
 * switches in PlayerPrefs, where 1 or a missing key means on. musicGroups is indexed by role: 0
 * day, 1 night, 2 arena, 3 spin shop, 4 boss, 5 Christmas. currentMusic is the one track that the
 * play, pause and switch methods act on. Start applies the stored switches before fading in the
 * first track, and the Play*Music methods cross-fade from currentMusic to their own group through
 * SwitchMusic.
 */
using CodeStage.AntiCheat.ObscuredTypes;
public class SoundController : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    private InAudioNode soundNode;

    public InMusicGroup[] musicGroups;
    /// <summary>
    /// Null until Start or a Play*Music method picks a group; a Play*Music call before Start sets
    /// it without playing, and Start then fades that group in.
    /// </summary>
    private InMusicGroup currentMusic;
    /// <summary>
    /// Main camera object that every sound effect plays on; it is set in Start, so PlaySfx relies
    /// on Start having run.
    /// </summary>
    private UnityEngine.GameObject cam;

    private void Start() {
        this.cam = UnityEngine.Camera.main.gameObject;
        bool soundOn = UnityEngine.PlayerPrefs.GetInt("sound", 1) == 1;
        bool musicOn = UnityEngine.PlayerPrefs.GetInt("music", 1) == 1;
        if (this.currentMusic == null) {
            // In December the Christmas group (index 5) replaces day music as the starting track,
            // so musicGroups needs at least six entries.
            if (System.DateTime.Now.Month == 12)
                this.currentMusic = this.musicGroups[5];
            else
                this.currentMusic = this.musicGroups[0];
        }
        // Mute and volume states are applied before playback starts.
        this.SoundToggle(soundOn);
        this.MusicToggle(musicOn);
        InAudio.Music.PlayWithFadeIn(this.currentMusic, 0.5f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
    }

    /// <summary>
    /// Flips the stored switch, e.g. a stored 1 becomes 0, and applies it; the click is played
    /// before the change takes effect.
    /// </summary>
    public void ToggleSound(bool log = true) {
        GameController.instance.sound.PlayClick();
        bool soundOn = UnityEngine.PlayerPrefs.GetInt("sound", 1) == 1;
        soundOn = !soundOn;
        if (log)
            MyAnalytics.LogClick("Turning sound " + (soundOn ? "ON" : "OFF"), "Click");
        UnityEngine.PlayerPrefs.SetInt("sound", soundOn ? 1 : 0);
        this.SoundToggle(soundOn);
    }

    public void ToggleMusic(bool log = true) {
        GameController.instance.sound.PlayClick();
        bool musicOn = UnityEngine.PlayerPrefs.GetInt("music", 1) == 1;
        musicOn = !musicOn;
        if (log)
            MyAnalytics.LogClick("Turning music " + (musicOn ? "ON" : "OFF"), "Click");
        UnityEngine.PlayerPrefs.SetInt("music", musicOn ? 1 : 0);
        this.MusicToggle(musicOn);
    }

    /// <summary>
    /// Reads the mute state of currentMusic only, while MusicToggle mutes every group alike.
    /// </summary>
    public bool MusicOn {
        get {
            return !InAudio.Music.IsMuted(this.currentMusic);
        }
    }

    public void PlaySfx(Sfx sfx) {
        if (sfx == Sfx.none)
            return;
        // The enum value is used as an index into soundNode's children, so the Sfx order must
        // match the child order; none is skipped.
        InAudio.Play(this.cam, this.soundNode._getChildren[(int)sfx], null);
    }

    /// <summary>
    /// Stop and Play act on currentMusic only, with no fades.
    /// </summary>
    public void PauseMusic(bool pause) {
        if (pause)
            InAudio.Music.Stop(this.currentMusic);
        else
            InAudio.Music.Play(this.currentMusic);
    }

    public void PlayClick() {
        this.PlaySfx(Sfx.click);
    }

    private void MusicToggle(bool on) {
        for (int index = 0; index < this.musicGroups.Length; ++index)
            InAudio.Music.Mute(this.musicGroups[index], !on);
    }

    /// <summary>
    /// Sound effects are silenced by setting the folder volume to 0 rather than by muting, so
    /// PlaySfx still runs.
    /// </summary>
    private void SoundToggle(bool on) {
        InAudio.SetVolumeForAudioFolder(this.soundNode, on ? 1f : 0f);
    }

    private void PlayMusic() {
        InAudio.Music.PlayWithFadeIn(this.currentMusic, 0.5f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
    }

    /// <summary>
    /// Fades out over 0.25 s, then restarts the same track with a fade-in after 3 s through Invoke,
    /// which finds PlayMusic by its name string.
    /// </summary>
    public void PauseAndResumeCurrentMusic() {
        InAudio.Music.FadeAndStop(this.currentMusic, 0.25f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
        this.Invoke("PlayMusic", 3f);
    }

    private void SwitchMusic(InMusicGroup from, InMusicGroup to, float volumn = 1f) {
        // Switching to the track that is already playing does nothing; the same track while
        // stopped is restarted.
        if (from == to && InAudio.Music.IsPlaying(from))
            return;
        this.currentMusic = to;
        if (from != null)
            InAudio.Music.FadeAndStop(from, volumn, 1f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
        InAudio.Music.PlayWithFadeIn(to, volumn, 1f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
    }

    public void PlayDayMusic() {
        // Cross-fades to day music only when another track is current; with none, it records the
        // choice without playing it. Day music that is current but stopped is left as it is.
        if (this.currentMusic != null && this.currentMusic != this.musicGroups[0])
            this.SwitchMusic(this.currentMusic, this.musicGroups[0], 1f);
        else if (this.currentMusic == null)
            this.currentMusic = this.musicGroups[0];
    }

    /// <summary>
    /// Same pattern as PlayDayMusic for index 1; the arena, spin shop, boss and Christmas methods
    /// follow it for indices 2 to 5.
    /// </summary>
    public void PlayNightMusic() {
        if (this.currentMusic != null && this.currentMusic != this.musicGroups[1])
            this.SwitchMusic(this.currentMusic, this.musicGroups[1], 1f);
        else if (this.currentMusic == null)
            this.currentMusic = this.musicGroups[1];
    }

    public void PlayArenaMusic() {
        if (this.currentMusic != null && this.currentMusic != this.musicGroups[2])
            this.SwitchMusic(this.currentMusic, this.musicGroups[2], 1f);
        else if (this.currentMusic == null)
            this.currentMusic = this.musicGroups[2];
    }

    public void PlaySpinShop() {
        if (this.currentMusic != null && this.currentMusic != this.musicGroups[3])
            this.SwitchMusic(this.currentMusic, this.musicGroups[3], 1f);
        else if (this.currentMusic == null)
            this.currentMusic = this.musicGroups[3];
    }

    public void PlayBossMusic() {
        if (this.currentMusic != null && this.currentMusic != this.musicGroups[4])
            this.SwitchMusic(this.currentMusic, this.musicGroups[4], 1f);
        else if (this.currentMusic == null)
            this.currentMusic = this.musicGroups[4];
    }

    public void PlayXMASMusic() {
        if (this.currentMusic != null && this.currentMusic != this.musicGroups[5])
            this.SwitchMusic(this.currentMusic, this.musicGroups[5], 1f);
        else if (this.currentMusic == null)
            this.currentMusic = this.musicGroups[5];
    }

    public void PlayTownMusic() {
        // December overrides the time of day; otherwise GameController.instance.time.dayTime picks
        // day or night music.
        if (System.DateTime.Now.Month == 12) {
            this.PlayXMASMusic();
        }
        else {
            if (GameController.instance.time.dayTime)
                this.PlayDayMusic();
            else
                this.PlayNightMusic();
        }
    }
}
