/*
 * Reveals newly unlocked characters one after another, optionally paired with the theme tied to
 * each. OpenPrompt shows the holder, restarts the intro tweens, hides the CrossPromoPlacer object
 * and starts a coroutine. The coroutine keeps the preview hidden for previewVisibleDelay while
 * particles play and blocks closing until then. ClosePrompt reverses the back tweens, and after
 * the longest one DoClose takes the next flagged character. That character goes to themeInstance
 * if ThemeManager reports it unlocked a theme, otherwise to instance. Start picks which static
 * field this object fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using Alrenix.Module.Character;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Themes;

namespace Alrenix.StackJump.UI
{
    public class CharacterUnlockPopup : MonoBehaviour
    {
        public static CharacterUnlockPopup instance;
        public static CharacterUnlockPopup themeInstance;
        public bool includeTheme = false;

        public Transform holder;
        public DOTweenAnimation[] animations;
        public DOTweenAnimation[] backAnimations;
        public Localize unlockText;
        public Text qText;        
        public Image previewImage;                              // Tile Preview character       
        public Image themeImage;                                // Tile Preview Theme
        public ParticleSystem revealParticles;
        public ParticleSystem themeRevealParticles;
        public float previewVisibleDelay;
        public Button closeButton;

        private Sprite lockSprite;
        private Color lockColor;
        private bool lockPrompt;

        private void Awake()
        {
            lockSprite = previewImage.sprite;
            lockColor = previewImage.color;
            SingletonClass<GameEventManager>.Instance.Subscribe(BackButton.OnBackButton, OnAndroidBackButton);
        }

        private void Start()
        {
            // Registered in Start, so the fields are not guaranteed to be set during other
            // objects' Awake.
            if (GameManager.instance.enableThemeSelection && includeTheme)
                themeInstance = this;
            else
                instance = this;
        }

        private void OnAndroidBackButton(object sender, Framework.Events.GameEventArgs args)
        {
            // Claims the back button at priority 2 only while the close button is visible.
            if (closeButton.gameObject.activeInHierarchy)
            {
                BackButton.SetPriority(2, OnAndroidBackButtonConfirmed);
            }
        }

        private void OnAndroidBackButtonConfirmed(object sender, Framework.Events.GameEventArgs args)
        {
            if (closeButton.gameObject.activeInHierarchy)
            {
                // Rechecks visibility and clicks close only if the button's scale is nonzero, so a
                // button tweened down to zero ignores the back key.
                if (closeButton.transform.localScale.magnitude > 0)
                    closeButton.onClick.Invoke();
            }
        }

        /// <summary>
        /// Returns the first character, in settings order, with NewUnlockNotice set, and clears
        /// that flag so each notice is shown once. Returns null when none remain.
        /// </summary>
        public CharacterItem GetNextUnlockedPrompt()
        {
            CharacterSettings settings = CharacterManager.Instance.CharacterSettings;
            for (int i = 0; i < settings.Characters.Count; i++)
            {
                if (CharacterManager.Instance.UnlockData[settings.Characters[i].ID].NewUnlockNotice)
                {
                    CharacterManager.Instance.UnlockData[settings.Characters[i].ID].NewUnlockNotice = false;
                    return settings.Characters[i];
                }
            }
            return null;
        }

        public void OpenPrompt(CharacterItem unlocked)
        {
            holder.gameObject.SetActive(true);

            foreach (DOTweenAnimation a in animations)
            {
                if (a != null)
                    a.DORestart();
            }

            StartCoroutine(PromptCoroutine(unlocked));

            // Stays hidden until DoClose finds no further unlocks.
            CrossPromoPlacer.Instance.Disable();
        }

        private IEnumerator PromptCoroutine(CharacterItem item)
        {
            AudioController.Play("characterUnlocking");

            lockPrompt = true;
            previewImage.enabled = false;
            previewImage.color = Color.white;
            previewImage.sprite = item.GetPreviewImage();

            if (includeTheme)
            {
                //Theme
                themeImage.enabled = false;
                themeImage.color = Color.white;
                // The character's CategoryInt is used as a theme ID for the paired theme preview.
                themeImage.sprite = ThemeManager.Instance.GetThemeWithID(item.CategoryInt).preview;
                themeRevealParticles.Play();
            }


            item.SetUnlockDescription2(ref unlockText);
            revealParticles.Play();

            if (qText != null)
                qText.text = string.Empty;

            // Closing is ignored until this delay ends and the previews are revealed.
            yield return new WaitForSeconds(previewVisibleDelay);

            previewImage.enabled = true;
            if (includeTheme)
            {
                themeImage.enabled = true;
            }
            lockPrompt = false;
        }

        public void ClosePrompt()
        {
            //If we're still animating, return
            if (lockPrompt)
                return;
            //Turn menus back off
            float delay = 0.0f;
            foreach (DOTweenAnimation a in backAnimations)
            {
                // Closing waits for the longest back tween. For example, durations 0.3 and 0.5
                // give a 0.5 second delay.
                delay = Mathf.Max(a.duration, delay);
                a.DOPlayBackwards();
            }

            // DoClose is invoked by its string name, so renaming it breaks the call without a
            // compile error.
            Invoke("DoClose", delay);
        }

        private void DoClose()
        {
            CharacterItem nextUnlocked = GetNextUnlockedPrompt();

            //If there's a character to show, open another prompt (the next character will be fetched from the list)
            if (nextUnlocked != null)
            {
                // Whether the character also unlocked a theme decides which popup shows it.
                bool unlocked = ThemeManager.Instance.UnlockThemeFromCharacter(nextUnlocked);

                if (!unlocked)
                {
                    instance.OpenPrompt(nextUnlocked);
                    // If the same popup reopens, it keeps its holder visible. If the other popup
                    // took over, this one falls through and hides.
                    if (instance == this)
                        return;//Already showing, just ignore
                }
                else
                {
                    themeInstance.OpenPrompt(nextUnlocked);
                    if (themeInstance == this)
                        return;
                }
            }
            else
            {
                CrossPromoPlacer.Instance.Enable();
            }

            //Otherwise turn everything off
            holder.gameObject.SetActive(false);
        }


        /// <summary>
        /// Clears every character's unlock notice and, with theme selection enabled, every theme's
        /// notice, so no queued popups follow.
        /// </summary>
        public void ClearPromptQueue()
        {
            CharacterSettings settings = CharacterManager.Instance.CharacterSettings;
            for (int i = 0; i < settings.Characters.Count; i++)
            {
                CharacterManager.Instance.UnlockData[settings.Characters[i].ID].NewUnlockNotice = false;
            }

            if (GameManager.instance.enableThemeSelection)
            {
                Theme[] themes = ThemeBuilder.instance.themes;
                for (int i = 0; i < themes.Length; i++)
                {
                    ThemeManager.Instance.UnlockData[themes[i].ID].NewUnlockNotice = false;
                }
            }
        }
    }

}
