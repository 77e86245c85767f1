/*
 * Spawns an object from the assigned pool at this GameObject each time it is enabled.
 */
using UnityEngine;

namespace Alrenix.Framework
{
	public class OnEnableParticleInstantiate : MonoBehaviour {

		public ObjectPool particlePool;
		
		void OnEnable()
		{
			particlePool.SpawnObjectAt(this.gameObject);
		}
	}
}
