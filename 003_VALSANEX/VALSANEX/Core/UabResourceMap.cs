using System;
using System.Collections.Generic;
using System.IO;

namespace VALSANEX.Core
{
    // What the local lists say: which bundle holds a resource path or a scene, the bundles of a kind,
    // and the versions of the code and uab lists.
    public class UabResourceMap
    {
        public class UabGroup
        {
            public string UabName { get; set; }
        }

        private readonly Dictionary<string, UabGroup> _resToGroup = new Dictionary<string, UabGroup>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<string, string> _sceneToBundle = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<AssetType, List<string>> _namesByType = new Dictionary<AssetType, List<string>>();

        public string CodeVersion { get; set; }

        public string ResVersion { get; set; }

        // Reads the uab list (required) and the code list (when there is one); false if either is unreadable.
        public bool LoadMapFile(string uabListPath, string codeListPath)
        {
            UabInfoFile uab = new UabInfoFile();
            if (!uab.Load(uabListPath))
            {
                return false;
            }
            CodeInfoFile code = new CodeInfoFile();
            if (File.Exists(codeListPath))
            {
                if (!code.Load(codeListPath))
                {
                    return false;
                }
                CodeVersion = code.Version;
            }
            ResVersion = uab.Header.Version;
            _resToGroup.Clear();
            _sceneToBundle.Clear();
            _namesByType.Clear();
            foreach (UabItem item in uab.UabItems)
            {
                UabGroup group = new UabGroup { UabName = item.Name };
                AssetType type = item.Type;
                if (!_namesByType.ContainsKey(type))
                {
                    _namesByType[type] = new List<string>();
                }
                _namesByType[type].Add(item.Name);
                foreach (string asset in item.Assets)
                {
                    string path = WithoutExtension(asset);
                    _resToGroup[path] = group;
                    if (asset.EndsWith(".unity", StringComparison.OrdinalIgnoreCase))
                    {
                        _sceneToBundle[Path.GetFileName(path)] = item.Name;
                    }
                }
            }
            return true;
        }

        public string GetSceneBundle(string sceneName)
        {
            string bundle;
            return _sceneToBundle.TryGetValue(sceneName, out bundle) ? bundle : null;
        }

        public List<string> GetUabNamesByType(AssetType type)
        {
            List<string> names;
            return _namesByType.TryGetValue(type, out names) ? new List<string>(names) : new List<string>();
        }

        // Remembers the bundle a resource was found in.
        public void AddRuntimeResMap(string resPath, UabGroup group)
        {
            _resToGroup[resPath] = group;
        }

        // The bundle that holds a resource path (as Resources.Load takes it), or null.
        internal UabGroup FindGroup(string resPath)
        {
            UabGroup group;
            return _resToGroup.TryGetValue(resPath.Replace('\\', '/'), out group) ? group : null;
        }

        private static string WithoutExtension(string path)
        {
            path = path.Replace('\\', '/');
            int dot = path.LastIndexOf('.');
            return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
        }
    }
}
