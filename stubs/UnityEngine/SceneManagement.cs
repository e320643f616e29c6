// Stand-in for UnityEngine.SceneManagement and UnityEngine.AsyncOperation. Scenes are built by code the
// host registers per scene name; a load completes on the next frame, after the new objects' Awake.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> onCompleted;
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : 0f;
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
        /// <summary>The root objects each loaded scene was built with, for UnloadSceneAsync.</summary>
        static readonly Dictionary<string, List<GameObject>> roots = new Dictionary<string, List<GameObject>>();
        static Scene active;
        static int pending;

        /// <summary>True while a load or unload has not completed (not Unity's API: the host waits on it).</summary>
        public static bool IsLoading => pending > 0;

        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(BuildScenes[sceneBuildIndex], mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return NextFrame(() => {
                if (mode == LoadSceneMode.Single) {
                    foreach (var g in GameObject.AllRoots)
                        if (!g.dontDestroyOnLoad) Object.DestroyImmediate(g);
                    roots.Clear();
                }
                if (mode == LoadSceneMode.Single || active.name == null)
                    active = new Scene { name = sceneName, buildIndex = BuildScenes.IndexOf(sceneName) };
                var before = new HashSet<GameObject>(GameObject.AllRoots);
                if (SceneBuilders.TryGetValue(sceneName, out var build)) build();
                roots[sceneName] = GameObject.AllRoots.FindAll(g => !before.Contains(g));
            });
        }

        /// <summary>Destroys the scene's root objects that are still in it (not moved to DontDestroyOnLoad); a
        /// loaded scene that is left becomes the active one.</summary>
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            return NextFrame(() => {
                var name = BuildScenes[sceneBuildIndex];
                if (roots.TryGetValue(name, out var list))
                    foreach (var g in list)
                        if (g != null && !g.dontDestroyOnLoad && g.transform.parent == null) Object.DestroyImmediate(g);
                roots.Remove(name);
                if (active.name == name && roots.Count > 0)
                    active = new Scene { name = roots.Keys.Last(), buildIndex = BuildScenes.IndexOf(roots.Keys.Last()) };
            });
        }

        /// <summary>Runs a at the start of the next frame, then completes the operation.</summary>
        static AsyncOperation NextFrame(Action a)
        {
            var op = new AsyncOperation();
            pending++;
            Action once = null;
            once = () => {
                EngineLoop.EarlyUpdate -= once;
                try { a(); } finally { pending--; }
                op.Complete();
            };
            EngineLoop.EarlyUpdate += once;
            return op;
        }
    }
}
