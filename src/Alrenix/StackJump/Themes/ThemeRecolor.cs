/*
 * Tints the sprite with the active theme's first color, keeping its alpha.
 */
using UnityEngine;

namespace Alrenix.StackJump.Themes
{
	public class ThemeRecolor : MonoBehaviour
	{
		public SpriteRenderer sr;

		void Start()
		{
			Color col = ThemeBuilder.instance.getActiveTheme().Color1;
			col.a = sr.color.a;
			sr.color = col;

		}
	}
}
