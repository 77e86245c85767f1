/*
 * Shows or hides the first child by playing one DOTween animation forward or backward. isActive
 * tracks the intended state.
 */
using UnityEngine;
using DG.Tweening;
using Alrenix.StackJump.Gameplay;

namespace Alrenix.StackJump.UI
{
    public class CurrencyPanel : MonoBehaviour
    {
        public static CurrencyPanel instance;
        private GameObject child { get { return _child ? _child : (_child = transform.GetChild(0).gameObject); } }
        private GameObject _child;
        private DOTweenAnimation animation { get { return _animation ? _animation : (_animation = GetComponent<DOTweenAnimation>()); } }
        private DOTweenAnimation _animation;

        public bool isActive = true;

        void Awake()
        {
            instance = this;
        }

        public void Show()
        {
            // Only a hidden panel reopens, and only when currency is enabled. Any pending DoHide
            // from an earlier Hide is cancelled, so a reopen during the fade is not switched off.
            if (!isActive && GameManager.instance.CurrencyEnabled())
            {
                CancelInvoke("DoHide");
                isActive = true;
                child.SetActive(true);
                animation.DORestart();
            }
            else if (!GameManager.instance.CurrencyEnabled())
            {
                // With currency disabled, the child is switched off at once and isActive is left
                // unchanged.
                DoHide();
            }
        }

        public void Hide()
        {
            if (isActive)
            {
                // The child is deactivated only after the backward tween has had its full
                // duration.
                Invoke("DoHide", animation.duration);
                isActive = false;
                animation.DOPlayBackwards();
            }
        }

        private void DoHide()
        {
            child.SetActive(false);
        }
    }

}
