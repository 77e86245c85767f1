/*
 * Builds and drives the character picker. Reload destroys and rebuilds one panel per configured
 * character in the scroll bar, with a divider wherever the category changes. When Use3DModel is
 * set it also places a 3D clone of each model under CharacterHolder, then hands the accumulated x
 * offsets to the scroll as snap points. Each Update asks the scroll which character is nearest,
 * swaps scale tweens between the old and new one, restarts the challenge-description coroutine
 * and, for unlocked characters, stores the pick in menuCharacter. characterPanels is keyed by
 * character ID and filled only by Reload, so Reload must have run before Update or
 * StartAnimationOnCharacter look anything up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Alrenix.Module.Character;
using Alrenix.StackJump.UI;
using Alrenix.StackJump.Gameplay;
using Alrenix.Framework.Utility;
using Alrenix.Framework.Stats;
using Alrenix.StackJump.Themes;
using I2.Loc;

namespace Alrenix.Module.Character {
    public class CharacterSelectPanel : Singleton<CharacterSelectPanel> {

        public GameObject scrollBar;
        public GameObject characterPrefab;
        public GameObject dividerPrefab;

        public GameObject CharacterNameTag;

        public Material unlockedCharacterMaterial;
        public Material lockedCharacterMaterial;

        public Localize tempDescriptionText;

        public GameObject challengeOverview;

        public Transform[] objectsToScale;

        /// <summary>
        /// Character that last received the scale-up tween and whose challenge text is showing;
        /// Update compares it with the current item to detect a change.
        /// </summary>
        private CharacterItem showingChallenge;

        public bool Use3DModel = true;

        /// <summary>
        /// Holds the current item's CategoryInt, not its ID, and is compared against the active
        /// theme.
        /// </summary>
        private int lastSelectedId = -1;

        public CharacterSelect menuCharacter;

        public DOTweenAnimation scaleUpAnimation;
        public DOTweenAnimation scaleBackAnimation;

        public DOTweenAnimation challengeFadeIn;
        public DOTweenAnimation challengeFadeOut;

        /// <summary>
        /// True while the challenge overview is scaled in for a locked character; the next
        /// UpdateChallengeDescription call scales it out first.
        /// </summary>
        private bool challengeActive = false;

        /// <summary>
        /// Unity runs OnEnable before Start, so on first activation this flag keeps OnEnable from
        /// calling Reload and Start does it once; later re-enables reload through OnEnable.
        /// </summary>
        private bool hasStarted = false;

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so every CharacterItem.ID in the roster must be
        /// distinct for Reload to finish.
        /// </summary>
        private Dictionary<int, CharacterPanelItem> characterPanels;

        void Start () {
            hasStarted = true;
            Reload();
        }

        #region IMPLEMENT_SINGLETON
		protected override void AwakeSingleton() {}
		#endregion

        /// <summary>
        /// activeInHierarchy is true only when this object and all of its parents are active.
        /// </summary>
        public bool IsAvailable() {
            return this.gameObject.activeInHierarchy == true;
        }

        void OnEnable() {
            if (hasStarted) {
                Reload();
            }
        }

        /// <summary>
        /// Copies end scale, duration, delay and ease from a DOTweenAnimation component onto a new
        /// scale tween of the character's 3D model. DOKill first stops any running tween on that
        /// transform, so scale-up and scale-back never run together.
        /// </summary>
        private void StartAnimationOnCharacter(CharacterItem item, DOTweenAnimation dot) {
            CharacterPanelItem panelItem = characterPanels[item.ID];
            if (!Use3DModel) return;
            panelItem.Model.transform.DOKill();
            // INTERNAL_Custom means the ease is given as an AnimationCurve, so SetEase takes
            // easeCurve instead of the enum value.
            if (dot.easeType == Ease.INTERNAL_Custom) {
                panelItem.Model.transform.DOScale(dot.endValueV3, dot.duration).SetEase(dot.easeCurve).SetDelay(dot.delay).SetAutoKill().Play();
            } else {
                panelItem.Model.transform.DOScale(dot.endValueV3, dot.duration).SetEase(dot.easeType).SetDelay(dot.delay).SetAutoKill().Play();
            }
        }

        void Update () {
                CharacterItem currentItem = GetCurrentCharacterItem();
            // Runs only while the character select screen is on and the scroll resolves to a
            // character.
            if (currentItem != null && CharacterSelect.instance.isOn) {

                if (showingChallenge != GetCurrentCharacterItem() && currentItem != null) {

                    // Null on the first pass, when there is no previous character to shrink.
                    if (showingChallenge != null) {
                        this.StartAnimationOnCharacter(showingChallenge, this.scaleBackAnimation);
                    }

                    showingChallenge = GetCurrentCharacterItem();
                    this.StartAnimationOnCharacter(showingChallenge, this.scaleUpAnimation);

                    // A new coroutine starts on every change; it first scales out any challenge
                    // text already shown.
                    StartCoroutine(UpdateChallengeDescription(showingChallenge));
                }

                if (CharacterManager.InstanceExists() && currentItem != null) {
                    // Only unlocked characters become the menu selection, so scrolling onto a
                    // locked one keeps the last unlocked pick and its description below.
                    if (CharacterManager.Instance.UnlockData[currentItem.ID].CharacterUnlocked) {
                        menuCharacter.SelectedCharacter = currentItem;
                    }
                }

                if (tempDescriptionText != null) {
                    tempDescriptionText.SetTerm(menuCharacter.SelectedCharacter.DescriptionTermData);
                }

                // While the scroll still has a scrollTarget it is moving toward, theme switching
                // waits; the scroll clears the target once the panel reports that character as
                // current.
                if (CharacterSelect.instance.scroll.scrollTarget != null) {
                    return;
                } else {
                    lastSelectedId = currentItem.CategoryInt;

                    // The theme switches only when the centred character's category differs from
                    // the active theme.
                    if (lastSelectedId != ThemeBuilder.instance.getTheme()) {
                        ThemeBuilder.instance.handleTheme(false, true, currentItem);
                    }
                }
            }
        }

        public void OnMenuOpen() {
            // Invoke calls the method by its name string, so renaming
            // ScaleUpCurrentCharacterDelayed would silently stop this call.
            Invoke("ScaleUpCurrentCharacterDelayed", 0.1f);
        }

        private void ScaleUpCurrentCharacterDelayed() {
            CharacterItem currentItem = GetCurrentCharacterItem();
            this.StartAnimationOnCharacter(currentItem, this.scaleUpAnimation);
        }

        /// <summary>
        /// Coroutine that updates the challenge overview for one character. It first scales out any
        /// text already shown, then shows the progress bar and unlock description for a locked
        /// character, or clears them for an unlocked one. With useDelay false the scale-out tweens
        /// run in zero time.
        /// </summary>
        public IEnumerator UpdateChallengeDescription(CharacterItem character, bool useDelay = true) {
            if (challengeActive) {
                // Reset to full size so the scale-out always starts from scale one.
                foreach (Transform objectToScale in objectsToScale) {
                    objectToScale.DOKill();
                    objectToScale.localScale = Vector3.one;
                }

                float delay = 0f;

                if (useDelay) delay = challengeFadeOut.duration;

                Tweener tween = null;
                

                // tween keeps only the last object's tweener; all of them share the same duration,
                // so waiting on it waits for the whole fade.
                foreach (Transform objectToScale in objectsToScale) {
                    if (challengeFadeOut.easeType == Ease.INTERNAL_Custom) {
                        tween = objectToScale.DOScale(challengeFadeOut.endValueFloat, delay).SetEase(challengeFadeOut.easeCurve).SetAutoKill();
                    } else {
                    tween = objectToScale.DOScale(challengeFadeOut.endValueFloat, delay).SetEase(challengeFadeOut.easeType).SetAutoKill();
                    }
                }

                yield return tween.WaitForCompletion();
            }
            
            // A null character only marks the overview inactive, after any scale-out has finished.
            if (character == null) {
                challengeActive = false;
                yield break;
            }

           

            Localize challengeLocalize = challengeOverview.GetComponentInChildren<Localize>();

            if (!CharacterManager.Instance.UnlockData[character.ID].CharacterUnlocked) {
                challengeOverview.transform.Find("progressBar").gameObject.SetActive(true);

                // The progress bar appears only for characters with an unlock requirement tracked
                // by a stat other than "TopScore". Example: stat 30 and Value 120 give the text
                // "30 / 120" and a fill of 0.25. Both operands are cast to float so the ratio is
                // not truncated to 0.
                if (character.UnlockRequirement && character.Statistic != "TopScore") {
                    challengeOverview.transform.Find("progressBar").Find("progressText").GetComponentInChildren<Text>().text = StatManager.Instance.GetStatValue(character.Statistic).GetValue<int>() + " / " + character.Value;
                    challengeOverview.transform.Find("progressBar").Find("progressBarFill").GetComponent<Image>().fillAmount = (float)StatManager.Instance.GetStatValue(character.Statistic).GetValue<int>() / ((float)character.Value);
                } else {
                    challengeOverview.transform.Find("progressBar").gameObject.SetActive(false);
                }

                // The Localize component is passed by ref for the character to set its unlock
                // description term.
                character.SetUnlockDescription1(ref challengeLocalize);   

                challengeActive = true;
                

                // Each object restarts from scale zero so the fade-in always grows from nothing.
                foreach (Transform objectToScale in objectsToScale) {

                    objectToScale.DOKill();
                    objectToScale.localScale = Vector3.zero;

                    if (challengeFadeIn.easeType == Ease.INTERNAL_Custom) {
                        objectToScale.DOScale(challengeFadeIn.endValueFloat, challengeFadeIn.duration).SetEase(challengeFadeIn.easeCurve).SetAutoKill();
                    } else {
                        objectToScale.DOScale(challengeFadeIn.endValueFloat, challengeFadeIn.duration).SetEase(challengeFadeIn.easeType).SetAutoKill();
                    }
                }
            } else {
                // Unlocked characters have no challenge, so the text is cleared and the bar is
                // hidden.
                challengeOverview.transform.Find("challengeText").GetComponent<Text>().text = string.Empty;
                challengeOverview.transform.Find("progressBar").gameObject.SetActive(false);
                challengeActive = false;
            }

            

            yield return null;
        }

        /// <summary>
        /// Rebuilds the whole picker from CharacterSettings.Characters in list order. The snap
        /// positions it collects line up index for index with that list, which
        /// GetCurrentCharacterItem and GetCharacterArrayPos rely on.
        /// </summary>
        public void Reload() {
            CharacterItem[] chars = CharacterManager.Instance.CharacterSettings.Characters.ToArray();

            characterPanels = new Dictionary<int, CharacterPanelItem>();

            // Destroy is deferred to the end of the frame, so old and new children briefly coexist
            // this frame.
            foreach (Transform item in scrollBar.transform) {
                Destroy(item.gameObject);
            }

            foreach (Transform item in CharacterHolder.instance.transform) {
                Destroy(item.gameObject);
            }


 
            // Starting at -1 suppresses a divider before the first character. pos grows by 400 per
            // character and 100 per divider. Example: categories A, A, B give positions 0, 400 and
            // 900.
            int currentCategory = -1;
            float pos = 0;
            List<float> positions = new List<float>();
            CharacterPanelItem[] items = new CharacterPanelItem[chars.Length];
            
            for (int i = 0; i < chars.Length; i++) {
                CharacterItem c = chars[i];

                // A divider goes between any two neighbours of different categories, so a category
                // split across the list gets more than one divider.
                if (currentCategory >= 0 && c.CategoryInt != currentCategory) {
                    GameObject div = Instantiate(dividerPrefab, scrollBar.transform);
                    div.SetActive(true);
                    div.transform.localScale = Vector3.one;
                    div.transform.localPosition = new Vector3(div.transform.localPosition.x, div.transform.localPosition.y, 0);
                    pos += 100;
                }

                GameObject go = Instantiate(characterPrefab, scrollBar.transform);
                go.SetActive(true);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0);

                positions.Add(pos);
                pos += 400;

                CharacterPanelItem item = go.GetComponent<CharacterPanelItem>();
                if (CharacterManager.Instance.UnlockData[c.ID].CharacterUnlocked) {
                    item.charName = c.Name;

                    if (!Use3DModel) {
                        item.Image.sprite = c.GetPreviewImage();
                    } else {
                        item.Image.transform.localScale = Vector3.zero;
                        // Deactivating the source first makes the clone start inactive. The Player
                        // component can then be removed with DestroyImmediate, which takes effect
                        // at once unlike Destroy, and the Rigidbody made kinematic before the
                        // clone wakes. The source is reactivated afterwards.
                        c.Model.SetActive(false);
                        item.Model = Instantiate(c.Model, CharacterHolder.instance.transform);
                        DestroyImmediate(item.Model.GetComponent<Player>());
                        item.Model.GetComponent<Rigidbody>().isKinematic = true;
                        item.Model.SetActive(true);
                        c.Model.SetActive(true);
                    }
                    item.LikePanel.SetActive(false);
                    item.description.gameObject.SetActive(false);

                    if (unlockedCharacterMaterial != null) {
                        item.Image.material = unlockedCharacterMaterial;
                    }
                } else {
                    // unlockValue is set only for characters with an unlock requirement.
                    if (c.UnlockRequirement) {
                        item.unlockValue = c.Value;  
                    }

                    item.charName = c.Name;

                    if (!Use3DModel) {

                        // CategoryInt is used directly as an index into Categories; categories
                        // flagged HideLockedCharacters show the shared hidden preview instead of
                        // the real one.
                        if (CharacterManager.Instance.CharacterSettings.GetCategoryFromID(c.CategoryInt).HideLockedCharacters)
                        {
                            item.Image.sprite = CharacterManager.Instance.CharacterSettings.HiddenCharacterPreview;
                        } else {
                            item.Image.sprite = c.GetPreviewImage();
                        }
                    } else {
                        item.Image.transform.localScale = Vector3.zero;
                        c.Model.SetActive(false);
                        item.Model = Instantiate(c.Model, CharacterHolder.instance.transform);
                        DestroyImmediate(item.Model.GetComponent<Player>());
                        // Every material on skinned and plain mesh renderers takes the locked
                        // material's shader. _Color and _UnlitColor are copied only where both
                        // materials have the property, so shaders lacking one are left untouched.
                        SkinnedMeshRenderer[] renderers = item.Model.GetComponentsInChildren<SkinnedMeshRenderer>(true);
                        foreach (var renderer in renderers)
                        {
                            for (int i2 = 0; i2 < renderer.materials.Length; i2++) {
                                renderer.materials[i2].shader = lockedCharacterMaterial.shader;
                                if (renderer.materials[i2].HasProperty("_Color") && lockedCharacterMaterial.HasProperty("_Color")) {
                                    renderer.materials[i2].color = lockedCharacterMaterial.color;
                                }

                                if (renderer.materials[i2].HasProperty("_UnlitColor") && lockedCharacterMaterial.HasProperty("_UnlitColor")) {
                                    renderer.materials[i2].SetColor("_UnlitColor", lockedCharacterMaterial.GetColor("_UnlitColor"));
                                }
                            }
                        }
                        MeshRenderer[] meshRenderers = item.Model.GetComponentsInChildren<MeshRenderer>(true);
                        foreach (var renderer in meshRenderers)
                        {
                            for (int i2 = 0; i2 < renderer.materials.Length; i2++) {
                                renderer.materials[i2].shader = lockedCharacterMaterial.shader;
                                if (renderer.materials[i2].HasProperty("_Color") && lockedCharacterMaterial.HasProperty("_Color")) {
                                    renderer.materials[i2].color = lockedCharacterMaterial.color;
                                }

                                if (renderer.materials[i2].HasProperty("_UnlitColor") && lockedCharacterMaterial.HasProperty("_UnlitColor")) {
                                    renderer.materials[i2].SetColor("_UnlitColor", lockedCharacterMaterial.GetColor("_UnlitColor"));
                                }
                            }
                        }
                        item.Model.GetComponent<Rigidbody>().isKinematic = true;
                        item.Model.SetActive(true);
                        c.Model.SetActive(true);
                    }
                    
                    

                        // The like-to-unlock character shows the like panel. Other locked
                        // characters show their description only when both its main-targets text
                        // and their description term are non-empty.
                        bool like = (CharacterManager.Instance.CharacterSettings.LikeToUnlockCharacter == c);
                        string mainTargets = item.description.GetMainTargetsText();
                        
                        if (like) {
                            item.description.gameObject.SetActive(false);
                            item.LikePanel.SetActive(true);
                        }
                        else if (mainTargets.Length > 0 && c.DescriptionTermData.Length > 0) {
                            item.description.gameObject.SetActive(true);
                            item.LikePanel.SetActive(false);
                        } else {
                            item.description.gameObject.SetActive(false);
                            item.LikePanel.SetActive(false);
                        }


                       

                    if (lockedCharacterMaterial != null) {
                        item.Image.material = lockedCharacterMaterial;
                    }
                    // Locked characters' 2D images are tinted black.
                    item.Image.color = Color.black;
                }

                // Updated after the divider check so the next character is compared with this one.
                currentCategory = c.CategoryInt;
                
                item.Init();

                items[i] = item;

                characterPanels.Add(c.ID, item);
            }

            // Second pass for 3D mode only. Panel spacing is turned into world units: x =
            // positions[i] / (positions[1] - positions[0]) * 3. With spacing 400 a position of 900
            // gives x = 6.75. It needs at least two characters to read positions[1].
            for (int i = 0; i < chars.Length && Use3DModel; i++) {
                CharacterPanelItem item = items[i];

                float difference = positions[1] - positions[0];

                Destroy(item.Model.GetComponent<Animator>()); // necessary as prefabs are not applied
                
                // The models sit in a row at z = -8.7 and are turned 180 degrees about Y.
                item.Model.transform.localPosition = new Vector3((positions[i] / difference) * 3, 0f, -8.7f);
                item.Model.transform.localEulerAngles = Vector3.up * 180f;

                // Each model gets a name tag child whose challenge text and progress bar start
                // cleared.
                GameObject go = Instantiate(CharacterNameTag, item.Model.transform);
                Localize tagText = go.GetComponentInChildren<Localize>();
                go.transform.localEulerAngles = Vector3.up * 180f;
                go.transform.localPosition = Vector3.zero;

                go.transform.Find("challengeText").GetComponent<Text>().text = string.Empty;
                go.transform.Find("progressBar").gameObject.SetActive(false);

                
            }

            menuCharacter.scroll.SnapPoints = positions;

            // Jumps straight to the stored selection unless none exists or random selection is on,
            // in which case it goes to the first character.
            if (menuCharacter.SelectedCharacter != null && !menuCharacter.SelectRandomCharacter) {
                menuCharacter.scroll.GoToCharacterID(GetCharacterArrayPos(menuCharacter.SelectedCharacter), true);
            } else {
                menuCharacter.scroll.GoToCharacterID(0, true);
            }
            
            StartCoroutine(UpdateChallengeDescription(menuCharacter.SelectedCharacter));

            // Runs one scroll update now so the clamped position and CharacterHolder offset apply
            // this frame.
            menuCharacter.scroll.ForceUpdate();
        }

        /// <summary>
        /// Resolves the character under the scroll by finding the snap point nearest the scroll
        /// bar's offsetMin.x. The clamp turns -1, returned when there are no snap points, into
        /// index 0.
        /// </summary>
        public CharacterItem GetCurrentCharacterItem() {

            if (menuCharacter == null || menuCharacter.scroll == null) return null;

            int index = menuCharacter.scroll.GetNearestID(scrollBar.GetComponent<RectTransform>().offsetMin.x);
            
            index = Mathf.Clamp(index, 0, CharacterManager.Instance.CharacterSettings.Characters.Count - 1);

            return CharacterManager.Instance.CharacterSettings.Characters[index];

        }

        /// <summary>
        /// Linear search by ID in list order; returns -1 when the character is not in the roster.
        /// </summary>
        public int GetCharacterArrayPos(CharacterItem ci) {
            for (int i = 0; i < CharacterManager.Instance.CharacterSettings.Characters.Count; i++) {
                if (CharacterManager.Instance.CharacterSettings.Characters[i].ID == ci.ID) {
                    return i;
                }
            }
            return -1;
        }

    }
}
