/*
 * Asset that holds one character's setup: ID and category, visuals, how it unlocks, and display
 * text. Its helpers read these fields. The preview falls back to the shared default image from
 * CharacterSettings, and the unlock descriptions replace every "[value]" placeholder with Value,
 * either in the raw string or in the Text after a Localize component has applied the term.
 */
using System;
using Alrenix.Framework.Stats;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Alrenix.Module.Character
{
	[CreateAssetMenu( fileName = "CharacterItem1", menuName = "Alrenix Template/Character Item" )]
	public class CharacterItem : ScriptableObject {

		[Header("Prereqs")]
		public CharacterSettings CharacterSettings;
		public StatsData StatSettings;
		public int ID;
	    public string DescriptionTermData;
		public int CategoryInt;
		public string Category;

		[Header("Visuals")]
		public GameObject Model;
		public Sprite PreviewImage;
		public Sprite PreviewLockedImage;
		public GameObject TrailParticles;
		public GameObject DeathParticles;

		[Header("Unlock Requirement")]
		public bool UnlockRequirement;
		public int StatisticInt;
		public string Statistic;
		public int Value;
		public string UnlockDescription1;
		public string UnlockDescription2;

		[Header("Unlock Buy")]
		public bool UnlockBuy;
		public int UnlockBuyPrice;

		[Header("Data")]
		public string Name = "Badass Character";
		public string Description = "rank 10";

		/// <summary>
		/// Characters without an unlock requirement count as ones the unlock machine can grant;
		/// CharacterManager also filters on UnlockRequirement when it picks random unlocks.
		/// </summary>
		public bool IsUnlockMachineCharacter() {
			return !UnlockRequirement;
		}

		public Sprite GetPreviewImage() {
			return PreviewImage != null ? PreviewImage : CharacterSettings.DefaultPreviewImage;
		}

		public Sprite GetPreviewLockedImage() {
			return GetPreviewImage();
		}

		public string GetUnlockDescription1() {
			// Example: "Reach [value] points" with Value 50 becomes "Reach 50 points".
			return UnlockDescription1.Replace("[value]", Value.ToString());
		}

		public string GetUnlockDescription2() {
			return UnlockDescription2.Replace("[value]", Value.ToString());
		}

		/// <summary>
		/// Applies the term first, then replaces "[value]" in the Text on the same GameObject, so
		/// that object must have a Text component.
		/// </summary>
		public void SetUnlockDescription1( ref Localize loc ) {
			loc.SetTerm( UnlockDescription1, null );
			loc.GetComponent<Text>().text = loc.GetComponent<Text>().text.Replace("[value]", Value.ToString());
		}

		public void SetUnlockDescription2( ref Localize loc ) {
			loc.SetTerm( UnlockDescription2, null );
			loc.GetComponent<Text>().text = loc.GetComponent<Text>().text.Replace("[value]", Value.ToString());
		}
	}
}
