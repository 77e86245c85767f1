// Stand-in for UnityEngine: Application; the host sets persistentDataPath (the save folder); Quit and OpenURL are logged.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string dataPath;

        public static string persistentDataPath
        {
            get => dataPath ?? (dataPath = Path.Combine(Path.GetTempPath(), "StackJump-save"));
            set => dataPath = value;
        }

        public static string identifier => "com.Company.ProductName";
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool quitRequested { get; private set; }
        public static string lastOpenedURL { get; private set; }

        /// <summary>
        /// Unity ends the player here; this stub only sets quitRequested and logs, and the caller
        /// keeps running.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Console.Error.WriteLine("Application.Quit");
        }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Console.Error.WriteLine("Application.OpenURL: " + url);
        }
    }
}
