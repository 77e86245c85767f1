/*
 * Plain (non-MonoBehaviour) singleton, created on first use.
 */
namespace Alrenix.Framework.Utility
{
    /// <summary>
    /// T needs a public parameterless constructor, and the created instance stays for the life of
    /// the process, since nothing here resets it.
    /// </summary>
    public class SingletonClass<T> where T : class, new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }

        /// <summary>
        /// Reads the field instead of Instance, so it never creates the object and stays false
        /// until Instance has first been read.
        /// </summary>
        public static bool InstanceExists()
        {
            return instance != null;
        }
    }
}
