// Stand-in for the Unity engine (UnityEngine): AssetBundle, a zip file whose entries are the assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    // An asset is found by its entry path (with or without extension), its file name or its name without
    // extension, ignoring case. Text entries load as TextAsset, .prefab entries as placeholder prefabs (read
    // as Resources reads its .prefab files, see PrefabText), others as a blank object of the asked type.
    public class AssetBundle : Object
    {
        private static readonly string[] s_textExtensions = { ".txt", ".bytes", ".json", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt", ".lua" };
        private readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();
        private ZipArchive m_zip;

        private AssetBundle()
        {
        }

        // Null (and an error logged) when the file is missing or is not a zip.
        public static AssetBundle LoadFromFile(string path)
        {
            try
            {
                AssetBundle bundle = new AssetBundle();
                // Read whole, so that the file can be replaced while the bundle is loaded, as Unity allows.
                bundle.m_zip = new ZipArchive(new MemoryStream(File.ReadAllBytes(path)), ZipArchiveMode.Read);
                bundle.name = Path.GetFileName(path);
                return bundle;
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
        }

        public bool Contains(string name)
        {
            return Find(name) != null;
        }

        // Entry paths in lower case, as Unity lists asset paths.
        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            foreach (ZipArchiveEntry e in Entries())
            {
                names.Add(e.FullName.ToLowerInvariant());
            }
            return names.ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            ZipArchiveEntry e = Find(name);
            return e == null ? null : Load(e, typeof(T)) as T;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            List<T> all = new List<T>();
            foreach (ZipArchiveEntry e in Entries())
            {
                T asset = Load(e, typeof(T)) as T;
                if (asset != null)
                {
                    all.Add(asset);
                }
            }
            return all.ToArray();
        }

        public Object[] LoadAllAssets()
        {
            return LoadAllAssets<Object>();
        }

        // Lets the archive go; with true the assets loaded from it are destroyed too. The bundle then equals null.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_loaded.Values)
                {
                    Destroy(o);
                }
            }
            m_loaded.Clear();
            if (m_zip != null)
            {
                m_zip.Dispose();
                m_zip = null;
            }
            m_destroyed = true;
        }

        private List<ZipArchiveEntry> Entries()
        {
            List<ZipArchiveEntry> files = new List<ZipArchiveEntry>();
            if (m_zip != null)
            {
                foreach (ZipArchiveEntry e in m_zip.Entries)
                {
                    if (e.Name.Length > 0)
                    {
                        files.Add(e);
                    }
                }
            }
            return files;
        }

        private ZipArchiveEntry Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            name = name.Replace('\\', '/');
            List<ZipArchiveEntry> files = Entries();
            foreach (ZipArchiveEntry e in files)
            {
                if (Same(e.FullName, name) || Same(WithoutExtension(e.FullName), name))
                {
                    return e;
                }
            }
            foreach (ZipArchiveEntry e in files)
            {
                if (Same(e.Name, name) || Same(Path.GetFileNameWithoutExtension(e.Name), name))
                {
                    return e;
                }
            }
            return null;
        }

        private Object Load(ZipArchiveEntry e, Type type)
        {
            string key = e.FullName + "|" + type;
            Object found;
            if (m_loaded.TryGetValue(key, out found) && Alive(found))
            {
                return found;
            }
            found = Make(e, type);
            if (found != null)
            {
                m_loaded[key] = found;
            }
            return found;
        }

        private static Object Make(ZipArchiveEntry e, Type type)
        {
            string assetName = Path.GetFileNameWithoutExtension(e.Name);
            string extension = Path.GetExtension(e.Name).ToLowerInvariant();
            Type natural = Array.IndexOf(s_textExtensions, extension) >= 0 ? typeof(TextAsset) : extension == ".prefab" ? typeof(GameObject) : null;
            bool component = typeof(Component).IsAssignableFrom(type);
            if (type == typeof(Object))
            {
                type = natural ?? typeof(TextAsset);
            }
            if (natural == typeof(TextAsset) && typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return ScriptableAssets.FromText(Make(e, typeof(TextAsset)) as TextAsset, type);
            }
            if (natural != null && !type.IsAssignableFrom(natural) && !(natural == typeof(GameObject) && component))
            {
                return null;
            }
            if (type == typeof(TextAsset))
            {
                using (Stream s = e.Open())
                {
                    MemoryStream bytes = new MemoryStream();
                    s.CopyTo(bytes);
                    return new TextAsset(assetName, bytes.ToArray());
                }
            }
            if (type == typeof(GameObject) || component)
            {
                // A .prefab entry is read as Resources reads its placeholder files; any other entry is a blank object.
                bool prefabEntry = natural == typeof(GameObject);
                string text = "";
                if (prefabEntry)
                {
                    using (StreamReader reader = new StreamReader(e.Open()))
                    {
                        text = reader.ReadToEnd();
                    }
                }
                GameObject prefab = PrefabText.Build(assetName, text);
                if (component)
                {
                    return prefabEntry ? prefab.GetComponent(type) : prefab.AddComponent(type);
                }
                return prefab;
            }
            if (type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, Type.EmptyTypes) == null)
            {
                return null;
            }
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = assetName;
            return blank;
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static string WithoutExtension(string path)
        {
            int dot = path.LastIndexOf('.');
            return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
        }
    }
}
