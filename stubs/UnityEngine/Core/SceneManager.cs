// Stand-in for the Unity engine: SceneManager, Scene and AsyncOperation. A load destroys the scene's objects but the
// DontDestroyOnLoad ones at the end of the frame; then EngineLoop.SceneBuilder (the host) builds the named scene.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "" };
        static string pending;
        static AsyncOperation pendingOp;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) { pending = sceneName; pendingOp = null; }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            pending = sceneName;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        // Progress climbs to 0.9 over a few frames; the load happens once activation is allowed.
        internal static void EndOfFrame()
        {
            if (pending == null) return;
            if (pendingOp != null)
            {
                if (pendingOp.progress < 0.9f) { pendingOp.progress = Mathf.Min(0.9f, pendingOp.progress + 0.3f); return; }
                if (!pendingOp.allowSceneActivation) return;
            }
            string name = pending;
            AsyncOperation op = pendingOp;
            pending = null; pendingOp = null;
            Load(name);
            if (op != null) { op.progress = 1f; op.isDone = true; }
        }

        static void Load(string name)
        {
            EngineLoop.UnloadScene();
            active = new Scene { name = name };
            Debug.Log("[scene] " + name);
            EngineLoop.SceneBuilder?.Invoke(name);
        }

        internal static void Reset() { active = new Scene { name = "" }; pending = null; pendingOp = null; }
    }
}
