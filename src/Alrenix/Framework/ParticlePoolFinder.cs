/*
 * Finds the particle pool named particleName through ParticlePoolManager and spawns from it when
 * asked.
 */
using UnityEngine;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework
{
    public class ParticlePoolFinder : MonoBehaviour
    {
        [HideInInspector]
        public string particleName;
        ObjectPool particlePool;

        void Start()
        {
            particlePool = Singleton<ParticlePoolManager>.Instance.GetParticlePool(particleName);
        }

        public void Spawn(GameObject posToSpawn)
        {
            // The manager fills its list gradually, so the lookup in Start can come back null; the
            // lookup is retried here before use, and nothing spawns while it is still missing.
            if(particlePool == null)
            {
                particlePool = Singleton<ParticlePoolManager>.Instance.GetParticlePool(particleName);
            }
            if(particlePool != null)
                particlePool.SpawnObjectAt(posToSpawn);
        }
    }
}
