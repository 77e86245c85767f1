using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Alrenix.Module.Character
{
	/// <summary>
	/// One character's tile in the character-select carousel, with its 3D model copy.
	/// </summary>
	public class CharacterPanelItem : MonoBehaviour
	{
		public Image Image;
		public Text nameText;
		public Text unlockValueText;
		public GameObject LikePanel;
		public Localize description;

		[HideInInspector] public GameObject Model;
		[HideInInspector] public string charName;
		[HideInInspector] public int unlockValue;

		public void Init()
		{
			if( nameText != null )
				nameText.text = charName;
			if( unlockValueText != null )
				unlockValueText.text = unlockValue > 0 ? unlockValue.ToString() : string.Empty;
		}
	}
}
