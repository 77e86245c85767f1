/*
 * Writes the name of the character category at index id into this object's Text, which the
 * property fetches once and caches.
 */
using Alrenix.Framework.Utility;
using Alrenix.Module.Character;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump.UI
{
	public class CategoryTitle : MonoBehaviour
	{
		public int id; 

		private Text _text;

		private Text text
		{
			get
			{
				return _text != null ? _text : (_text = GetComponent<Text>());
			}
		}
			
		void Start()
		{
			text.text = Singleton<CharacterManager>.Instance.CharacterSettings.Categories[id].Name;
		}
	}
}
