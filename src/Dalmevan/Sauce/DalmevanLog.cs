/*
 * The SDK's log: each line is prefixed with the tag of the SDK part that wrote it.
 */
using UnityEngine;

namespace Dalmevan.Sauce
{
    public static class DalmevanLog
    {
        public static void Log(string tag, string message)
        {
            Debug.Log("[" + tag + "] " + message);
        }

        public static void LogW(string tag, string message)
        {
            Debug.LogWarning("[" + tag + "] " + message);
        }
    }
}
