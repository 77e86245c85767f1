// Stand-in for ClockStone Audio Toolkit's AudioController (global namespace): plays no sound, keeps what
// plays and the mute flag, and logs every call.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unlike the ClockStone Audio Toolkit, this stub plays no sound. It only records started IDs until
/// Stop, keeps the mute flag and logs each call.
/// </summary>
public class AudioObject
{
    public string audioID;
}

public static class AudioController
{
    static Dictionary<string, AudioObject> playing;
    static bool muted;

    static Dictionary<string, AudioObject> Playing { get { return playing ?? (playing = new Dictionary<string, AudioObject>()); } }

    public static AudioObject Play(string audioID)
    {
        AudioObject o = new AudioObject { audioID = audioID };
        Playing[audioID] = o;
        Debug.Log("AudioController.Play " + audioID + (muted ? " (muted)" : ""));
        return o;
    }

    public static bool Stop(string audioID)
    {
        bool wasPlaying = Playing.Remove(audioID);
        Debug.Log("AudioController.Stop " + audioID);
        return wasPlaying;
    }

    public static bool IsPlaying(string audioID) { return Playing.ContainsKey(audioID); }

    public static void ResetPitch(string audioID)
    {
        Debug.Log("AudioController.ResetPitch " + audioID);
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        Debug.Log("AudioController.SetCategoryVolume " + name + " " + volume);
    }

    public static void MuteSound(bool mute)
    {
        muted = mute;
        Debug.Log("AudioController.MuteSound " + mute);
    }

    public static bool IsSoundMuted() { return muted; }
}
