/*
 * Runs the character selection screen. It restores the saved choice, rebuilds one tile per
 * character, opens and closes with animations, and saves the choice again. Init reads the ES2 keys
 * "SelectedCharacter" and "SelectedCharacterRandom". OpenMenuStandard runs the open animators and
 * GenerateTiles, then holds the scroll content at the stored yPos until the animations end. Tiles
 * call back into SetCharacter or BuyCharacter, and both save the choice straight away. CloseMenu
 * saves it again, hands it to ThemeBuilder and stores the scroll offset for the next open. The
 * static instance is what tiles call, so it must point to the active menu before any tile is
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Alrenix.Framework;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Input;
using Alrenix.Framework.Utility;

using Alrenix.Module.Character;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Themes;

namespace Alrenix.StackJump.UI
{
	public class CharacterMenu : MonoBehaviour
	{
		#region Member Declarations
		/// <summary>
		/// Tiles reach the menu through this field; it is set in Start only when theme selection is
		/// off, and otherwise by OpenMenu.
		/// </summary>
		public static CharacterMenu instance;

		public Transform holder;
		public ScrollRect scroll;
		public AlrenixAnimator[] openAnims;
		public Transform tileHolder;
		public GameObject characterTile;
		public CharacterMenuTile randomTile;
		public Text characterCounter;
		public Button closeButton;

		/// <summary>
		/// The chosen character, or null while the random tile is chosen.
		/// </summary>
		protected CharacterItem SelectedCharacter;
		public CharacterMenuTile SelectedTile;
		public List<CharacterMenuTile> Tiles;

		public bool SelectRandomCharacter;

		/// <summary>
		/// Lets GetSelectedCharacter load the saved choice even if it is called before Start has
		/// run.
		/// </summary>
		private bool hasInited;
		/// <summary>
		/// Counts DebugTap calls; it is reset 15 seconds after the last tap, or by any character
		/// press that doesn't trigger the unlock.
		/// </summary>
		private int debugTap;
		/// <summary>
		/// When true, GenerateTiles shows every character as unlocked.
		/// </summary>
		protected bool debugUnlock;

		public GridLayoutGroup rowLayout;
		public Color[] alternateRowColors;
		public Color lockFillColor;

		public Transform tabNewUnlocks;

		/// <summary>
		/// Vertical scroll offset saved in DoClose and restored on the next open, so the list
		/// reopens where it was left.
		/// </summary>
		private float yPos;

		#endregion Member Declarations
		#region Initialisation

		private void Awake()
		{
			GameEventManager.Instance.Subscribe(BackButton.OnBackButton, OnAndroidBackButton);
		}

		/// <summary>
		/// Only registers a handler while the close button is visible, so the back button does
		/// nothing while the menu is hidden.
		/// </summary>
		protected void OnAndroidBackButton(object sender, GameEventArgs args)
		{
			if(closeButton.gameObject.activeInHierarchy)
			{
				BackButton.SetPriority(1, OnAndroidBackButtonConfirmed);
			}
		}

		protected void OnAndroidBackButtonConfirmed(object sender, GameEventArgs args)
		{
			closeButton.onClick.Invoke();
		}

		/// <summary>
		/// Init runs in every case, even when instance is left for OpenMenu to set.
		/// </summary>
		private void Start()
		{
			if (!GameManager.instance.enableThemeSelection) {
				CharacterMenu.instance = this;
			}
			
			Init ();
		}

		private void InitIfNotInited ()
		{
			if (!hasInited) {
				Init();
			}
		}

		/// <summary>
		/// With no saved data, the first default character is chosen and random mode is off. In
		/// random mode SelectedCharacter is not loaded, so it stays null and GenerateTiles selects
		/// the random tile.
		/// </summary>
		public void Init()
		{
            if (ES2.Exists("SelectedCharacterRandom"))
            {
                SelectRandomCharacter = ES2.Load<bool>("SelectedCharacterRandom");
            }
            else
            {
                SelectRandomCharacter = false;
            }

            int defaultCharID = Singleton<CharacterManager>.Instance.CharacterSettings.DefaultCharacters[0].ID;
            if (ES2.Exists("SelectedCharacter"))
            {
                defaultCharID = ES2.Load<int>("SelectedCharacter");
            }

            if (!SelectRandomCharacter)
            {
                SelectedCharacter = Singleton<CharacterManager>.Instance.CharacterSettings.GetCharacterFromID(defaultCharID);
            }

            hasInited = true;
		}

		#endregion Initialisation
		#region Open/Close Sequences

		public void OpenMenu()
		{
			CharacterMenu.instance = this;
			OpenMenuStandard();
		}

		protected void OpenMenuStandard()
		{
			UpdateTileColors();
			UnsetElastic();

			holder.gameObject.SetActive(true);

			// The longest animator duration; it sets how long the position is held and when
			// LateOnOpen runs.
			float maxTime = 0;
			foreach(AlrenixAnimator anim in openAnims)
			{
				maxTime = Mathf.Max(maxTime, anim.TotalDuration(true));
				anim.DoAnimate();
			}

			GenerateTiles();
			AudioController.Play("menuSwoosh");

			scroll.enabled = true;
			scroll.movementType = ScrollRect.MovementType.Unrestricted;
			scroll.content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
			// The fitted content height is grown by a further 292 units; SetElastic repeats this
			// after switching modes.
			scroll.content.GetComponent<RectTransform>().sizeDelta += Vector2.up * 292;
			scroll.content.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, yPos, 0f);

			StartCoroutine(FixMenuPosition(maxTime));

			Invoke("LateOnOpen", maxTime);
		}

		protected void OnRegenerateTiles()
		{
			float maxTime = 0;

			scroll.enabled = true;
			scroll.movementType = ScrollRect.MovementType.Unrestricted;
			scroll.content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
			scroll.content.GetComponent<RectTransform>().sizeDelta += Vector2.up * 292;
			scroll.content.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, yPos, 0f);
			StartCoroutine(FixMenuPosition(maxTime, true));
		}

		private void LateOnOpen()
		{
			ChallengeAdBar.Instance.Disable ();
		}

		/// <summary>
		/// Each frame, until the duration ends, it puts the stored yPos back on the tile holder and
		/// zeroes the scroll velocity. After that it turns on elastic scrolling, with no delay if
		/// immediate is set and after one second otherwise.
		/// </summary>
		public IEnumerator FixMenuPosition(float duration, bool immediate = false)
		{
			RectTransform rt = tileHolder.GetComponent<RectTransform>();
			Vector3 vec = Vector3.zero;
			vec.y = yPos;

			float startTime = Time.time;
			while(Time.time < startTime + duration)
			{
				rt.anchoredPosition = vec;
				scroll.velocity = Vector2.zero;
				yield return new WaitForEndOfFrame();
			}

			Invoke("SetElastic", immediate ? 0 : 1f);
		}

		/// <summary>
		/// Each tap restarts the 15-second reset timer, so the count only grows while taps keep
		/// coming.
		/// </summary>
		public void DebugTap()
		{
			debugTap++;
			CancelInvoke("ResetTaps");
			Invoke("ResetTaps", 15);
		}

		private void ResetTaps()
		{
			debugTap = 0;
		}

		/// <summary>
		/// The choice is saved before the theme is applied. The holder is hidden only after the
		/// longest reverse animation, so DoClose still reads the final scroll offset.
		/// </summary>
		public void CloseMenu()
		{
			UnsetElastic();
            ChallengeAdBar.Instance.Activate();

            if (SelectedCharacter != null)
            {
                ES2.Save(SelectedCharacter.ID, "SelectedCharacter");
            }

            ES2.Save(SelectRandomCharacter, "SelectedCharacterRandom");

			// The second argument to handleTheme is false when theme selection is on and true when
			// it is off.
			if(GameManager.instance.enableThemeSelection){
				ThemeBuilder.instance.handleTheme(true, false, SelectedCharacter);
			}else{
				ThemeBuilder.instance.handleTheme(true, true, SelectedCharacter);
			}

			float maxTime = 0;
			foreach(AlrenixAnimator anim in openAnims)
			{
				anim.DoAnimateBackwardsWithoutDelay();
				maxTime = Mathf.Max(maxTime, anim.TotalDuration(false));
			}

			Invoke("DoClose", maxTime);
		}

		private void DoClose()
		{
			yPos = tileHolder.GetComponent<RectTransform>().anchoredPosition.y;
			holder.gameObject.SetActive(false);
		}

		#endregion Open/Close Sequences
		#region Character Selection

		/// <summary>
		/// Deletes every tile except the random tile, then makes one tile per character in order.
		/// Destroy takes effect at the end of the frame, so the old tiles are still children while
		/// this runs.
		/// </summary>
		public void GenerateTiles()
		{
			foreach(Transform child in tileHolder)
			{
				if(child == randomTile.transform) { continue; }
				Destroy(child.gameObject);
			}

			CharacterSettings cs = Singleton<CharacterManager>.Instance.CharacterSettings;
			scroll.velocity = Vector2.zero;

			// Random mode clears the chosen character, so the random tile is the one marked.
			if(SelectRandomCharacter)
			{
				SelectedCharacter = null;
			}

			if (SelectedCharacter == null)
			{
				randomTile.IsSelected = true;
				SelectedTile = randomTile;
			}
			else
			{
				randomTile.IsSelected = false;
			}

			// The random tile is always first in Tiles, and its row takes the first alternate
			// color.
			Tiles = new List<CharacterMenuTile>();
            
			Tiles.Add(randomTile);
            randomTile.BG.color = ThemeBuilder.instance.getActiveTheme().levelCompleteColor;
            randomTile.RowBG.color = alternateRowColors[0];
            randomTile.IsUnlocked = true;

			int count = 0;
			// The random tile takes the first grid cell, so columns start at 1. With
			// constraintCount 3, characters 0 and 1 go in row 0 (columns 2 and 3), and character 2
			// wraps to row 1, column 1.
			int colCount = 1;
			int rowCount = 0;

			for (int i = 0; i < cs.Characters.Count; i++)
			{
				colCount++;
				if(colCount > rowLayout.constraintCount)
				{
					colCount -= rowLayout.constraintCount;
					rowCount++;
				}

				CharacterItem item = cs.Characters[i];
				GameObject tileObject = Instantiate(characterTile, tileHolder);
                tileObject.transform.localPosition = Vector3.zero;
                tileObject.transform.localScale = Vector3.one;

				CharacterMenuTile cmt = tileObject.GetComponent<CharacterMenuTile>();

                Color col = ThemeBuilder.instance.getActiveTheme().levelCompleteColor;

				cmt.RowBG.color = alternateRowColors[rowCount % alternateRowColors.Length];
                cmt.NewText.color = col;
                
                // Takes the fill image's own alpha, so only the hue comes from the theme.
                col.a = cmt.PreviewFill.color.a;

				cmt.Character = item;

				// Unlocked tiles have no price and a full fill; count adds up only these for the
				// counter.
				if (Singleton<CharacterManager>.Instance.UnlockData[item.ID].CharacterUnlocked || debugUnlock)
				{
					count++;
					if (item == SelectedCharacter)
					{
						SelectedTile = cmt;
						cmt.IsSelected = true;
					}
					else
					{
						cmt.IsSelected = false;
					}
                    
					if(Singleton<CharacterManager>.Instance.UnlockData[item.ID].NewUnlock)
					{
						cmt.IsNew = true;
					}
					else
					{
						cmt.IsNew = false;
					}

					if(cmt.DropShadow)
						cmt.DropShadow.gameObject.SetActive(true);
                    
                    cmt.BuyPrice = 0;
					cmt.IsUnlocked = true;
					cmt.PreviewImage.sprite = item.GetPreviewImage();
                    cmt.PreviewFill.color = col;
                    cmt.PreviewFill.fillAmount = 1f;
				}
				else
				{
					cmt.IsNew = false;
					cmt.IsSelected = false;
					cmt.IsUnlocked = false;
					// A locked character's price is shown only if it can be bought. Otherwise the
					// fill shows how close it is to unlocking, from GetCharacterProgress.
					cmt.BuyPrice = item.UnlockBuy ? item.UnlockBuyPrice : 0;

					if (cmt.DropShadow)
						cmt.DropShadow.gameObject.SetActive(false);
					
					cmt.PreviewImage.sprite = item.GetPreviewLockedImage();
					cmt.PreviewImage.color = cs.HiddenCharacterColor;

                    cmt.PreviewFill.color = lockFillColor;
                    cmt.PreviewFill.fillAmount = GetCharacterProgress(item);
				}

				Tiles.Add(cmt);
			}

			characterCounter.text = count.ToString()+"/"+cs.Characters.Count.ToString();

			CheckUnlockTab();
		}

		/// <summary>
		/// Shows the tab marker if any character tile is still flagged as a new unlock. Tiles
		/// without a character, like the random tile, are skipped.
		/// </summary>
		public void CheckUnlockTab()
		{
			if(!tabNewUnlocks) { return; }

			foreach(CharacterMenuTile ctile in Tiles)
			{
				if(ctile.Character != null && Singleton<CharacterManager>.Instance.UnlockData[ctile.Character.ID].NewUnlock)
				{
					tabNewUnlocks.gameObject.SetActive(true);
					return;
				}
			}

			tabNewUnlocks.gameObject.SetActive(false);
		}

		private void SetElastic()
		{
			scroll.enabled = true;
			scroll.movementType = ScrollRect.MovementType.Elastic;
			scroll.content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
			scroll.content.GetComponent<RectTransform>().sizeDelta += Vector2.up * 292;
		}

		private void UnsetElastic()
		{
			scroll.enabled = false;
			scroll.movementType = ScrollRect.MovementType.Unrestricted;
		}

		/// <summary>
		/// The tenth tap followed by pressing the character with ID 7 turns on debugUnlock and
		/// rebuilds the tiles; any other press resets the count.
		/// </summary>
		public void OnCharacterPress(CharacterItem c)
		{
			if (debugTap == 10 && c != null && c.ID == 7)
			{
				debugUnlock = true;
				GenerateTiles();
			}
			else
			{
				ResetTaps();
			}
		}

		/// <summary>
		/// Currency is read before spending so the log messages can show the balance. If
		/// TrySpendCurrency fails, nothing is unlocked.
		/// </summary>
		public void BuyCharacter(CharacterItem c, int price)
		{
			Stat itemcurrency = Singleton<StatManager>.Instance.GetStatFromName("TotalCurrency"); //Get the Currency Statistic
			int currency = itemcurrency.value.GetValue<int>();

			if(!itemcurrency.TrySpendCurrency(price))
			{
				Debug.Log("Could not unlock character; player has too little currency: required "+price+", available "+currency);
				return;
			}

			Debug.Log("Sufficient currency to buy character: required "+price+", available "+currency);
			Debug.Log("Bought character; currency now available is " + itemcurrency.value.GetValue<int>());

			// The tiles are rebuilt so the bought character shows as unlocked; only then is it
			// selected.
			Singleton<CharacterManager>.Instance.UnlockSpecific(c.ID, false);

			GenerateTiles();
			SetCharacter(c);
		}

		/// <summary>
		/// Pressing the character already chosen confirms it: the theme is applied, the main menu
		/// opens and this menu closes. A null character never counts as a repeat press, so pressing
		/// the random tile just selects it again.
		/// </summary>
		public void SetCharacter(CharacterItem c)
		{
			if (SelectedCharacter == c && c != null)
			{
				ThemeBuilder.instance.handleTheme(true, false, SelectedCharacter);
				MainMenu.instance.Open();
				CloseMenu();
				return;
			}

			if (SelectedTile != null) 
			{ 
				SelectedTile.IsSelected = false; 
				SelectedTile = null; 
			}

			SelectedCharacter = c;
			Singleton<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.SelectionChange);

			// When c is null, the first tile with a null Character matches, and the random tile is
			// first in Tiles. Random mode is then set only if that tile was the one matched.
			for (int i = 0; i < Tiles.Count; i++)
			{
				if(SelectedCharacter == Tiles[i].Character)
				{
					Tiles[i].IsNew = false;
					Tiles[i].IsSelected = true;
					SelectedTile = Tiles[i];
					break;
				}
			}

			if(c != null)
			{
				Singleton<CharacterManager>.Instance.UnlockData[c.ID].NewUnlock = false;
			}

			SelectRandomCharacter = (SelectedTile == randomTile);

            if (SelectedCharacter != null)
            {
                ES2.Save(SelectedCharacter.ID, "SelectedCharacter");
            }

            ES2.Save(SelectRandomCharacter, "SelectedCharacterRandom");

			CheckUnlockTab();
		}

		/// <summary>
		/// Recolors the existing tiles to the active theme before a rebuild, keeping each image's
		/// own alpha.
		/// </summary>
		private void UpdateTileColors()
		{
			Color col = ThemeBuilder.instance.getActiveTheme().levelCompleteColor;

			for (int i = 0; i < Tiles.Count; i++)
			{
				if(Tiles[i].PreviewFill != null)
				{
					col.a = Tiles[i].PreviewFill.color.a;
					Tiles[i].PreviewFill.color = col;
				}
				else
				{
					col.a = Tiles[i].BG.color.a;
					Tiles[i].BG.color = col;
				}
			}
		}

		/// <summary>
		/// When more than one character is unlocked, it draws up to 20 times to avoid both the
		/// chosen character and the one ThemeBuilder currently uses. If all draws fail, the last
		/// draw is returned anyway.
		/// </summary>
		public CharacterItem GetRandomCharacter()
		{
			CharacterItem[] unlocked = Singleton<CharacterManager>.Instance.GetUnlockedCharacters();
			if(unlocked.Length > 1)
			{
				int safety = 0;
				CharacterItem c;
				do
				{
					safety++;
					c = unlocked[Random.Range(0, unlocked.Length)];
				}
				while(safety < 20 && (c == SelectedCharacter || c == ThemeBuilder.instance.currentChar) );

				return c;
			}

			return unlocked[Random.Range(0, unlocked.Length)];
		}

		public CharacterItem GetSelectedCharacter()
		{
			InitIfNotInited();
			return SelectedCharacter;
		}

		public bool IsOpen()
		{
			return holder.gameObject.activeInHierarchy;
		}
		#endregion Character Selection
		#region Character Progress

		/// <summary>
		/// Progress is given only for stat-based characters that are neither tied to "TopScore" nor
		/// bought. For example, a stat of 30 with Value 120 gives 0.25, and values above Value are
		/// clamped to 1.
		/// </summary>
		private float GetCharacterProgress(CharacterItem item)
		{
			if(Singleton<CharacterManager>.Instance.UnlockData[item.ID].CharacterUnlocked)
			{
				return 1f;
			}
			else if(item.UnlockRequirement && item.Statistic != "TopScore" && item.UnlockBuyPrice == 0)
			{
				return Mathf.Clamp01((float)Singleton<StatManager>.Instance.GetStatValue(item.Statistic).GetValue<int>() / (float)item.Value);
			}
			else
			{
				return 0;
			}
		}

		#endregion Character Progress
		#region Misc

		public void OpenMainMenu()
		{
			MainMenu.instance.Open();
		}

		#endregion Misc
	}
}
