/*
 * Opens and closes the character carousel and keeps the choice in ES2. Opening reloads the saved
 * selection, falling back to the first default character. Closing saves the choice and the random
 * flag and refreshes CharacterMenu. It then rebuilds the theme around the picked character or a
 * random unlocked one.
 */
using UnityEngine;
using Alrenix.Framework.Utility;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Themes;
using Alrenix.StackJump.UI;

namespace Alrenix.Module.Character
{
	/// <summary>
	/// The 3D character-select menu that owns the carousel (CharacterSelectPanel and CharacterSelectScroll).
	/// It shares the saved selection ("SelectedCharacter", "SelectedCharacterRandom") with CharacterMenu.
	/// </summary>
	public class CharacterSelect : MonoBehaviour
	{
		public static CharacterSelect instance;

		public GameObject holder;
		public CharacterSelectPanel panel;
		public CharacterSelectScroll scroll;

		[HideInInspector] public bool isOn;
		public bool SelectRandomCharacter;

		private CharacterItem selectedCharacter;
		public CharacterItem SelectedCharacter
		{
			get { return selectedCharacter; }
			set
			{
				// Picking a different character turns random selection off, while assigning the
				// same one leaves it as it is.
				if( value != selectedCharacter )
					SelectRandomCharacter = false;
				selectedCharacter = value;
			}
		}

		private void Awake()
		{
			instance = this;
		}

		private void Start()
		{
			Init();
		}

		public void Init()
		{
			CharacterSettings cs = Singleton<CharacterManager>.Instance.CharacterSettings;
			// With nothing saved, the ID of the first default character is used, so
			// DefaultCharacters must not be empty.
			int id = ES2.Exists( "SelectedCharacter" ) ? ES2.Load<int>( "SelectedCharacter" ) : cs.DefaultCharacters[0].ID;
			// Writing the field instead of the property skips the setter's reset of the random
			// flag; the flag is then read from its own key.
			selectedCharacter = cs.GetCharacterFromID( id );
			SelectRandomCharacter = ES2.Exists( "SelectedCharacterRandom" ) && ES2.Load<bool>( "SelectedCharacterRandom" );
		}

		public void OpenMenu()
		{
			Init();
			isOn = true;
			holder.SetActive( true );
			panel.OnMenuOpen();
		}

		public void CloseMenu()
		{
			isOn = false;
			// A null selection leaves the previously saved ID in place.
			if( SelectedCharacter != null )
				ES2.Save( SelectedCharacter.ID, "SelectedCharacter" );
			ES2.Save( SelectRandomCharacter, "SelectedCharacterRandom" );
			if( CharacterMenu.instance != null )
				CharacterMenu.instance.Init();

			// In random mode, every close draws a new random unlocked character.
			CharacterItem c = SelectRandomCharacter ? Singleton<CharacterManager>.Instance.GetRandomUnlockedCharacter() : SelectedCharacter;
			ThemeBuilder.instance.handleTheme( true, !GameManager.instance.enableThemeSelection, c );
			if( GameManager.instance.enableThemeSelection )
				ThemeBuilder.instance.setTheme( CharacterThemeMenu.instance.SelectedTheme ); // the chosen theme comes back after the carousel's preview
			holder.SetActive( false );
		}
	}
}
