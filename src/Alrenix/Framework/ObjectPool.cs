/*
 * A pool of copies of one object (a particle effect): a spawn reuses an inactive copy or makes a
 * new one, puts it at the given object and plays it. A copy goes back to the pool by deactivating
 * itself (e.g. with AutoDeactivateGameObject).
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alrenix.Framework
{
    public class ObjectPool : MonoBehaviour
    {
        public GameObject pooledObject;
        List<GameObject> pool = new List<GameObject>();

        public GameObject SpawnObjectAt(GameObject at)
        {
            GameObject spawned = pool.Find(o => o != null && !o.activeSelf);
            if (spawned == null)
            {
                spawned = Instantiate(pooledObject, transform);
                pool.Add(spawned);
            }
            spawned.transform.position = at.transform.position;
            spawned.SetActive(true);
            ParticleSystem particles = spawned.GetComponent<ParticleSystem>();
            if (particles != null)
                particles.Play();
            return spawned;
        }
    }
}
