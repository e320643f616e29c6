// Stand-in for UnityEngine.Resources: assets are files under the Resources/ folder (found next to the
// program or in a folder above it): <path>.json holds a ScriptableObject's fields, other files are TextAssets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>The Resources folder.</summary>
        public static string Root { get; set; } = FindRoot();

        static string FindRoot()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent) {
                var r = Path.Combine(d.FullName, "Resources");
                if (Directory.Exists(r)) return r;
            }
            return Path.Combine(AppContext.BaseDirectory, "Resources");
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.Name + ":" + path;
            if (loaded.TryGetValue(key, out var o) && o) return o;
            o = null;
            var json = Path.Combine(Root, path + ".json");
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && File.Exists(json)) {
                var so = ScriptableObject.CreateInstance(systemTypeInstance);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(json), so);
                so.name = Path.GetFileName(path);
                o = so;
            } else if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) {
                var dir = Path.GetDirectoryName(Path.Combine(Root, path));
                var files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
                if (files.Length > 0) o = new TextAsset(File.ReadAllText(files[0])) { name = Path.GetFileName(path) };
            }
            if (o != null) loaded[key] = o;
            return o;
        }
    }
}
