// Stand-in for UnityEngine.Resources: assets are files under the Resources/ folder (found next to the
// program or in a folder above it). <path>.json holds a ScriptableObject's fields as JsonUtility writes
// them, a reference to another asset being that asset's name; other files are TextAssets, and a .ink
// story loads compiled to its JSON, as Unity's ink import gives it. Compiled stories are kept in memory
// and in a temporary folder, keyed by the hash of their source.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, string> compiledInk = new Dictionary<string, string>();

        /// <summary>The Resources folder.</summary>
        static readonly string Root = FindRoot();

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
            lock (loaded) {
                // A data asset and a TextAsset of one path are kept apart.
                bool data = typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance);
                var key = (data ? "" : "text:") + path;
                if (loaded.TryGetValue(key, out var o) && o && systemTypeInstance.IsInstanceOfType(o)) return o;
                var json = Path.Combine(Root, path + ".json");
                if (data && !systemTypeInstance.IsAbstract && File.Exists(json)) {
                    var so = ScriptableObject.CreateInstance(systemTypeInstance);
                    so.name = Path.GetFileName(path);
                    // Kept before its fields are read, so that references back to it find it.
                    loaded[key] = so;
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(json), so);
                    return so;
                }
                if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
                var dir = Path.GetDirectoryName(Path.Combine(Root, path));
                var files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
                if (files.Length == 0) return null;
                var text = File.ReadAllText(files[0]);
                return loaded[key] = new TextAsset(files[0].EndsWith(".ink") ? CompileInk(text) : text) { name = Path.GetFileName(path) };
            }
        }

        /// <summary>What a serialized reference to the asset named path gives: the Resources asset, or for
        /// art that Resources/ does not hold (sprites, materials, prefabs...) a blank one of that name.</summary>
        internal static Object LoadReference(string path, Type type)
        {
            lock (loaded) {
                var o = Load(path, type);
                if (o != null || typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(TextAsset)
                    || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return o;
                var key = type.Name + ":" + path;
                if (loaded.TryGetValue(key, out o)) return o;
                o = type == typeof(GameObject) ? new GameObject(path) { isPrefab = true } : (Object)SerializationRules.New(type);
                o.name = Path.GetFileName(path);
                return loaded[key] = o;
            }
        }

        static string CompileInk(string source)
        {
            var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(source)));
            if (compiledInk.TryGetValue(hash, out var json)) return json;
            var file = Path.Combine(Path.GetTempPath(), "mivitec-ink", hash + ".json");
            if (File.Exists(file)) return compiledInk[hash] = File.ReadAllText(file);
            json = new Ink.Compiler(source).Compile().ToJson();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var part = file + "." + Guid.NewGuid().ToString("N");
            File.WriteAllText(part, json);
            File.Move(part, file, true);
            return compiledInk[hash] = json;
        }
    }
}
