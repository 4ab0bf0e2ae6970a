// Stand-in for the engine's asset bundles and Resources. A bundle file is a zip archive; each entry is
// one asset named by its file name without extension: ".prefab" a GameObject (text, one line per object:
// its path from the root, then its component type names), ".wav" an AudioClip, ".shader" a Shader, the
// entry "AssetBundleManifest" the manifest (one line per bundle: "name: dep dep"), anything else a
// TextAsset holding the entry's bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        private readonly List<Object> m_assets = new List<Object>();
        private string m_path;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            string full = Path.GetFullPath(path);
            foreach (AssetBundle loaded in s_loaded)
            {
                if (loaded.m_path == full)
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            }
            AssetBundle bundle = LoadFromMemory(File.ReadAllBytes(path));
            if (bundle != null)
            {
                bundle.m_path = full;
                bundle.name = Path.GetFileName(path);
            }
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            request.assetBundle = LoadFromFile(path);
            request.isDone = true;
            return request;
        }

        public static AssetBundle LoadFromMemory(byte[] data)
        {
            AssetBundle bundle = new AssetBundle();
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/")) continue;
                        MemoryStream ms = new MemoryStream();
                        using (Stream s = entry.Open()) s.CopyTo(ms);
                        bundle.m_assets.Add(MakeAsset(entry.Name, ms.ToArray()));
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
            s_loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundle[] GetAllLoadedAssetBundles()
        {
            return s_loaded.ToArray();
        }

        private static Object MakeAsset(string fileName, byte[] bytes)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            Object asset;
            if (ext == ".prefab") asset = ParsePrefab(Encoding.UTF8.GetString(bytes));
            else if (ext == ".wav") asset = AudioClip.FromWav(name, bytes);
            else if (ext == ".shader") asset = new Shader(name);
            else if (fileName == "AssetBundleManifest") asset = new AssetBundleManifest(Encoding.UTF8.GetString(bytes));
            else asset = new TextAsset(name, bytes);
            asset.name = name;
            Shader shader = asset as Shader;
            if (shader != null) Shader.Loaded(shader);
            return asset;
        }

        /// <summary>A prefab's objects, outside the scene; the first line names the root.</summary>
        internal static GameObject ParsePrefab(string text)
        {
            GameObject root = null;
            Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
            foreach (string raw in text.Split('\n'))
            {
                string[] parts = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
                string path = parts[0];
                int slash = path.LastIndexOf('/');
                GameObject go = new GameObject(path.Substring(slash + 1), false);
                if (root == null) root = go;
                else if (slash > 0 && byPath.ContainsKey(path.Substring(0, slash))) go.transform.SetParent(byPath[path.Substring(0, slash)].transform, false);
                else go.transform.SetParent(root.transform, false);
                byPath[path] = go;
                for (int i = 1; i < parts.Length; i++)
                {
                    Type type = FindType(parts[i]);
                    if (type == null) Debug.LogWarning("The referenced script (" + parts[i] + ") on this Behaviour is missing!");
                    else go.AddComponent(type);
                }
            }
            return root ?? new GameObject("Empty", false);
        }

        /// <summary>A component type by its name or full name, from any loaded assembly.</summary>
        public static Type FindType(string typeName)
        {
            Type found;
            if (s_types.TryGetValue(typeName, out found) && found != null) return found;
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type t in types)
                {
                    if ((t.FullName == typeName || t.Name == typeName) && typeof(Component).IsAssignableFrom(t)) found = t;
                }
                if (found != null) break;
            }
            s_types[typeName] = found;
            return found;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            foreach (Object asset in m_assets)
            {
                if (string.Equals(asset.name, name, StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        public Object[] LoadAllAssets()
        {
            return m_assets.ToArray();
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return m_assets.FindAll(a => a is T).ConvertAll(a => (T)a).ToArray();
        }

        public string[] GetAllAssetNames()
        {
            return m_assets.ConvertAll(a => a.name).ToArray();
        }

        /// <summary>Releases the bundle; with true its loaded assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            s_loaded.Remove(this);
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_assets)
                {
                    Shader shader = asset as Shader;
                    if (shader != null) Shader.Unloaded(shader);
                    asset.DestroyNow();
                }
            }
            m_assets.Clear();
            DestroyNow();
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string[]> m_deps = new Dictionary<string, string[]>();

        internal AssetBundleManifest(string text)
        {
            foreach (string raw in text.Split('\n'))
            {
                int colon = raw.IndexOf(':');
                if (colon <= 0) continue;
                m_deps[raw.Substring(0, colon).Trim()] = raw.Substring(colon + 1).Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        public string[] GetAllAssetBundles()
        {
            return new List<string>(m_deps.Keys).ToArray();
        }

        public string[] GetDirectDependencies(string assetBundleName)
        {
            string[] deps;
            return m_deps.TryGetValue(assetBundleName, out deps) ? (string[])deps.Clone() : new string[0];
        }

        /// <summary>Every bundle the bundle needs, directly or through another, each once, deepest first.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            Collect(assetBundleName, all, new HashSet<string> { assetBundleName });
            return all.ToArray();
        }

        private void Collect(string name, List<string> all, HashSet<string> seen)
        {
            foreach (string dep in GetDirectDependencies(name))
            {
                if (!seen.Add(dep)) continue;
                Collect(dep, all, seen);
                all.Add(dep);
            }
        }
    }

    /// <summary>Assets under the data path's Resources folder, by path without extension.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Application.dataPath, "Resources");
            string folder = Path.GetDirectoryName(Path.Combine(dir, path));
            if (!Directory.Exists(folder)) return null;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path)) continue;
                Object asset = file.EndsWith(".prefab")
                    ? (Object)ParsePrefabFile(file)
                    : new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        private static GameObject ParsePrefabFile(string file)
        {
            return AssetBundle.ParsePrefab(File.ReadAllText(file, Encoding.UTF8));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.isDone = true;
            return op;
        }
    }
}
