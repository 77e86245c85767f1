/*
 * When enabled, looks up the registered MenuHighScore screen in MenuScreenManager by its exact
 * type and caches it.
 */
using UnityEngine;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using UnityEngine.UI;

namespace Alrenix.Framework.Menu{
	public class MenuHighScoreText : MonoBehaviour
	{
		private MenuHighScore menu;

		void OnEnable(){
			if (menu == null) {
				menu =(MenuHighScore) MenuScreenManager.Instance.GetMenuScreen (typeof(MenuHighScore));
			} 
			if (menu != null) {
			}
		}

	}
}
