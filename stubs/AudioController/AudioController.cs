// Stand-in for ClockStone Audio Toolkit's AudioController (global namespace): plays no sound, keeps what
// plays, each audio ID's pitch, the category volumes and the mute flag, and logs every call.
using System.Collections.Generic;
using UnityEngine;

public class AudioObject
{
    public string audioID;
    public float pitch;
    public bool playing;

    public bool IsPlaying() { return playing; }
}

public static class AudioController
{
    static Dictionary<string, AudioObject> playing;
    static Dictionary<string, float> pitches;
    static Dictionary<string, float> pitchSteps;
    static Dictionary<string, float> categoryVolumes;
    static bool muted;

    static Dictionary<string, AudioObject> Playing { get { return playing ?? (playing = new Dictionary<string, AudioObject>()); } }
    static Dictionary<string, float> Pitches { get { return pitches ?? (pitches = new Dictionary<string, float>()); } }
    static Dictionary<string, float> PitchSteps { get { return pitchSteps ?? (pitchSteps = new Dictionary<string, float>()); } }
    static Dictionary<string, float> CategoryVolumes { get { return categoryVolumes ?? (categoryVolumes = new Dictionary<string, float>()); } }

    // The audio item setting: each play of audioID raises its pitch by this many semitones, until ResetPitch.
    public static void SetPitchIncrease(string audioID, float semitones)
    {
        PitchSteps[audioID] = semitones;
    }

    public static AudioObject Play(string audioID)
    {
        AudioObject o = new AudioObject { audioID = audioID, pitch = GetPitch(audioID), playing = true };
        Playing[audioID] = o;
        float step;
        if (PitchSteps.TryGetValue(audioID, out step)) Pitches[audioID] = o.pitch * Mathf.Pow(2f, step / 12f);
        Debug.Log("AudioController.Play " + audioID + " (pitch " + o.pitch + (muted ? ", muted)" : ")"));
        return o;
    }

    public static bool Stop(string audioID)
    {
        AudioObject o;
        bool wasPlaying = Playing.TryGetValue(audioID, out o);
        if (wasPlaying) { o.playing = false; Playing.Remove(audioID); }
        Debug.Log("AudioController.Stop " + audioID);
        return wasPlaying;
    }

    public static bool IsPlaying(string audioID) { return Playing.ContainsKey(audioID); }

    public static float GetPitch(string audioID)
    {
        float p;
        return Pitches.TryGetValue(audioID, out p) ? p : 1f;
    }

    public static void ResetPitch(string audioID)
    {
        Pitches.Remove(audioID);
        Debug.Log("AudioController.ResetPitch " + audioID);
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        CategoryVolumes[name] = volume;
        Debug.Log("AudioController.SetCategoryVolume " + name + " " + volume);
    }

    public static float GetCategoryVolume(string name)
    {
        float v;
        return CategoryVolumes.TryGetValue(name, out v) ? v : 1f;
    }

    public static void MuteSound(bool mute)
    {
        muted = mute;
        Debug.Log("AudioController.MuteSound " + mute);
    }

    public static bool IsSoundMuted() { return muted; }
}
