/*
 * Play button component holding a MenuFront reference and a reopen flag.
 */
using UnityEngine;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework.Menu{
	public class MenuPlay : MonoBehaviour
	{
		private MenuFront menu;
		public bool CloseAndReopenMenu = true;
		public void OnPlayButton()
		{
		}
	}
}
