/*
 * Shows one particle system from a set by index, deactivating the others, and plays it.
 */
using UnityEngine;

namespace Alrenix.StackJump.FX
{

    public class PerfectJumpParticles : MonoBehaviour
    {
        public ParticleSystem[] particles;

        public void PlayParticles(int i)
        {

            // An out-of-range index uses the nearest end. An empty array makes the indexing below
            // throw.
            i = Mathf.Clamp(i, 0, particles.Length - 1);

            for (int a = 0; a < particles.Length; a++)
            {
                if (i != a)
                    particles[a].gameObject.SetActive(false);
                else
                    particles[a].gameObject.SetActive(true);
            }

            particles[i].Play();

        }

    }

}
