/*
 * Serializable theme definition that the Unity inspector can edit, exposing its name, identifier
 * and filler and chunk prefab lists through read-only properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alrenix.StackJump.Level
{

    [Serializable]
    public class LevelTheme
    {
        /// <summary>
        /// The properties return these same lists, not copies, so a caller changing a list changes
        /// the theme.
        /// </summary>
        public string name;
        public int identifier;
        public List<GameObject> fillers;
        public List<GameObject> chunks;

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public List<GameObject> Fillers
        {
            get
            {
                return this.fillers;
            }
        }

        public List<GameObject> Chunks
        {
            get
            {
                return this.chunks;
            }
        }

        public int Identifier
        {
            get
            {
                return this.identifier;
            }
        }
    }
}
