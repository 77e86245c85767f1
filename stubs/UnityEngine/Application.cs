// Stand-in for UnityEngine: Application; the host sets persistentDataPath (the save folder); Quit and OpenURL are logged.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string dataPath;

        public static string persistentDataPath
        {
            get => dataPath ?? (dataPath = Path.Combine(Path.GetTempPath(), "StackJump-save"));
            set => dataPath = value;
        }

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static string version => "1.0";
        public static string identifier => "com.Company.ProductName";
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool quitRequested { get; private set; }
        public static string lastOpenedURL { get; private set; }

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
