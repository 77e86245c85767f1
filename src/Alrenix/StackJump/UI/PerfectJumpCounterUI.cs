/*
 * Show writes the streak as "x" plus the number, so 3 reads x3, then turns the content on. Hide
 * only turns it off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump.UI
{
    // HUD counter of the perfect-jump streak.
    public class PerfectJumpCounterUI : MonoBehaviour
    {
        public static PerfectJumpCounterUI instance;

        public GameObject content;
        public Text counterText;

        void Awake()
        {
            instance = this;
        }

        public void Show(int streak)
        {
            counterText.text = "x" + streak;
            content.SetActive(true);
        }

        public void Hide()
        {
            content.SetActive(false);
        }
    }
}
