/*
 * Tracks which themes are unlocked, keyed by theme ID. When theme selection is enabled, Start
 * first builds the table from defaults, saved flags and UnlockAllThemes. It then unlocks the theme
 * of every character that is already unlocked. Unlocking writes a saved flag, which
 * SetDefaultUnlocks reads back the next time the table is built.
 */
using System.Collections.Generic;
using System.Linq;
using Alrenix.Framework.Saving;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using Alrenix.Module.Character;
using Alrenix.StackJump.Gameplay;
using UnityEngine;

namespace Alrenix.StackJump.Themes
{
 	public class ThemeManager : Singleton<ThemeManager>
	{
		public bool UnlockAllThemes;
		public Theme[] DefaultThemes;
		public Dictionary<int, UnlockStatus> UnlockData;

		private void Start()
		{
			if (GameManager.instance.enableThemeSelection)
			{
				SetDefaultUnlocks();
				SetCharacterBasedUnlocks();
			}
		}

		public void SetDefaultUnlocks()
		{
			// Builds only when the table is null or empty, so a later call keeps unlocks made at
			// runtime. Default themes are unlocked; others use their saved flag, else
			// UnlockAllThemes.
			if (UnlockData == null || UnlockData.Count == 0)
			{
				UnlockData = new Dictionary<int, UnlockStatus>();
				for (int i = 0; i < ThemeBuilder.instance.themes.Length; i++)
				{
					UnlockData[ThemeBuilder.instance.themes[i].ID] = new UnlockStatus();

					if (IsDefaultTheme(ThemeBuilder.instance.themes[i]))
						UnlockData[ThemeBuilder.instance.themes[i].ID].CharacterUnlocked = true;
					else
						if (SaveManager.Load<bool>("ThemeUnlocked"+ThemeBuilder.instance.themes[i].ID))
							UnlockData[ThemeBuilder.instance.themes[i].ID].CharacterUnlocked = true;
						else
							UnlockData[ThemeBuilder.instance.themes[i].ID].CharacterUnlocked = UnlockAllThemes;
				}
			}
		}

		public void SetCharacterBasedUnlocks()
		{
			// Uses each character's CategoryInt as the theme key. When that theme gets unlocked
			// here, the character's new-unlock flags are copied onto it.
			foreach (var character in CharacterManager.Instance.CharacterSettings.Characters)
			{
				if (CharacterManager.Instance.UnlockData[character.ID].CharacterUnlocked &&
				    UnlockThemeFromCharacter(character))
				{
					ThemeManager.Instance.UnlockData[character.CategoryInt].NewUnlock =
						CharacterManager.Instance.UnlockData[character.ID].NewUnlock;
					ThemeManager.Instance.UnlockData[character.CategoryInt].NewUnlockNotice =
						CharacterManager.Instance.UnlockData[character.ID].NewUnlockNotice;
				}
			}
		}

		public void UnlockThemeWithID(int id)
		{
			var theme = GetThemeWithID(id);
			// Throws KeyNotFoundException if id is not a key in UnlockData, as UnlockedTheme does.
			UnlockData[id].CharacterUnlocked = true;
			UnlockData[id].NewUnlock = true;
			UnlockData[id].NewUnlockNotice = true;
			SaveManager.Save<bool>(true, "ThemeUnlocked"+id);
		}

		public bool UnlockThemeFromCharacter(CharacterItem character)
		{
			if (!GameManager.instance.enableThemeSelection)
				return false;

			var id = character.CategoryInt;
			if (!UnlockedTheme(id))
			{
				UnlockThemeWithID(id);
				return true;
			}

			return false;
		}

		public bool UnlockedTheme(int id)
		{
			return UnlockData[id].CharacterUnlocked;
		}

		public Theme GetThemeWithID(int id)
		{
			return ThemeBuilder.instance.themes.FirstOrDefault(x => x.ID == id);
		}

		public bool IsDefaultTheme(int id)
		{
			return DefaultThemes.FirstOrDefault(x => x.ID == id) != null;
		}

		public bool IsDefaultTheme(Theme theme)
		{
			return DefaultThemes.FirstOrDefault(x => x == theme) != null;
		}
		/// <summary>
		/// Per-theme flags: CharacterUnlocked decides whether the theme counts as unlocked, and the
		/// other two mark a fresh unlock set by UnlockThemeWithID or copied from a character.
		/// </summary>
		public class UnlockStatus
		{
			public bool CharacterUnlocked;
			public bool NewUnlock;
			public bool NewUnlockNotice;
		}
	}
}
