/*
 * Keeps this object placed just after a Text's content. Whenever the text changes, this object's x
 * becomes the target's x plus the text's preferred width plus fixedOffset, for example 100 + 80 -
 * 20 = 160, and its own y is kept.
 */
using UnityEngine;
using Alrenix.Framework.Interface;
using Alrenix.Framework.Stats;
using UnityEngine.UI;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework.Menu{
	public class MenuTextAlign : MonoBehaviour
	{
		public Text alignTarget;
		string currText;
		public float fixedOffset = -20f;

		void Update ()
		{
			if (currText != alignTarget.text) {
				float offset = GetTextOffset (alignTarget);
				Vector2 newPos;
				newPos.x = alignTarget.GetComponent<RectTransform> ().anchoredPosition.x + offset + fixedOffset;
				newPos.y = this.GetComponent<RectTransform> ().anchoredPosition.y;

				this.GetComponent<RectTransform> ().anchoredPosition = newPos;
				currText = alignTarget.text;
			}
		}

		float GetTextOffset(Text t)
		{
			return t.preferredWidth;
		}
	}
}
