/*
 * Base of the scene managers: one instance per type, reachable through the static Instance.
 */
using UnityEngine;

namespace Alrenix.Framework.Utility
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        /// <summary>
        /// The recorded instance; before its Awake, or once it is destroyed, the scene's active one (null if none).
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        public static bool InstanceExists()
        {
            return Instance != null;
        }

        void Awake()
        {
            instance = this as T;
            AwakeSingleton();
        }

        protected virtual void AwakeSingleton()
        {
        }
    }
}
