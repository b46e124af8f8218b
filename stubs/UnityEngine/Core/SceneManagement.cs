// Stand-in for UnityEngine.SceneManagement: scenes are not written, so every scene loads on the next frame with no root objects.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Additive = 1,
    }

    public struct Scene
    {
        public GameObject[] GetRootGameObjects() { return new GameObject[0]; }
    }

    public static class SceneManager
    {
        private static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            pending.Add(op);
            return op;
        }

        public static Scene GetSceneByName(string name) { return new Scene(); }

        internal static void CompletePending()
        {
            foreach (AsyncOperation op in pending) op.Complete();
            pending.Clear();
        }

        internal static void Reset() { pending.Clear(); }
    }
}
