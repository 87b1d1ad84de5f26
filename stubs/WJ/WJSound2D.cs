// Stand-in for the maker's SDK (WJ/LB library): WJSound2D, the sound device: plain, it logs what it plays and keeps the play state
// (a loop plays until stopped, a one-shot effect for its 1 s placeholder length in the frame loop).
using System.Collections.Generic;
using UnityEngine;

public static class WJSound2D
{
    public delegate void OnMuteDelegate(bool mute);

    public static event OnMuteDelegate OnMuteCallback;

    private static bool s_mute;
    private static int s_nextId;
    private const float PlaceholderLength = 1f;
    private static readonly Dictionary<int, float> s_playingUntil = new Dictionary<int, float>();

    static WJSound2D()
    {
        Engine.AddHooks(null, s_playingUntil.Clear);
    }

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
        s_playingUntil[++s_nextId] = loop ? float.PositiveInfinity : Engine.Time + delay + PlaceholderLength;
        return s_nextId;
    }

    public static void PlayEffectOneShot(string path, float volume)
    {
        Debug.Log("WJSound2D.PlayEffectOneShot: " + path);
    }

    public static void StopEffect(int id) { s_playingUntil.Remove(id); }

    public static bool IsPlaying(int id)
    {
        float until;
        return s_playingUntil.TryGetValue(id, out until) && Engine.Time < until;
    }

    public static void PauseEffect(int id) { }
    public static void ResumeEffect(int id) { }
}
