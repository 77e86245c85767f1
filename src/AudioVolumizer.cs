using Alrenix.StackJump.UI;
using UnityEngine;
using Alrenix.StackJump.Gameplay;

/// <summary>
/// Gestione audio del gioco
/// </summary>
public class AudioVolumizer : MonoBehaviour {

    public static AudioVolumizer instance;

    public float musicFadeInTime = 0.5f;
    public float musicFadeOutTime = 0.5f;
    public float musicSoftVolume = 0.4f;
    public float musicFullVolume = 1f;

    private void Awake() {
        instance = this;
    }

    private void Start()
    {
        if (PlayerPrefs.GetInt("PPMuteAudio") == 1)
        {
            Mute(true);
        }
        else
        {
            Mute(false);
        }
    }

    /// <summary>
    /// Setta il volume basso alla categoria specificata
    /// </summary>
    /// <param name="categoryName"> nome categoria </param>
    public void SetVolumeLow(string categoryName)
    {
        AudioController.SetCategoryVolume(categoryName, musicSoftVolume);
    }

    public void DecreaseVolume(string categoryName) {
        StartCoroutine(SetVolume(musicFullVolume, musicSoftVolume, categoryName, musicFadeInTime));
    }

    public void IncreaseVolume(string categoryName)
    {
        StartCoroutine(SetVolume(musicSoftVolume, musicFullVolume, categoryName, musicFadeOutTime));
    }

    /// <summary>
    /// Imposta in maniera graduale il volume 
    /// </summary>
    /// <param name="from"> Volume iniziale </param>
    /// <param name="to"> Volume finale </param>
    /// <param name="categoryName"> Nome categoria </param>
    /// <param name="duration"> Tempo, in secondi, di durata della transazione </param>
    /// <returns></returns>
    private System.Collections.IEnumerator SetVolume(float from, float to, string categoryName, float duration) {
        float curDuration = 0f;
        float curValue = 0;
        float dif = to - from;
        float newVolume = 0;

        while (curDuration < duration) {
            curDuration += Time.deltaTime;
            curValue = curDuration / duration;
            newVolume = from + (dif * curValue);
            AudioController.SetCategoryVolume(categoryName, newVolume);
            yield return new WaitForSeconds(0.01f);
        }

        AudioController.SetCategoryVolume(categoryName, to);
    }

    //Silenzia l'audio
    public void MuteAudio(bool mute)
    {
        PlayerPrefs.SetInt("PPMuteAudio", mute ? 0 : 1);
        AudioController.MuteSound(!mute);
    }
    public void Mute(bool mute)
    {
        PlayerPrefs.SetInt("PPMuteAudio", mute ? 1 : 0);
        AudioController.MuteSound(mute);
        MainMenu.instance.audioToggle.isOn = !mute;
    }
    //Attiva e disattiva l'audio
    public void ToggleMute()
    {
        Mute(PlayerPrefs.GetInt("PPMuteAudio") == 1 ? false : true);
    }
}
