// Stand-in for UnityEngine.SceneManagement and UnityEngine.AsyncOperation. Scenes are built by code the
// host registers per scene name; a load completes on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> onCompleted;
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        /// <summary>Raised when done; a handler added afterwards runs at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onCompleted += value; }
            remove => onCompleted -= value;
        }

        /// <summary>Marks the operation done and raises completed.</summary>
        public void Complete()
        {
            if (isDone) return;
            isDone = true;
            onCompleted?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Scene names in build order, and the code that builds each scene (set by the host).</summary>
        public static readonly List<string> BuildScenes = new List<string>();
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        static Scene active;

        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(BuildScenes[sceneBuildIndex], mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            NextFrame(() => {
                if (mode == LoadSceneMode.Single)
                    foreach (var g in GameObject.AllRoots)
                        if (!g.dontDestroyOnLoad) Object.DestroyImmediate(g);
                active = new Scene { name = sceneName, buildIndex = BuildScenes.IndexOf(sceneName) };
                if (SceneBuilders.TryGetValue(sceneName, out var build)) build();
                op.Complete();
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            NextFrame(op.Complete);
            return op;
        }

        static void NextFrame(Action a)
        {
            Action once = null;
            once = () => { EngineLoop.EarlyUpdate -= once; a(); };
            EngineLoop.EarlyUpdate += once;
        }
    }
}
