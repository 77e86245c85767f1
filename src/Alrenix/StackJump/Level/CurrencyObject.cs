/*
 * Drives a collectible coin. It hides its children while above the player's visibility margin. On
 * the player's first trigger contact during a game, it plays a detached particle effect, counts
 * the pickup, raises OnCurrencyPickup and destroys itself.
 */
using Alrenix.Framework.Events;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.UI;
using UnityEngine;

namespace Alrenix.StackJump.Level
{
    public class CurrencyObject : MonoBehaviour
    {
        public ParticleSystem ps;

        bool once = false;
        bool visible = true;
        bool wasVisible = true;

        private void Update()
        {
            if (GameManager.instance.gameStarted)
            {
                // Children are toggled only when visibility changes and the player can update, not
                // every frame.
                wasVisible = visible;
                visible = transform.position.y < Player.Instance.transform.position.y + ChunksManager.instance.disableRenderingAbovePlayerY;
                if (wasVisible != visible && Player.Instance.canUpdate)
                {
                    if (visible)
                    {
                        foreach (Transform child in transform)
                        {
                            child.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        foreach (Transform child in transform)
                        {
                            child.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        private void OnTriggerEnter(Collider coll)
        {
            // once guards against a second trigger before the deferred Destroy takes effect.
            if (coll.transform == Player.Instance.transform && !once && GameManager.instance.gameStarted)
            {
                once = true;
                // Unparenting keeps the effect alive after the coin is destroyed; it is removed
                // after its duration.
                ps.transform.parent = null;
                ps.Play();
                Destroy(ps.gameObject, ps.duration);
                AudioController.Play("CurrencyPickup");

                Player.Instance.currencyCount += 1;

                GameEventManager.Instance.Notify("OnCurrencyPickup", new GameEventArgs(new object[] { 1 }));
                Destroy(gameObject);
            }
        }
    }
}
