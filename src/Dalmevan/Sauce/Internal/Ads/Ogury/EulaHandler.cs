/*
 * Receives the Presage Ogury notice callbacks for found, not found and closed, and only writes
 * each one to the Unity log.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads.Ogury
{
    public class EulaHandler : PresageEula.IEulaHandler
    {
        public void OnEulaFound()
        {
            Debug.Log("Presage Ogury Eula found");
        }

        public void OnEulaNotFound()
        {
            Debug.Log("Presage Ogury Eula not found");
        }

        public void OnEulaClosed()
        {
            Debug.Log("Presage Ogury Eula closed");
        }
    }
}
