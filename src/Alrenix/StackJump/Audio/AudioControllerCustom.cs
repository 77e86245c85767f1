/*
 * Plays the game's music and sound effects through one persistent instance reached via the static
 * field _. Start keeps the first instance, lowers the mixer's MusicVolume and applies the saved
 * mute flag. Update then restarts the music from a fixed offset whenever it ends or stops. Each
 * effect category has its own AudioSource, so effects of different categories overlap, while a new
 * clip on the same source cuts off the one before. The Sound methods set volume and pitch before
 * playing, because values left on a shared source by another method would otherwise carry over.
 */
using System.Collections;
using Alrenix.Module.Character;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.UI;
using UnityEngine;
using UnityEngine.Audio;

namespace Alrenix.StackJump.Audio {

    public class AudioControllerCustom : MonoBehaviour {

        public AudioSource musicSource;
        /// <summary>
        /// Routing used below: source 1 plays score indicators, 2 plays jump and death, 3 plays
        /// landing, 4 plays perfect jumps and 5 plays currency.
        /// </summary>
        public AudioSource sfxSource1;
        public AudioSource sfxSource2;
        public AudioSource sfxSource3;
        public AudioSource sfxSource4;
        public AudioSource sfxSource5;
        public AudioMixer mixer;
        private AudioMixerGroup musicGroup;
        private float maxLevel;
        public float lowMusicLevel = -40;
        public float musicTransitionTime = 1;
        public float lavaTransitionTime = 0.5f;

        /// <summary>
        /// Set in the first instance's Start, not Awake, so code that reads it before that Start
        /// runs sees null.
        /// </summary>
        public static AudioControllerCustom _;

        [Header("SFX - Pitch Settings")]
        public float randomPitchMin = 0.9f;
        public float randomPitchMax = 1.1f;
        public float perfectPitchIncrease = 0.05f;
        public float perfectPitchMax = 2f;

        [Header("SFX - Character Audio Pitch/Volume")]
        private int lastLanding = -1;

        #region CharacterAudio

        public AudioClip characterLand1;
        public AudioClip characterLand2;
        public float CharacterLandSound2Chance = 0.25f;
        public float CharacterLandPitchMin = 0.8f;
        public float CharacterLandPitchMax = 1;
        public float CharacterLandVolumeMin = 0.8f;
        public float CharacterLandVolumeMax = 1;
        public AudioClip characterDeath;
        public AudioClip characterJump;
        public float CharacterJumpPitchMin = 0.8f;
        public float CharacterJumpPitchMax = 1;
        public float CharacterJumpVolumeMin = 0.8f;
        public float CharacterJumpVolumeMax = 1;
        #endregion

        #region ScoreIndicators

        public AudioClip scoreIndicatorAveragePrevious;
        public AudioClip scoreIndicatorHighscore;
        public AudioClip scoreIndicatorTodaysBest;

        #endregion ScoreIndicators

        public AudioClip perfectJump;
        public AudioClip currencyGet;

        public bool musicMuted;
        public bool sfxMuted;

        private static string musicMutedSaveKey = "musicMutedSaveKey";

        private static string sfxMutedSaveKey = "sfxMutedSaveKey";

        private void Start() {
            // Any later controller destroys itself at once, so _ keeps referring to the first one.
            if (_ != null) {
                DestroyImmediate(gameObject);
            } else {
                // The mixer must have a group matching Music, or the [0] index throws.
                // MusicVolume's current value is kept in maxLevel before it is lowered to
                // lowMusicLevel.
                musicGroup = mixer.FindMatchingGroups("Music")[0];
                mixer.GetFloat("MusicVolume", out maxLevel);
                mixer.SetFloat("MusicVolume", lowMusicLevel);
                _ = this;
                LoadData();
                DontDestroyOnLoad(gameObject);
            }
        }

        private void LoadData() {
            // Only the shared audioEnabled key is read. A stored 0 mutes both music and effects,
            // and a missing key defaults to 1, which leaves both on.
            if (PlayerPrefs.GetInt("audioEnabled", 1) == 0) {
                musicMuted = true;
                MuteMusic(musicMuted);
                sfxMuted = true;
                MuteSFX(sfxMuted);
            }
        }

        private void OnDestroy() {
            Save();
        }

        private void Save() {
        }

        private void Loop() {
            musicSource.time = 1.084f;
            musicSource.Play();
        }

        private void Update() {
            if (!musicSource.clip)
                return;
            // A stopped source also triggers Loop, so music cannot stay stopped while a clip is
            // assigned. Muting leaves the source playing, so the loop keeps running while muted.
            if (musicSource.time >= musicSource.clip.length || !musicSource.isPlaying)
                Loop();
        }

        public void StartGame() {
        }

        public void EndGame() {
        }

