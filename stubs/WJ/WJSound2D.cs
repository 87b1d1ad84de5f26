// Stand-in for the maker's SDK (WJ/LB library): WJSound2D, the sound device: plain, it logs what it plays and keeps the play state.
using System.Collections.Generic;
using UnityEngine;

public static class WJSound2D
{
    public delegate void OnMuteDelegate(bool mute);

    public static event OnMuteDelegate OnMuteCallback;

    private static bool s_mute;
    private static int s_nextId;
    private static readonly Dictionary<int, string> s_playing = new Dictionary<int, string>();

    public static bool Mute
    {
        get { return s_mute; }
        set
        {
            s_mute = value;
            if (OnMuteCallback != null) OnMuteCallback(value);
        }
    }

    public static void PlayBackgroundMusic(string path, float volume = 1f)
    {
        Debug.Log("WJSound2D.PlayBackgroundMusic: " + path);
    }

    public static int PlayEffect(string path, bool loop, float volume = 1f, float delay = 0f)
    {
        Debug.Log("WJSound2D.PlayEffect: " + path + (loop ? " (loop)" : string.Empty));
        s_playing[++s_nextId] = path;
        return s_nextId;
    }

    public static void PlayEffectOneShot(string path, float volume)
    {
        Debug.Log("WJSound2D.PlayEffectOneShot: " + path);
    }

    public static void StopEffect(int id) { s_playing.Remove(id); }
    public static bool IsPlaying(int id) { return s_playing.ContainsKey(id); }
    public static void PauseEffect(int id) { }
    public static void ResumeEffect(int id) { }
}
