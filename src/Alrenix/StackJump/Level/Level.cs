/*
 * Plain container that pairs a run's platform timing values with the names of its chunk objects,
 * in the same order.
 */
using Alrenix.StackJump.Gameplay;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alrenix.StackJump.Level
{

    public class Level
    {
        private List<string> order;
        private List<PlatformValues> platformValues;

        public Level()
        {
        }

        /// <summary>
        /// chunks must hold at least as many entries as platformValues; only the first
        /// platformValues.Count names are taken.
        /// </summary>
        public Level(List<PlatformValues> platformValues, List<GameObject> chunks)
        {
            this.platformValues = platformValues;

            this.order = new List<string>(this.platformValues.Count);
            for (var i = 0; i < this.platformValues.Count; i++)
                Order.Add(chunks[i].name);
        }

        public List<string> Order
        {
            get
            {
                return this.order;
            }
            set
            {
                this.order = value;
            }
        }

        public List<PlatformValues> PlatformValues
        {
            get
            {
                return this.platformValues;
            }
            set
            {
                this.platformValues = value;
            }
        }
    }
}
