/*
 * Holds a static reference to the instance that last ran Awake, giving other code access to it.
 */
using Alrenix.Adverts;
using Alrenix.Framework.Analytics;
using Alrenix.Framework.SaveGame;
using Alrenix.Framework.Utility;
using Alrenix.Module;
using Alrenix.Module.Character;
using DG.Tweening;

using Alrenix.Framework.Stats;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump.UI
{
	public class CharacterHolder : MonoBehaviour 
	{
		public static CharacterHolder instance;

		private void Awake()
		{
			instance = this;
		}
	}
}
