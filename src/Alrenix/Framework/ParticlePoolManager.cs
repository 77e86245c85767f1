/*
 * Collects the ObjectPool on each direct child into a list and finds pools by GameObject name.
 * Collection happens one child per 0.01 s coroutine step, so a pool is findable only after its
 * step. With four children, the last is added at least about 0.03 s after Awake.
 */
using System.Collections.Generic;
using Alrenix.Framework.Utility;
using UnityEngine;
using MovementEffects;

namespace Alrenix.Framework
{
    public class ParticlePoolManager : Singleton<ParticlePoolManager>
    {
        [HideInInspector]
        public List<ObjectPool> particlePools;
        protected override void AwakeSingleton()
        {
            particlePools = new List<ObjectPool>();
            Timing.RunCoroutine(GetChildPools());
        }

        IEnumerator<float> GetChildPools()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<ObjectPool>() != null)
                    particlePools.Add(transform.GetChild(i).GetComponent<ObjectPool>());
                yield return Timing.WaitForSeconds(0.01f);
            }
        }

        /// <summary>
        /// Names must match exactly, with case. The first match wins, and null is returned when no
        /// pool matches or the pool has not been collected yet.
        /// </summary>
        public ObjectPool GetParticlePool(string name)
        {
            for (int i = 0; i < particlePools.Count; i++)
            {
                if (particlePools[i].gameObject.name.Equals(name))
                {
                    return particlePools[i];
                }
            }

            return null;
        }
    }
}
