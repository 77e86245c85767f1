/*
 * Data asset for one designed tower: an ordered array of PlatformData holding each platform's
 * speed, interval, side and optional fireball property.
 */
using UnityEngine;

namespace Alrenix.StackJump.LevelManager
{
    // A designed tower: one entry per platform, in order.
    public class LevelData : ScriptableObject
    {
        public enum Direction
        {
            Left,
            Right
        }

        public enum PlatformProperty
        {
            None,
            Fireball
        }

        [System.Serializable]
        public class PlatformData
        {
            public float speed;
            public float interval;
            public Direction direction;
            public PlatformProperty property;
        }

        /// <summary>
        /// Starts empty rather than null, so a new asset has zero platforms.
        /// </summary>
        public PlatformData[] platforms = new PlatformData[0];
    }
}
