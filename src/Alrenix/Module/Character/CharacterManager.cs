/*
 * Keeps an unlock table keyed by character ID and decides which characters can be granted and how.
 * On Awake, SetDefaultUnlocks fills the table from default characters, saved flags and the
 * UnlockAll setting. Start then works out the buy price from the unlocked count and caches in save
 * data whether a purchasable unlock exists and can be afforded. Random unlocks choose a category,
 * first by a fixed order and then at random, and pick an eligible character from it;
 * requirement-based unlocks compare stats with each character's threshold. Unlocks are saved under
 * "CharacterUnlocked" plus the ID and announced through game events.
 */
using System;
using System.Collections.Generic;
using Alrenix.Framework.Events;
using Alrenix.Framework.Saving;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.Module.Character
{
	public class CharacterManager : Singleton<CharacterManager> {

		/// <summary>
		/// Save keys for the two flags written by CheckUnlockableCharacters.
		/// </summary>
		private class CharacterSaveKeys:SaveIdentifier
		{
			public static readonly SaveKeyPair IsCharacterUnlockAvailable = new SaveKeyPair("CharacterModule__isCharacterUnlockAvailable", global::Alrenix.Framework.Saving.SaveObjectType.Boolean);
			public static readonly SaveKeyPair AllPurchasableCharactersUnlocked = new SaveKeyPair("CharacterModule__allPurchasableCharactersUnlocked", global::Alrenix.Framework.Saving.SaveObjectType.Boolean);
		}
		
		/// <summary>
		/// The character settings.
		/// </summary>
		public CharacterSettings CharacterSettings;

		/// <summary>
		/// Contains record of whether characters are unlocked or not
		/// </summary>
		public Dictionary<int, UnlockStatus> UnlockData;

		/// <summary>
		/// Result text of the last UnlockRandomCharacter call, which is also logged.
		/// </summary>
		public string UnlockMessage;

		/// <summary>
		/// Name of the event notified with the unlocked CharacterItem after a random unlock.
		/// </summary>
		public string UnlockEvent;

		public CharacterItem UnlockedCharacter;

		public int CharacterBuyCost;

		/// <summary>
		/// Builds the unlock table in Awake, before Start counts unlocks from it.
		/// </summary>
		protected override void AwakeSingleton() {
			SetDefaultUnlocks();
		}

		private void Start() {
			// Price is StartPrice plus IncreasePrice for each non-default unlock, capped at
			// MaxPrice. Example: start 100, increase 50, 3 unlocked and max 500 give 250. It is
			// computed once, here.
			CharacterBuyCost = Singleton<CharacterManager>.Instance.CharacterSettings.PriceItem.GetPrice("StartPrice");
			CharacterBuyCost += Singleton<CharacterManager>.Instance.GetUnlockedCount(false) * Singleton<CharacterManager>.Instance.CharacterSettings.PriceItem.GetPrice("IncreasePrice");
			CharacterBuyCost = Mathf.Min(CharacterBuyCost, CharacterSettings.PriceItem.GetPrice("MaxPrice"));
			CheckUnlockableCharacters();
		}

		public void DeleteSaves()
		{
			SaveManager.DeleteAndStopSaving();
		}

		/// <summary>
		/// Detects whether there are any more characters to unlock and what price they are, 
		/// and then caches those in the save system so that the frontend can access them with a simple flag
		/// </summary>
		private void CheckUnlockableCharacters()
		{
			// Both flags start in the state where nothing can be bought. A missing TotalCurrency
			// stat keeps the unlock unavailable even when characters remain.
			bool isCharacterUnlockAvailable = false;
			bool allPurchasableCharactersUnlocked = true;

			if (CanUnlockRandomCharacter())
			{
				allPurchasableCharactersUnlocked = false;

				if (Singleton<StatManager>.Instance.GetStatFromName("TotalCurrency") != null &&
					Singleton<StatManager>.Instance.GetStatFromName("TotalCurrency").value.GetValue<int>() >= CharacterBuyCost)
				{
					isCharacterUnlockAvailable = true;
				}
			}
			
			SaveManager.Save(isCharacterUnlockAvailable, CharacterSaveKeys.IsCharacterUnlockAvailable.identifier);
			SaveManager.Save(allPurchasableCharactersUnlocked, CharacterSaveKeys.AllPurchasableCharactersUnlocked.identifier);
		}

		public void SetDefaultUnlocks()
		{
			// Runs only when the table is absent or empty, so a second call keeps the existing
			// state.
			if (UnlockData == null || UnlockData.Count == 0)
			{
				UnlockData = new Dictionary<int, UnlockStatus>();

				for (int i = 0; i < CharacterSettings.Characters.Count; i++)
				{
					// When IDs repeat in the settings they share one entry, and the later
					// character's status replaces the earlier one.
					UnlockData[CharacterSettings.Characters[i].ID] = new UnlockStatus();
					
					// default characters are set up as unlocked
					if (CharacterSettings.IsDefaultCharacter(CharacterSettings.Characters[i]))
					{
						UnlockData[CharacterSettings.Characters[i].ID].CharacterUnlocked = true;
					} 
					// if the character has already been unlocked
					else if (SaveManager.Load<bool>("CharacterUnlocked" + CharacterSettings.Characters[i].ID))
					{
						UnlockData[CharacterSettings.Characters[i].ID].CharacterUnlocked = true;
					}
					else
					{	
						UnlockData[CharacterSettings.Characters[i].ID].CharacterUnlocked = CharacterSettings.UnlockAll;
					}
				}
			}
		}

		/// <summary>
		/// Marks every character as unlocked in memory only; nothing is saved.
		/// </summary>
		public void UnlockAll() {
			UnlockData = new Dictionary<int, UnlockStatus>();
			for( int i = 0; i < CharacterSettings.Characters.Count; i++ ) {
				UnlockData[CharacterSettings.Characters[i].ID] = new UnlockStatus();
				UnlockData[CharacterSettings.Characters[i].ID].CharacterUnlocked = true;
			}
		}

		/// <summary>
		/// Sets the flags, notifies "Character" with the unlocked and total counts, and saves. An
		/// ID missing from the table throws KeyNotFoundException.
		/// </summary>
		public void UnlockSpecific(int id, bool notice = true) {
			CharacterItem character = CharacterSettings.GetCharacterFromID(id);
			UnlockData[id].CharacterUnlocked = true;
			UnlockData[id].NewUnlock = notice;
			UnlockData[id].NewUnlockNotice = notice;
			SingletonClass<GameEventManager>.Instance.Notify("Character", new GameEventArgs(GetUnlockedCount(true), CharacterSettings.Characters.Count));
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("CharactersUnlocked:" + Singleton<CharacterManager>.Instance.GetUnlockedCount(true));
			SaveManager.Save(true, "CharacterUnlocked" + id);
		}

		/// <summary>
		/// With countDefault false, default characters are skipped even when they are unlocked.
		/// </summary>
		public int GetUnlockedCount( bool countDefault = true ) {
			int value = 0;
			for( int i = 0; i < CharacterSettings.Characters.Count; i++ ) {
				if( !countDefault && CharacterSettings.IsDefaultCharacter(CharacterSettings.Characters[i]))
					continue;
				if( UnlockData[CharacterSettings.Characters[i].ID].CharacterUnlocked )
					value++;
			}
			return value;
		}

		public int GetUnlockableTotal( bool countDefault = true ) {
			return CharacterSettings.Characters.Count + (countDefault ? 0 : -CharacterSettings.DefaultCharacters.Length);
		}

		public int GetTotalUnlocksForCategory( int categoryID ) {
			int total = 0;
			if( !CharacterSettings.Categories[categoryID].IncludeInUnlockingMachine )
				return 0;
			for( int i = 0; i < CharacterSettings.Characters.Count; i++ ) {
				if( CharacterSettings.Characters[i].CategoryInt == categoryID )
					total++;
			}
			return total;
		}

		/// <summary>
		/// Eligible means in the category, still locked, without an unlock requirement and not a
		/// default, which are the same filters UnlockRandomCharacter applies.
		/// </summary>
		public int GetEligibleUnlocksForCategory( int categoryID ) {
			int total = 0;
			if( !CharacterSettings.Categories[categoryID].IncludeInUnlockingMachine )
				return 0;
			for( int i = 0; i < CharacterSettings.Characters.Count; i++ ) {
				if( CharacterSettings.Characters[i].CategoryInt == categoryID && !UnlockData[CharacterSettings.Characters[i].ID].CharacterUnlocked && !CharacterSettings.Characters[i].UnlockRequirement && !CharacterSettings.IsDefaultCharacter(CharacterSettings.Characters[i]) )
					total++;
			}
			return total;
		}

		/// <summary>
		/// The first InitialFixedUnlockOrderCount unlocks follow InitialFixedUnlockOrderInt, and an
		/// exhausted entry moves on to the next index. Example: order [1,3], unlockCount 0 and
		/// category 1 exhausted give category 3. After the fixed order, up to 100 random categories
		/// are tried; if none qualifies, the last one drawn is returned and has no eligible
		/// characters.
		/// </summary>
		public int GetUnlockCategory( int unlockCount ) {
			if( unlockCount < CharacterSettings.InitialFixedUnlockOrderCount ) {
				int iCategory = CharacterSettings.InitialFixedUnlockOrderInt[unlockCount];
				if( GetEligibleUnlocksForCategory(iCategory) == 0 )
					return GetUnlockCategory(unlockCount+1);	
				else
					return CharacterSettings.InitialFixedUnlockOrderInt[unlockCount];
			}

			int category = -1;

			for( int i = 0; i < 100; i++ ) {
				category = UnityEngine.Random.Range(0, CharacterSettings.Categories.Length);
				if( CharacterSettings.Categories[category].IncludeInUnlockingMachine && GetEligibleUnlocksForCategory(category) > 0 )
					break;
			}

			return category;
		}

		public bool CanUnlockRandomCharacter()
		{
			// The number of non-default unlocks serves as the position in the fixed order.
			int unlockCategory = GetUnlockCategory( GetUnlockedCount( false ) );

			return GetEligibleUnlocksForCategory( unlockCategory  ) > 0;
		}

		/// <summary>
		/// With unlockCategory -1 the category is chosen as in CanUnlockRandomCharacter; because of
		/// the random draw, the two calls can choose different categories. Unlike UnlockSpecific,
		/// this method leaves the NewUnlock flags unchanged.
		/// </summary>
		public CharacterItem UnlockRandomCharacter( int unlockCategory = -1, bool spinWheel = true ) {
			if( unlockCategory == -1 )
				unlockCategory = GetUnlockCategory( GetUnlockedCount( false ) );

			int length = CharacterSettings.Characters.Count;
			List<CharacterItem> availableCharacters = new List<CharacterItem>();

			for( int i = 0; i < length; i++ ) {
				if( CharacterSettings.Characters[i].CategoryInt == unlockCategory && !UnlockData[CharacterSettings.Characters[i].ID].CharacterUnlocked && !CharacterSettings.Characters[i].UnlockRequirement && !CharacterSettings.IsDefaultCharacter(CharacterSettings.Characters[i]) )
					availableCharacters.Add(CharacterSettings.Characters[i]);
			}

			if( availableCharacters.Count == 0 ) {
				UnlockMessage = "No characters to unlock!";

				Debug.Log(UnlockMessage);
				return null;
			}

			int index = UnityEngine.Random.Range(0, availableCharacters.Count);
			UnlockedCharacter = availableCharacters[index];

			// The wheel animation starts only if the machine exists and spinWheel is true;
			// CharacterCategoryRewardType passes false.
			if( Singleton<CharacterUnlockMachine>.InstanceExists() && spinWheel ) {
				Singleton<CharacterUnlockMachine>.Instance.OpenMenu();
				Singleton<CharacterUnlockMachine>.Instance.DoUnlockAnimation(unlockCategory);
			}

			// Finds the chosen character's ID by matching the reference in the settings list.
			int trueID = -1;

			for( int i = 0; i < CharacterSettings.Characters.Count; i++ ) {
				if( UnlockedCharacter == CharacterSettings.Characters[i] ) {
					trueID = CharacterSettings.Characters[i].ID;
					break;
				}
			}

			UnlockData[trueID].CharacterUnlocked = true;

			UnlockMessage = "Character unlocked!\n" + UnlockedCharacter.ID + " - " + UnlockedCharacter.Name + " (" + UnlockedCharacter.Category + ")";

			Debug.Log(UnlockMessage);

			if( Singleton<CharacterSelectPanel>.InstanceExists() && Singleton<CharacterSelectPanel>.Instance.IsAvailable() ) {
				Singleton<CharacterSelectPanel>.Instance.Reload();
			}
				
			
			// Tell the game that a new character has been unlocked!
			SingletonClass<GameEventManager>.Instance.Notify(UnlockEvent, new GameEventArgs(UnlockedCharacter));

			// Refreshes the cached save flags after the table has changed.
			CheckUnlockableCharacters();

			SaveManager.Save(true, "CharacterUnlocked" + UnlockedCharacter.ID);

			return UnlockedCharacter;

		}

		/// <summary>
		/// Counts only characters of the given category, in list order; an ID that is not found
		/// returns 0, the same as the first position.
		/// </summary>
		public int GetPositionInCatergory(int CharacterID, int categorieID)
		{
			int position = 0;
			foreach (CharacterItem characterItem in CharacterSettings.Characters)
			{
				if( characterItem.CategoryInt == categorieID )
				{
					if (characterItem.ID == CharacterID)
						return position;
					position++;
				}
			}
			return 0;
		}

		public CharacterItem[] GetUnlockedCharacters() {
			List<CharacterItem> list = new List<CharacterItem>();
			foreach( CharacterItem c in CharacterSettings.Characters ) {
				if( UnlockData[c.ID].CharacterUnlocked ) {
					list.Add( c );
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Needs at least one unlocked character, because the array is indexed directly.
		/// </summary>
		public CharacterItem GetRandomUnlockedCharacter() {
			CharacterItem[] chars = GetUnlockedCharacters();
			return chars[ UnityEngine.Random.Range( 0, chars.Length ) ];
		}

		/// <summary>
		/// Loops until a full pass unlocks nothing. Only characters that are locked and unsaved,
		/// have an unlock requirement and no buy price, and whose statistic has reached Value are
		/// unlocked.
		/// </summary>
		public void UnlockCharactersBasedOnUnlockRequirements() {
			bool didUnlock = false;
			do {
				didUnlock = false;
				foreach( CharacterItem c in CharacterSettings.Characters ) {
					bool doesUnlock = false;
					if (!UnlockData[c.ID].CharacterUnlocked && !SaveManager.Load<bool>("CharacterUnlocked" + c.ID) ) {
						if( !c.UnlockRequirement )
							doesUnlock = false;
						else if( c.UnlockBuyPrice > 0 )
							doesUnlock = false;
						else {
	                        if (Singleton<StatManager>.Instance.GetStatValue(c.Statistic).GetValue<int>() >= c.Value)
	                            doesUnlock = true;
						}
						if( doesUnlock ) {
							didUnlock = true;
							UnlockSpecific( c.ID, true );
							Debug.Log( "Unlocked character: " + c.Name );
						}
					}
				}
			} while( didUnlock );
			// The event argument is the unlocked total minus the CharactersUnlocked stat.
			SingletonClass<GameEventManager>.Instance.Notify("OnCharacterUnlock", new GameEventArgs(GetUnlockedCount(true) - Singleton<StatManager>.Instance.GetStatValue("CharactersUnlocked").GetValue<int>()));
		}

	    /// <summary>
	    /// Clears NewUnlock but leaves NewUnlockNotice set.
	    /// </summary>
	    public void ClearNewUnlocks()
	    {
			for (int i = 0; i < CharacterSettings.Characters.Count; i++)
			{
				UnlockData[CharacterSettings.Characters[i].ID].NewUnlock = false;
			}
		}

	    public void ClearNewUnlock( int id )
	    {
	        UnlockData[id].NewUnlock = false;
	    }

	    public bool HasNewCharacters()
	    {
			for (int i = 0; i < CharacterSettings.Characters.Count; i++)
			{
				if (UnlockData[CharacterSettings.Characters[i].ID].NewUnlock)
				{
					return true;
				}
			}
			return false;
		}

	    public class UnlockStatus {
			public bool CharacterUnlocked;
	        public bool NewUnlock;
	        public bool NewUnlockNotice;
		}
	}
}
