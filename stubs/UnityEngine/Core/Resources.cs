// Stand-in for UnityEngine.Resources and TextAsset: reads Assets/Resources beside the program (text files, .prefab
// placeholder lists); art has no files and loads as a blank object named after its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string path;
        private string content;

        internal TextAsset(string path)
        {
            this.path = path;
            name = Path.GetFileNameWithoutExtension(path);
        }

        public string text { get { return content ?? (content = File.ReadAllText(path)); } }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Assets", "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>A prefab if there is one at the path, else a texture for an image, else a text asset, else null.</summary>
        public static Object Load(string path) { return Load(path, null); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path.Trim('/'));
            if (!Directory.Exists(dir)) return new T[0];
            List<T> found = new List<T>();
            foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                if (rel.EndsWith(".meta")) continue;
                rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                if (Load(rel, typeof(T)) is T t && !found.Contains(t)) found.Add(t);
            }
            return found.ToArray();
        }

        /// <summary>Drops the asset from the cache; the next Load reads it again.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList()) cache.Remove(key);
        }

        /// <summary>
        /// Nothing is freed here, unlike Unity, which unloads assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }

        internal static void Reset() { cache.Clear(); }

        /// <summary>
        /// A Component type matches none of the branches below, so Load&lt;T&gt; for a component on
        /// a prefab gives null here, while Unity returns that component from the prefab's root
        /// object.
        /// </summary>
        private static Object Load(string path, Type type)
        {
            path = path.Trim('/');
            string key = (type == null ? "" : type.FullName) + "|" + path;
            if (cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object asset = null;
            string full = Path.Combine(Root, path);
            // An image is a texture: a blank placeholder, since nothing is drawn.
            if (type == null && File.Exists(full + ".png")) type = typeof(Texture2D);
            if ((type == null || type.IsAssignableFrom(typeof(GameObject))) && File.Exists(full + ".prefab"))
            {
                asset = LoadPrefab(full + ".prefab");
            }
            else if (type == null || type.IsAssignableFrom(typeof(TextAsset)))
            {
                string dir = Path.GetDirectoryName(full);
                string file = !Directory.Exists(dir) ? null : Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f =>
                    Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && !f.EndsWith(".prefab") && !f.EndsWith(".meta"));
                if (file != null) asset = new TextAsset(file);
            }
            else if (!type.IsAbstract && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                // Any other concrete type is built blank and named after the path even when no
                // file exists there, so a missing path still gives an object; Unity loads the real
                // asset and gives null when nothing is at the path.
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(path);
            }
            if (asset != null) cache[key] = asset;
            return asset;
        }

        /// <summary>One object per line: "path" or "path: Full.Type.Name, Other.Name"; "." is the root, "A/B" a child path.</summary>
        private static GameObject LoadPrefab(string file)
        {
            Engine.templateDepth++;
            try
            {
                GameObject root = new GameObject(Path.GetFileNameWithoutExtension(file));
                foreach (string raw in File.ReadAllLines(file))
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    int colon = line.IndexOf(':');
                    string objPath = (colon < 0 ? line : line.Substring(0, colon)).Trim();
                    GameObject go = root;
                    if (objPath != ".")
                        foreach (string part in objPath.Split('/'))
                        {
                            if (part.Length == 0 || part == ".") continue;
                            Transform child = go.transform.Find(part);
                            if (child == null)
                            {
                                child = new GameObject(part).transform;
                                child.SetParent(go.transform, false);
                            }
                            go = child.gameObject;
                        }
                    if (colon < 0) continue;
                    foreach (string typeName in line.Substring(colon + 1).Split(','))
                    {
                        string n = typeName.Trim();
                        if (n.Length == 0) continue;
                        Type type = FindType(n);
                        if (type == null) Debug.LogError("Prefab " + file + ": unknown component " + n);
                        else Engine.AddComponent(go, type, true);
                    }
                }
                return root;
            }
            finally
            {
                Engine.templateDepth--;
            }
        }

        private static Type FindType(string fullName)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(fullName);
                if (t != null) return t;
            }
            return null;
        }
    }
}
