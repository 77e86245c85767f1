/*
 * ScriptableObject asset holding a list of event names.
 */
using UnityEngine;

namespace Alrenix.Framework.Events
{
    [CreateAssetMenu(fileName = "EventData", menuName = "Event Data")]
    public class EventData : ScriptableObject
    {
        [SerializeField]
        private string[] eventNames;

        public string[] GetEventNames()
        {
            // Never returns null. A non-null result is the stored array itself, so changing its
            // contents changes the asset's data.
            return eventNames == null ? new string[0] : eventNames;
        }
    }
}
