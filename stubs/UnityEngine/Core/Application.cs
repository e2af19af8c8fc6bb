// Stand-in for the Unity engine: Application (a desktop player), Debug (to standard output) and their enums.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }
    public enum SystemLanguage { Korean, English, Chinese, ChineseSimplified, ChineseTraditional, Japanese, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        // No game or config service is reachable from here: the player reports no connection.
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static string version => "1.0";
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "mage-game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        // As the player does: OnApplicationQuit goes out (the lobby saves there), then the loop stops.
        public static void Quit() { if (!EngineLoop.QuitRequested) EngineLoop.Quit(); EngineLoop.QuitRequested = true; }
        public static void OpenURL(string url) => Debug.Log("[open url] " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
        public static void LogException(Exception e) => Console.WriteLine("[exception] " + e);
    }
}
