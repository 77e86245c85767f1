/*
 * The SDK's cross-promotion panel on the menu canvas. The game moves its RectTransform to make room for
 * the banner.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal.CrossPromo.Canvas
{
    public class AFormatManager : MonoBehaviour
    {
        static AFormatManager _instance;

        /// <summary>
        /// Found on first use, so callers may ask for it from their Awake whatever the scene order.
        /// </summary>
        public static AFormatManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<AFormatManager>();
                return _instance;
            }
        }
    }
}