        public void MuteMusic(bool mute) {
            musicMuted = mute;
            musicSource.mute = mute;
        }

        public void MuteSFX(bool mute) {
            sfxMuted = mute;
            sfxSource1.mute = mute;
            sfxSource2.mute = mute;
            sfxSource3.mute = mute;
            sfxSource4.mute = mute;
            sfxSource5.mute = mute;

            // The key is written from the effects flag only, and MuteMusic writes nothing. On the
            // next launch a saved 0 therefore mutes music and effects together.
            PlayerPrefs.SetInt("audioEnabled", sfxMuted ? 0 : 1);
        }

        public bool MusicIsMute() {
            return musicMuted;
        }

        public bool SFXIsMute() {
            return sfxMuted;
        }

        private void PlayClipGroup1(AudioClip clip) {
            sfxSource1.clip = clip;
            sfxSource1.Play();
        }

        private void PlayClipGroup2(AudioClip clip) {
            sfxSource2.clip = clip;
            sfxSource2.Play();
        }

        private void PlayClipGroup3(AudioClip clip) {
            sfxSource3.clip = clip;
            sfxSource3.Play();
        }

        private void PlayClipGroup4(AudioClip clip) {
            sfxSource4.clip = clip;
            sfxSource4.Play();
        }

        private void PlayClipGroup5(AudioClip clip) {
            sfxSource5.clip = clip;
            sfxSource5.Play();
        }

        private IEnumerator SlideVolume(float from, float to) {
            float transitionTimer = 0f;
            // Linear ramp: going from -40 to 0 over 1 second, a frame at 0.5 seconds sets -20. The
            // last frame can pass the end ratio, so the value is set to exactly 'to' afterwards. A
            // zero or negative transition time skips the loop.
            while (transitionTimer < musicTransitionTime) {
                transitionTimer += Time.deltaTime;
                mixer.SetFloat("MusicVolume", from + ((to - from) * (transitionTimer / musicTransitionTime)));
                yield return null;
            }

            mixer.SetFloat("MusicVolume", to);
        }

        #region SfxSounds

        public void SoundMenu() {
        }

        public void SoundLand() {
            sfxSource3.volume = Random.Range(CharacterLandVolumeMin, CharacterLandVolumeMax);
            sfxSource3.pitch = Random.Range(CharacterLandPitchMin, CharacterLandPitchMax);

            // Random.Range with floats can return 1, so a chance of 1 always picks the second
            // clip, and 0.25 picks it about a quarter of the time.
            if (Random.Range(0f, 1f) <= CharacterLandSound2Chance)
                PlayClipGroup3(characterLand2);
            else
                PlayClipGroup3(characterLand1);
        }

        public void SoundDeath() {
            // Resets the pitch and volume that SoundJump randomises on this shared source. Playing
            // either clip here cuts off the other.
            sfxSource2.volume = 1;
            sfxSource2.pitch = 1;
            PlayClipGroup2(characterDeath);
        }

        public void SoundJump() {
            sfxSource2.pitch = Random.Range(CharacterJumpPitchMin, CharacterJumpPitchMax);
            sfxSource2.volume = Random.Range(CharacterJumpVolumeMin, CharacterJumpVolumeMax);
            PlayClipGroup2(characterJump);
        }

        public void SoundIndicator(ScoreIndicator.IndicatorStat si) {
            sfxSource1.volume = 1;
            sfxSource1.pitch = 1f;

            switch (si) {
                // Average and previous score share one clip, and any value not listed falls
                // through to the highscore clip.
                case ScoreIndicator.IndicatorStat.AverageScore:
                    PlayClipGroup1(scoreIndicatorAveragePrevious);
                    break;

                case ScoreIndicator.IndicatorStat.PreviousScore:
                    PlayClipGroup1(scoreIndicatorAveragePrevious);
                    break;

                case ScoreIndicator.IndicatorStat.TodaysBest:
                    PlayClipGroup1(scoreIndicatorTodaysBest);
                    break;

                default:
                    PlayClipGroup1(scoreIndicatorHighscore);
                    break;
            }
        }

        public void SoundPerfect() {
            sfxSource4.volume = 1;
            // Pitch rises by perfectPitchIncrease for each perfect jump beyond two and is capped
            // at perfectPitchMax. With the defaults, totals of 2, 6 and 30 give 1.0, 1.2 and 2.0.
            // There is no lower bound, so a total of 0 gives 0.9.
            sfxSource4.pitch = Mathf.Min(perfectPitchMax, 1f + perfectPitchIncrease * (Player.Instance.PerfectJumpTotal - 2));
            PlayClipGroup4(perfectJump);
        }

        public void SoundCoin() {
            sfxSource5.volume = 1f;
            sfxSource5.pitch = 1;
            PlayClipGroup5(currencyGet);
        }

        #endregion SfxSounds
    }

}
