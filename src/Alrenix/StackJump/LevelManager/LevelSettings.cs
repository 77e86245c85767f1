/*
 * Asset listing level categories, each with a game mode and its levels, plus time scales for slow
 * and fast play and the fire prefabs.
 */
using UnityEngine;

namespace Alrenix.StackJump.LevelManager
{
    public class LevelSettings : ScriptableObject
    {
        // Standard is the endless play; ChunksManager names the same mode Normal.
        public enum GameMode
        {
            Standard = 0,
            /// <summary>
            /// Normal shares value 0 with Standard, so both names compare equal.
            /// </summary>
            Normal = Standard,
            SlowMotion,
            HighSpeed,
            PerfectJumps,
            Fireball
        }

        [System.Serializable]
        public class LevelCategory
        {
            public string name;
            public GameMode gameMode;
            public LevelData[] levels = new LevelData[0];
        }

        public LevelCategory[] categories = new LevelCategory[0];

        public float slowTimeScale = 0.5f;
        public float fastTimeScale = 1.5f;

        public GameObject fireParticles;
        public GameObject fireball;
    }
}
