// Stand-in for the InAudio sound system: keeps what plays, its volumes and mutes; plays no sound.
using System.Collections.Generic;
using UnityEngine;

// A sound (or folder of sounds, its children) in the audio tree.
public class InAudioNode : MonoBehaviour
{
    public List<InAudioNode> _getChildren = new List<InAudioNode>();
    public float volume = 1f;
}

public class InMusicNode : MonoBehaviour
{
    public bool playing, muted;
}

public class InMusicGroup : InMusicNode
{
}

public class AudioParameters
{
}

public class InAudioLeanTween
{
    public enum LeanTweenType
    {
        easeInOutQuad
    }
}

public static class InAudio
{
    // The name of the last sound node or music group played, for the host's screen to show.
    public static string LastPlayed { get; private set; }

    static InAudio()
    {
        Engine.Resetting += () => LastPlayed = null;
    }

    public static void Play(GameObject emitter, InAudioNode node, AudioParameters parameters = null)
    {
        LastPlayed = node.name;
    }

    public static void SetVolumeForAudioFolder(InAudioNode folder, float volume)
    {
        folder.volume = volume;
    }

    public static class Music
    {
        public static void Play(InMusicGroup group)
        {
            group.playing = true;
            LastPlayed = group.name;
        }

        public static void PlayWithFadeIn(InMusicGroup group, float duration, InAudioLeanTween.LeanTweenType tweenType)
        {
            Play(group);
        }

        public static void PlayWithFadeIn(InMusicGroup group, float targetVolume, float duration, InAudioLeanTween.LeanTweenType tweenType)
        {
            Play(group);
        }

        public static void Stop(InMusicNode node)
        {
            node.playing = false;
        }

        public static void FadeAndStop(InMusicNode node, float duration, InAudioLeanTween.LeanTweenType tweenType)
        {
            Stop(node);
        }

        public static void FadeAndStop(InMusicNode node, float targetVolume, float duration, InAudioLeanTween.LeanTweenType tweenType)
        {
            Stop(node);
        }

        public static void Mute(InMusicNode node, bool mute)
        {
            node.muted = mute;
        }

        public static bool IsMuted(InMusicNode node)
        {
            return node.muted;
        }

        public static bool IsPlaying(InMusicNode node)
        {
            return node.playing;
        }
    }
}
