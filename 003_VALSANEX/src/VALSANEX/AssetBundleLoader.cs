/*
 * Wraps one asset bundle path and loads the bundle lazily on first use, then caches it so later
 * asset lookups reuse the same bundle. Load and LoadAll go through LoadBundle first, while
 * ContainAsset only checks a bundle that is already loaded and reports false before then. Dispose
 * unloads the bundle but keeps assets already taken from it alive.
 */
using UnityEngine;

namespace VALSANEX
{
    public class AssetBundleLoader : System.IDisposable
    {
        string _path;
        AssetBundle _ab = null;
        /// <summary>
        /// When true, LoadBundle skips the File.Exists check and calls AssetBundle.LoadFromFile
        /// directly on the path.
        /// </summary>
        bool _loadFromStreamingAssets = false;
        /// <summary>
        /// Silences both error logs in LoadBundle; failures still return null to the caller.
        /// </summary>
        bool _skipNotFoundReport = false;
        public AssetBundleLoader(string bundlePath, bool loadfromStreaming = false, bool skipNotFoundReport = false)
        {
            _path = bundlePath;
            _loadFromStreamingAssets = loadfromStreaming;
            _skipNotFoundReport = skipNotFoundReport;
        }

        public bool ContainAsset(string assetName)
        {
            if (_ab == null)
            {
                return false;
            }

            return _ab.Contains(assetName);
        }

        public T Load<T>(string assetName = null) where T : UnityEngine.Object
        {
            T tObj = default(T);
            LoadBundle();
            if (_ab != null)
            {
                // A null name takes the first asset of type T in the bundle; if there is none, the
                // result stays null.
                if (assetName == null)
                {
                    T[] all = _ab.LoadAllAssets<T>();
                    if (all != null && all.Length > 0)
                        tObj = all[0];
                }
                else
                {
                    tObj = _ab.LoadAsset<T>(assetName);
                }
            }
            return tObj;
        }

        public T[] LoadAll<T>() where T : UnityEngine.Object
        {
            T[] t = null;
            LoadBundle();
            if (_ab != null)
            {
                t = _ab.LoadAllAssets<T>();
            }
            return t;
        }

        public UnityEngine.Object[] LoadAll()
        {
            UnityEngine.Object[] tobjs = null;

            if (_ab == null)
                _ab = LoadBundle();

            if (_ab != null)
            {
                tobjs = _ab.LoadAllAssets();
            }
            return tobjs;
        }

        public AssetBundle LoadBundle()
        {
            if (null != _ab)
                return _ab;

            // A failed LoadFromFile leaves _ab null, so the next call to LoadBundle tries the file
            // again instead of caching the failure.
            if (_loadFromStreamingAssets || System.IO.File.Exists(_path))
            {
                _ab = AssetBundle.LoadFromFile(_path);
                if (_ab == null)
                {
                    if (!_skipNotFoundReport)
                    {
                        Debug.LogError("Load assetbundle failed. -- " + _path);
                    }
                    return null;
                }
            }
            else
            {
                if (!_skipNotFoundReport)
                {
                    Debug.LogError("Assetbundle Not exist. -- " + _path);
                }
                return null;
            }

            return _ab;
        }

        public void Dispose()
        {
            // Unload(false) frees the bundle itself but leaves assets already loaded from it in
            // memory.
            if (_ab != null)
                _ab.Unload(false);
        }
    }
}
