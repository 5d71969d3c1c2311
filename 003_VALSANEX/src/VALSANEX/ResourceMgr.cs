/*
 * Loads game assets, scenes, text, shaders and fonts out of asset bundles that are listed in a
 * bundle list file, and keeps them in several static caches. Init must run first: it stores the
 * path provider, reads the i18n list and the redirect map, parses the list files (on a device it
 * re-extracts them from the package if parsing fails), then preloads every font and shader bundle.
 * Typed loaders check the redirect map and otherwise go through SyncLoadResourceBase and
 * LoadResource, with OnLoadAssetFromBundle recording what was loaded. Bundles sit in _bundleCache
 * tagged with a CacheType level, and ClearCachedAsset, Release and DoDispose drop progressively
 * more of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using ICSharpCode.SharpZipLib.Zip;

namespace VALSANEX
{
    public static partial class ResourceMgr
    {
        /// <summary>
        /// Called with an asset path when an asset cannot be taken from a bundle; installed
        /// together with the other two fallbacks by SetLoadAssetFallbackFunc.
        /// </summary>
        public delegate UnityEngine.Object LoadAssetFallback(string assetPath);
        /// <summary>
        /// Used by SyncLoadAssetFromTextBundle only when the text bundle file does not exist; any
        /// exception it throws is caught there and logged as a warning.
        /// </summary>
        public delegate byte[] LoadFileFallback(string bundleName, string assetPath);
        /// <summary>
        /// Decrypts a byte buffer in place, given the buffer and the number of bytes; used instead
        /// of Encryption.Hrgdecrypt when running in the editor.
        /// </summary>
        public delegate void EditorDecrpytFallback(byte[] content, int len);
        /// <summary>
        /// Runs on an asset right after it is loaded and before it is returned, as
        /// SyncLoadAudioClip does to force audio data to load.
        /// </summary>
        public delegate void AfterLoadAssetFromBundle<T>(T asset);
        private static LoadAssetFallback _loadAssetFallbackFunc = null;

        private static LoadFileFallback _loadFileFallbackFunc = null;

        private static EditorDecrpytFallback _editorDecryptFunc = null;

        /// <summary>
        /// Loaded objects keyed by resource name; only entries tagged CacheType.Normal are removed
        /// by ClearCachedLoadedAsset, while OnUpdated, Release and DoDispose empty it.
        /// </summary>
        private static CacheObjectDictionary _cache = new CacheObjectDictionary();

        /// <summary>
        /// Scene bundles are keyed by full file path, while shader and dependency bundles are keyed
        /// by bundle name, so the same bundle can be present under two keys.
        /// </summary>
        private static CacheBundleDictionary _bundleCache = new CacheBundleDictionary();

        /// <summary>
        /// Marks a bundle whose dependencies LoadDependentBundle has already handled, so each is
        /// processed once; ClearCachedBundle empties it when called with CacheType.Always or
        /// higher.
        /// </summary>
        private static Dictionary<string, bool> _bundleDepLoaded = new Dictionary<string, bool>();

        /// <summary>
        /// Text bundles opened by SyncLoadAssetFromTextBundle stay open here until
        /// UnloadTextBundle, Release or DoDispose closes them.
        /// </summary>
        private static Dictionary<string, TextBundle> _textBundleCache = new Dictionary<string, TextBundle>();

        /// <summary>
        /// FindShader results keyed by the lower-cased requested name; a null from Shader.Find is
        /// stored too, so a repeated miss does not search again.
        /// </summary>
        private static Dictionary<string, Shader> _shaderCache = new Dictionary<string, Shader>();

        /// <summary>
        /// Filled by SyncLoadAllShaders; while it is empty, FindShader defers entirely to
        /// Shader.Find.
        /// </summary>
        private static Dictionary<string, ShaderNames> _shaderLoadCache = new Dictionary<string, ShaderNames>();

        /// <summary>
        /// Font name to font; when two bundles hold fonts with the same name, the one read first is
        /// kept.
        /// </summary>
        private static Dictionary<string, Font> _fontCache = new Dictionary<string, Font>();

        private static PathProvider _pathProvider = null;

        private static UabResourceMap _uabResMap = null;

        private static HashSet<string> _i18nResources = null;

        /// <summary>
        /// Stays null when the AssetsRedirectMap resource cannot be read, and every redirect check
        /// tests for null first.
        /// </summary>
        private static Dictionary<string, AssetRedirectItem> _assetsRedirectMap = null;
        /// <summary>
        /// Set by the caller after new bundles arrive; OnUpdated does nothing unless it is true,
        /// and it is reset only after the list reloads successfully.
        /// </summary>
        public static bool BundleListUpdated { get; set; }

        /// <summary>
        /// When true, the next successful OnUpdated rebuilds the shader index and then resets this
        /// flag.
        /// </summary>
        public static bool ShaderUpdated { get; set; }

        /// <summary>
        /// When true, the next successful OnUpdated reloads all fonts and then resets this flag.
        /// </summary>
        public static bool FontUpdated { get; set; }

        public static bool BundleCacheEnabled { get; set; }

        /// <summary>
        /// Only affects player builds: font and shader bundles are then read from the streaming
        /// assets copy even when a copy exists under UabRootPath.
        /// </summary>
        public static bool LoadFromStreamingFolder { get; set; }

        public static ELanguage CurrentLanguage { get; set; }

        /// <summary>
        /// Result of Init; the two Fail values mean no usable bundle list was loaded.
        /// </summary>
        public enum InitStatus
        {
            InitLoadListFail,
            InitMissListFail,
            InitSucceed,
            InitRecoverSucceed,
            InitSuccedWithoutUab                     //no uab we need ,just In editor!!! 
        }

        /// <summary>
        /// Every call resets the update flags and replaces the resource map, so the list is parsed
        /// from scratch each time. nativeOs can stay null except on Android in a player build,
        /// where recovery copies files through it.
        /// </summary>
        public static InitStatus Init(PathProvider pathProvider, INativeOs nativeOs = null)
        {
            _pathProvider = pathProvider;
            BundleCacheEnabled = true;
            _uabResMap = new UabResourceMap();

            BundleListUpdated = false;
            ShaderUpdated = false;
            FontUpdated = false;

            // InitI18n runs while the redirect map is still unset on the first Init, so the i18n
            // text is read through the normal bundle path rather than a redirect.
            InitI18n();
            InitAssetsRedirectMap();
            // Without a list file the editor may still run and gets InitSuccedWithoutUab; a player
            // build returns InitMissListFail.
            if (File.Exists(_pathProvider.UabListPath))
            {

                if (_uabResMap.LoadMapFile(_pathProvider.UabListPath, _pathProvider.CodeListPath))
                {
                    SyncLoadAllShaders();
                    SyncLoadAllFonts();
                    return InitStatus.InitSucceed;
                }
                else if (!Application.isEditor)
                {
                    // Reached only in a player build after the list failed to parse: the EXTRACTED
                    // preference is set to -1, then both list files are deleted and copied again
                    // from the package.
                    PlayerPrefs.SetInt("EXTRACTED", -1);
                    Debug.LogError(string.Format("uab.list crash, delete list files and extract from package"));
                    File.Delete(_pathProvider.UabListPath);
                    File.Delete(_pathProvider.CodeListPath);

                    string fileName = pathProvider.UabListFileName;
                    // On Android streaming assets live inside the package and cannot be read with
                    // File.Copy, so the copy goes through nativeOs into persistentDataPath.
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        nativeOs.CopyStreamingAssetToTargetDir(fileName, Application.persistentDataPath);
                    }
                    else
                    {
                        File.Copy(Path.Combine(Application.streamingAssetsPath, fileName), pathProvider.UabListPath);
                    }
                    Debug.Log(string.Format("On uab.list crash: extract {0} from package", pathProvider.UabListFileName));

                    string fileName2 = pathProvider.CodeListFileName;
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        nativeOs.CopyStreamingAssetToTargetDir(pathProvider.CodeListFileName, Application.persistentDataPath);
                    }
                    else
                    {
                        File.Copy(Path.Combine(Application.streamingAssetsPath, fileName2), pathProvider.CodeListPath);
                    }

                    Debug.Log(string.Format("On uab.list crash ,extract {0} from package", pathProvider.CodeListFileName));

                    // A second parse of the freshly extracted files decides between
                    // InitRecoverSucceed and InitLoadListFail.
                    if (_uabResMap.LoadMapFile(_pathProvider.UabListPath, _pathProvider.CodeListPath))
                    {
                        SyncLoadAllShaders();
                        SyncLoadAllFonts();
                        return InitStatus.InitRecoverSucceed;
                    }
                    else
                    {
                        Debug.LogError("Fatal Error ! Load list file failed! " + _pathProvider.UabListPath);
                        return InitStatus.InitLoadListFail;
                    }

                }
                else
                {
                    Debug.LogError("Fatal Error ! Load list file failed! " + _pathProvider.UabListPath);
                    return InitStatus.InitLoadListFail;
                }
            }
            else
            {
                if (Application.isEditor)
                {
                    Debug.Log("[Editor Mode]: Starting Without Uab");
                    return InitStatus.InitSuccedWithoutUab;
                }
                Debug.LogError("Fatal Error ! Uab list not exist in " + _pathProvider.UabListPath);
                return InitStatus.InitMissListFail;
            }

        }

        /// <summary>
        /// Reloads the bundle list after an update. Returns true at once when BundleListUpdated is
        /// false; when the reload fails the flag stays set, so a later call tries again.
        /// </summary>
        public static bool OnUpdated()
        {
            if (_uabResMap == null || _pathProvider == null)
            {
                Debug.LogError("ResourceMgr Not Initialized! Call Init() First!");
                return false;
            }

            if (!BundleListUpdated)
                return true;
            if (!File.Exists(_pathProvider.UabListPath))
            {
                if (Application.isEditor)
                {
                    Debug.Log("[Editor Mode]: Finish Init. Game Run Without Res Uab");
                    return true;
                }
                Debug.LogError("OnUpdated Fatal Error ! Uab list not exist in " + _pathProvider.UabListPath);
                return false;
            }

            BundleListUpdated = true;
            if (_uabResMap.LoadMapFile(_pathProvider.UabListPath, _pathProvider.CodeListPath))
            {
                // Only loaded objects are dropped so later loads go through the reloaded map;
                // already opened bundles in _bundleCache are left in place.
                _cache.Clear();
                if (FontUpdated)
                {
                    SyncLoadAllFonts();
                    FontUpdated = false;
                }
                if (ShaderUpdated)
                {
                    SyncLoadAllShaders();
                    ShaderUpdated = false;
                }
                BundleListUpdated = false;
                return true;
            }

            Debug.LogError("[Before Initialize Finish]: Reload Uab list Failed!");
            return false;
        }

        /// <summary>
        /// All three fallbacks are replaced on every call; passing null for one switches that
        /// fallback off.
        /// </summary>
        public static void SetLoadAssetFallbackFunc(LoadAssetFallback func, LoadFileFallback func2, EditorDecrpytFallback func3)
        {
            _loadAssetFallbackFunc = func;
            _loadFileFallbackFunc = func2;
            _editorDecryptFunc = func3;
        }

        public static PathProvider GetPathProvider()
        {
            return _pathProvider;
        }

        public static void ClearCachedAsset()
        {
            ClearCachedLoadedAsset();
            ClearCachedBundle(CacheType.Normal);
        }

        /// <summary>
        /// Keys are collected first and removed afterwards, so the cache is never changed while it
        /// is being enumerated.
        /// </summary>
        public static void ClearCachedLoadedAsset()
        {
            List<string> needToRemove = new List<string>();
            foreach (var pair in _cache)
            {
                CacheType cacheType = pair.Value.GetCacheType();
                if (cacheType != CacheType.Normal)
                    continue;
                needToRemove.Add(pair.Key);
            }
            for (int i = 0; i < needToRemove.Count; i++)
            {
                _cache.Remove(needToRemove[i]);
            }
        }

        /// <summary>
        /// Unloads and removes every bundle whose level is at or below the given one. Unload(false)
        /// keeps objects already taken from the bundle alive. ClearCachedAsset passes Normal and
        /// Release passes Always.
        /// </summary>
        public static void ClearCachedBundle(CacheType level)
        {
            List<string> needToRemove = new List<string>();
            foreach (var pair in _bundleCache)
            {
                CacheType cacheType = pair.Value.GetCacheType();
                if (cacheType <= level)
                {
                    CacheBundle cacheBundle = pair.Value;
                    cacheBundle.GetObject().Unload(false);
                    needToRemove.Add(pair.Key);
                }
            }
            for (int i = 0; i < needToRemove.Count; i++)
            {
                _bundleCache.Remove(needToRemove[i]);
            }
            // Once Always-level bundles (the dependency bundles) are gone, the dependency flags
            // are cleared too, so LoadDependentBundle reloads them on next use.
            if (level >= CacheType.Always)
            {
                _bundleDepLoaded.Clear();
            }
        }

        /// <summary>
        /// Full teardown: unlike Release, every bundle is unloaded with Unload(true), which also
        /// destroys objects loaded from it, and the shader and font lookups are emptied as well.
        /// </summary>
        public static void DoDispose()
        {
            foreach (var asset in _textBundleCache.Values)
            {
                asset.UnLoad();
            }
            _textBundleCache.Clear();
            foreach (var pair in _bundleCache)
            {
                pair.Value.GetObject().Unload(true);
            }
            _bundleCache.Clear();
            _cache.Clear();

            _bundleDepLoaded.Clear();
            _shaderLoadCache.Clear();
            _shaderCache.Clear();
            _fontCache.Clear();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Closes text bundles and drops bundles up to the Always level plus all cached objects,
        /// but keeps the shader and font lookups.
        /// </summary>
        public static void Release()
        {
            foreach (var asset in _textBundleCache.Values)
            {
                asset.UnLoad();
            }
            _textBundleCache.Clear();
            ClearCachedBundle(CacheType.Always);
            _cache.Clear();
            Resources.UnloadUnusedAssets();
        }

        public static UabResourceMap GetUabResourceMap()
        {
            return _uabResMap;
        }

        /// <summary>
        /// Each line of the ForceBuildIn/i18n text becomes one set entry, with no trimming; for
        /// example "a\nb\n" yields "a", "b" and an empty string. Empty text leaves the set empty.
        /// </summary>
        private static void InitI18n()
        {
            _i18nResources = new HashSet<string>();
            string i18nStr = SyncLoadText("ForceBuildIn/i18n");
            if (string.IsNullOrEmpty(i18nStr))
                return;
            string[] res = i18nStr.Split('\n');
            for (int i = 0; i < res.Length; i++)
            {
                _i18nResources.Add(res[i]);
            }
        }

        /// <summary>
        /// Expects JSON shaped as {"BundleName": name, "Mapping": [{"Original": path, "Redirect":
        /// path}, ...]}. Every item shares the top-level bundle name, and a repeated Original key
        /// makes Dictionary.Add throw.
        /// </summary>
        private static void InitAssetsRedirectMap()
        {
            string str = SyncLoadTextFromResourcesFolder("AssetsRedirectMap");
            if (str == null)
            {
                return;
            }
            _assetsRedirectMap = new Dictionary<string, AssetRedirectItem>();
            Hashtable json = MiniJSON.jsonDecode(str) as Hashtable;
            foreach (Hashtable t in json["Mapping"] as ArrayList)
            {
                AssetRedirectItem item = new AssetRedirectItem();
                item.RedirectAssetPath = (string)t["Redirect"];
                item.BundleName = json["BundleName"] as string;
                _assetsRedirectMap.Add((string)t["Original"], item);
            }
        }

        /// <summary>
        /// The scene bundle has to be loaded before SceneManager is asked for the scene, so the
        /// scene inside it can be found.
        /// </summary>
        public static void SyncLoadScene(string sceneName)
        {
            LoadSceneBundle(sceneName);
            SceneManager.LoadScene(sceneName);
        }

        public static AsyncOperation AsyncLoadScene(string sceneName)
        {
            LoadSceneBundle(sceneName);
            return SceneManager.LoadSceneAsync(sceneName);
        }

        /// <summary>
        /// The level argument is not used; every call frees unused assets and forces a garbage
        /// collection.
        /// </summary>
        public static void OnSceneLoaded(int level)
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// Loads at most one bundle per scene and caches it by full path with CacheType.Normal, so
        /// ClearCachedAsset unloads it. A missing bundle file is skipped without a log entry.
        /// </summary>
        private static void LoadSceneBundle(string sceneName)
        {
            string bundleName = _uabResMap.GetSceneBundle(sceneName);
            if (bundleName == null)
            {
                Debug.Log(string.Format("can not find bundle contained [{0}] ", sceneName));
                return;
            }
            string bundlePath = Path.Combine(_pathProvider.UabRootPath, bundleName);
            if (_bundleCache.ContainsKey(bundlePath))
                return;
            if (File.Exists(bundlePath))
            {
                AssetBundleLoader loader = new AssetBundleLoader(bundlePath, false, false);
                AssetBundle ab = loader.LoadBundle();
                if (ab == null)
                {
                    Debug.LogError("Load scene ab failed: " + bundlePath);
                    return;
                }
                _bundleCache.Add(bundlePath, new CacheBundle(ab, CacheType.Normal));
            }
        }

        public static string SyncLoadTextFromStreamingAssets(string resPath)
        {
            string fullPath = string.Empty;
            if (!Application.isEditor)
                fullPath = Application.streamingAssetsPath + "/" + resPath;
            else
                fullPath = "file://" + Application.streamingAssetsPath + "/" + resPath;
            WWW a = new WWW(fullPath);
            while (!a.isDone) { }
            if (a.error != null)
            {
                Debug.LogError("error : " + fullPath);
                return string.Empty;
            }
            return a.text;
        }

        /// <summary>
        /// Opens the named bundle once as a zip-based TextBundle and caches it. Found bytes are
        /// decrypted in place before they are returned: through the editor fallback in the editor
        /// (left as they are when none is set), otherwise with Encryption.Hrgdecrypt. Only when the
        /// bundle file is absent is the file fallback tried. Returns null when nothing is found.
        /// </summary>
        public static byte[] SyncLoadAssetFromTextBundle(string bundleName, string assetName)
        {
            TextBundle bundle = null;
            if (!_textBundleCache.TryGetValue(bundleName, out bundle))
            {
                string bundlePath = Path.Combine(_pathProvider.UabRootPath, bundleName);
                if (File.Exists(bundlePath))
                {
                    TextBundle newBundle = new TextBundle(bundleName, bundlePath, true);
                    _textBundleCache.Add(bundleName, newBundle);
                    bundle = newBundle;
                }
                else if (!Application.isEditor)
                {
                    Debug.LogError("TextBundle not exist " + bundlePath);
                }
            }
            byte[] textAsset = null;
            if (bundle != null)
            {
                textAsset = bundle.LoadAsset(assetName);
                if (textAsset != null)
                {
                    if (Application.isEditor)
                    {
                        if (_editorDecryptFunc != null)
                        {
                            _editorDecryptFunc(textAsset, textAsset.Length);
                        }
                    }
                    else
                    {
                        Encryption.Hrgdecrypt(textAsset, textAsset.Length);
                    }
                    return textAsset;
                }
                Log.LogError("Load asset failed: " + assetName);
            }
            else
            {
                try
                {
                    if (_loadFileFallbackFunc != null)
                    {
                        textAsset = _loadFileFallbackFunc(bundleName, assetName);
                    }
                }
                catch
                {
                    Debug.LogWarning("file does NOT exist! (" + assetName + ")");
                }
            }
            return textAsset;
        }

        public static void UnloadTextBundle(string bundleName)
        {
            TextBundle bundle = null;
            if (_textBundleCache.TryGetValue(bundleName, out bundle))
            {
                bundle.UnLoad();
                _textBundleCache.Remove(bundleName);
            }
        }

        /// <summary>
        /// A redirected path is loaded from the redirect's bundle in the streaming folder instead
        /// of the normal bundle list.
        /// </summary>
        public static GameObject SyncLoadResource(string resPath, bool instantiate = true, bool addToCache = false)
        {
            if (_assetsRedirectMap != null && _assetsRedirectMap.ContainsKey(resPath))
            {
                AssetRedirectItem item = _assetsRedirectMap[resPath];
                return SyncLoadAssetFromStreamingFolder<GameObject>(item.BundleName, item.RedirectAssetPath, instantiate, addToCache);
            }
            return SyncLoadResourceBase<GameObject>(resPath, instantiate, addToCache);
        }

        public static Texture2D SyncLoadTexture(string texturePath, bool addToCache = false)
        {
            if (_assetsRedirectMap != null && _assetsRedirectMap.ContainsKey(texturePath))
            {
                AssetRedirectItem item = _assetsRedirectMap[texturePath];
                // Redirected textures are always cached, whatever addToCache says.
                return SyncLoadAssetFromStreamingFolder<Texture2D>(item.BundleName, item.RedirectAssetPath, false, true);
            }
            return SyncLoadResourceBase<Texture2D>(texturePath, false, addToCache);
        }

        /// <summary>
        /// Returns an empty string, never null, when the text asset cannot be loaded; redirected
        /// text is cached.
        /// </summary>
        public static string SyncLoadText(string resPath)
        {
            TextAsset asset = null;
            if (_assetsRedirectMap != null && _assetsRedirectMap.ContainsKey(resPath))
            {
                AssetRedirectItem item = _assetsRedirectMap[resPath];
                asset = SyncLoadAssetFromStreamingFolder<TextAsset>(item.BundleName, item.RedirectAssetPath, false, true);
            }
            else
            {
                asset = SyncLoadResourceBase<TextAsset>(resPath, false, false);
            }
            if (asset != null)
            {
                return asset.text;
            }
            return string.Empty;
        }

        public static Material SyncLoadMaterial(string mtlPath, bool addToCache = false)
        {
            return SyncLoadResourceBase<Material>(mtlPath, false, addToCache);
        }

        public static AnimationClip SyncLoadAnimationClip(string animPath, bool addToCache = false)
        {
            return SyncLoadResourceBase<AnimationClip>(animPath, false, addToCache);
        }

        /// <summary>
        /// Rebuilds the font lookup from every bundle the map lists as font bundles. Each loader is
        /// disposed after LoadAll; a bundle without fonts is skipped.
        /// </summary>
        public static void SyncLoadAllFonts()
        {
            _fontCache.Clear();
            List<string> fontBundles = _uabResMap.GetUabNamesByType(AssetType.Font);
            for (int i = 0, length = fontBundles.Count; i < length; i++)
            {
                string bundleName = fontBundles[i];
                string bundlePath = Path.Combine(_pathProvider.UabRootPath, bundleName);
                bool loadFromStreaming = false;
                if (!Application.isEditor)
                {
                    // The streaming assets copy is used when forced or when no downloaded copy
                    // exists; the editor always reads from UabRootPath.
                    if (LoadFromStreamingFolder || !File.Exists(bundlePath))
                    {
                        bundlePath = Path.Combine(Application.streamingAssetsPath, _pathProvider.UabFilesDirName + "/" + fontBundles[i]);
                        loadFromStreaming = true;
                    }
                }
                using (AssetBundleLoader loader = new AssetBundleLoader(bundlePath, loadFromStreaming, true))
                {
                    Font[] fonts = loader.LoadAll<Font>();
                    if (fonts == null || fonts.Length == 0)
                        continue;
                    for (int j = 0, jlength = fonts.Length; j < jlength; j++)
                    {
                        if (!_fontCache.ContainsKey(fonts[j].name))
                        {
                            _fontCache.Add(fonts[j].name, fonts[j]);
                            Debug.Log(string.Format("Preload fonts from {0} font name {1} ", bundlePath, fonts[j].name));
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Returns null both before fonts are preloaded and for an unknown name.
        /// </summary>
        public static Font FindFont(string fontName)
        {
            if (_fontCache.Count == 0)
                return null;
            Font font = null;
            _fontCache.TryGetValue(fontName, out font);
            return font;
        }

        /// <summary>
        /// Builds an index of shader names without loading shaders. Example: asset
        /// "assets/shaders/unlit - text.shader" loses its 7-character ".shader" suffix, keeps
        /// "unlit - text" after the last slash as the file name, and is indexed as "unlittext"
        /// after spaces and hyphens are removed. The first bundle listing a name wins.
        /// </summary>
        public static void SyncLoadAllShaders()
        {
            _shaderCache.Clear();
            _shaderLoadCache.Clear();
            List<string> uabNames = _uabResMap.GetUabNamesByType(AssetType.Shader);
            for (int i = 0, length = uabNames.Count; i < length; i++)
            {
                string bundleName = uabNames[i];
                string bundlePath = Path.Combine(_pathProvider.UabRootPath, bundleName);
                bool loadFromStreaming = false;
                if (!Application.isEditor)
                {
                    if (LoadFromStreamingFolder || !File.Exists(bundlePath))
                    {
                        bundlePath = Path.Combine(Application.streamingAssetsPath, _pathProvider.UabFilesDirName + "/" + uabNames[i]);
                        loadFromStreaming = true;
                    }
                }
                AssetBundleLoader loader = new AssetBundleLoader(bundlePath, loadFromStreaming, false);
                foreach (var asset in loader.LoadBundle().GetAllAssetNames())
                {
                    if (asset.EndsWith(".shader"))
                    {
                        string shaderNameTmp = asset.Substring(0, asset.Length - 7);
                        shaderNameTmp = shaderNameTmp.Substring(shaderNameTmp.LastIndexOf('/') + 1);
                        string shaderFileName = shaderNameTmp;
                        shaderNameTmp = shaderNameTmp.Replace(" ", string.Empty);
                        shaderNameTmp = shaderNameTmp.Replace("-", string.Empty);
                        if (!_shaderLoadCache.ContainsKey(shaderNameTmp))
                        {
                            ShaderNames shaderName = new ShaderNames();
                            shaderName.ShaderFileName = shaderFileName;
                            shaderName.TrimShaderName = shaderNameTmp;
                            shaderName.ShaderUabName = uabNames[i];
                            _shaderLoadCache.Add(shaderNameTmp, shaderName);
                        }
                    }
                }
                // The bundle is kept in the cache under its bundle name at Persistent level, so
                // FindShader can later load the shader from it.
                _bundleCache.Add(uabNames[i], loader.LoadBundle(), CacheType.Persistent);
            }
            PreLoadUIShader();
        }

        /// <summary>
        /// Example: "Hidden/Unlit/Text 1" is lowered to "hidden/unlit/text 1", then spaces,
        /// slashes, hyphens and every "hidden" are removed, giving "unlittext1" as the index key.
        /// An indexed name whose bundle is no longer cached logs an error and returns null without
        /// caching; an unindexed name falls back to Shader.Find.
        /// </summary>
        public static Shader FindShader(string shaderName)
        {
            if (_shaderLoadCache.Count == 0)
            {
                return Shader.Find(shaderName);
            }
            string lowerShaderName = shaderName.ToLower();
            Shader result = null;
            if (_shaderCache.TryGetValue(lowerShaderName, out result))
            {
                return result;
            }
            string trimShaderName = lowerShaderName.Replace(" ", string.Empty);
            trimShaderName = trimShaderName.Replace("/", string.Empty);
            trimShaderName = trimShaderName.Replace("-", string.Empty);
            trimShaderName = trimShaderName.Replace("hidden", string.Empty);
            ShaderNames shaderNames = null;
            if (_shaderLoadCache.TryGetValue(trimShaderName, out shaderNames))
            {
                CacheBundle cacheBundle = null;
                if (_bundleCache.TryGetValue(shaderNames.ShaderUabName, out cacheBundle))
                {
                    result = cacheBundle.GetObject().LoadAsset<Shader>(shaderNames.ShaderFileName);
                    // Add cannot collide here, because the cache was checked for this key above.
                    _shaderCache.Add(lowerShaderName, result);
                    return result;
                }
                Debug.LogError("Shader lookup error: " + shaderName);
                return null;
            }
            result = Shader.Find(shaderName);
            _shaderCache.Add(lowerShaderName, result);
            return result;
        }

        /// <summary>
        /// Warms the shader cache with eight UI shaders; the returned shaders are discarded.
        /// </summary>
        private static void PreLoadUIShader()
        {
            FindShader("Unlit/Text");
            FindShader("Hidden/Unlit/Text 1");
            FindShader("Hidden/Unlit/Text (TextureClip)");
            FindShader("Hidden/Unlit/Text 2");
            FindShader("Unlit/Transparent Colored");
            FindShader("Hidden/Unlit/Transparent Colored 1");
            FindShader("Hidden/Unlit/Transparent Colored (TextureClip)");
            FindShader("Hidden/Unlit/Transparent Colored 2");
        }

        /// <summary>
        /// Returns null, not an empty string, when the resource is missing; InitAssetsRedirectMap
        /// relies on that.
        /// </summary>
        public static string SyncLoadTextFromResourcesFolder(string resPath)
        {
            TextAsset textAsset = Resources.Load<TextAsset>(resPath);
            if (textAsset == null)
            {
                Debug.LogError(string.Format("Load {0} from build in resources folder Failed!", resPath));
                return null;
            }
            return textAsset.text;
        }

        /// <summary>
        /// The callback starts loading audio data when the clip's data is unloaded or failed to
        /// load.
        /// </summary>
        public static AudioClip SyncLoadAudioClip(string resPath, bool addToCache = false)
        {
            AudioClip audioClip = SyncLoadResourceBase<AudioClip>(resPath, false, addToCache, delegate (AudioClip audioLoaded)
            {
                if (audioLoaded != null)
                {
                    if (audioLoaded.loadState == AudioDataLoadState.Unloaded || audioLoaded.loadState == AudioDataLoadState.Failed)
                    {
                        audioLoaded.LoadAudioData();
                    }
                }
                return;
            });
            return audioClip;
        }

        /// <summary>
        /// The cache, when requested, holds the loaded original, and with instantiate true the
        /// caller gets a fresh clone of it. A failed load logs an error and returns null.
        /// </summary>
        public static T SyncLoadResourceBase<T>(string resPath, bool instantiate, bool addToCache = false, AfterLoadAssetFromBundle<T> afterLoadFunc = null) where T : UnityEngine.Object
        {
            T val = LoadResource<T>(resPath, addToCache, afterLoadFunc);
            if (val == null)
            {
                Debug.LogError("SyncLoadResource failed: " + resPath);
                return null;
            }
            T val2 = null;
            if (instantiate)
            {
                val2 = (T)UnityEngine.Object.Instantiate(val);
            }
            else
            {
                val2 = val;
            }
            return val2;
        }

        /// <summary>
        /// A null asset is only logged. A loaded one is cached as Normal under its resource name
        /// when requested, passed to the callback, then recorded in the map's runtime entries with
        /// its bundle group.
        /// </summary>
        private static void OnLoadAssetFromBundle<T>(T asset, bool addToCache, string resName, UabResourceMap.UabGroup bundleGroup, AfterLoadAssetFromBundle<T> afterLoadFunc) where T : UnityEngine.Object
        {
            if (asset == null)
            {
                Debug.Log(string.Format("Load {0} From Bundle {1} Failed ", resName, bundleGroup.UabName));
            }
            if (asset != null)
            {
                if (addToCache)
                {
                    _cache.Add(resName, new CacheGameObject(asset, CacheType.Normal));
                }
                if (afterLoadFunc != null)
                {
                    afterLoadFunc(asset);
                }
                _uabResMap.AddRuntimeResMap(resName, bundleGroup);
            }
        }

        /// <summary>
        /// Runs once per bundle name until the flags are cleared. Each missing dependency is loaded
        /// and cached under its bundle name at Always level; a dependency that fails to load is
        /// skipped, and the bundle is still marked done.
        /// </summary>
        private static void LoadDependentBundle(string bundleName, List<string> depBundles, bool loadFromStreaming)
        {
            if (_bundleDepLoaded.ContainsKey(bundleName))
            {
                return;
            }
            for (int i = 0, length = depBundles.Count; i < length; i++)
            {
                if (!_bundleCache.ContainsKey(depBundles[i]))
                {
                    string bundlePath = Path.Combine(_pathProvider.UabRootPath, depBundles[i]);
                    if (loadFromStreaming)
                    {
                        bundlePath = Path.Combine(Application.streamingAssetsPath, _pathProvider.UabFilesDirName + "/" + depBundles[i]);
                    }
                    AssetBundleLoader loader = new AssetBundleLoader(bundlePath, loadFromStreaming, false);
                    AssetBundle ab = loader.LoadBundle();
                    if (ab != null)
                    {
                        _bundleCache.Add(depBundles[i], new CacheBundle(ab, CacheType.Always));
                    }
                }
            }
            // Set after the loop, so a failed dependency is not retried until ClearCachedBundle
            // clears the flags.
            _bundleDepLoaded[bundleName] = true;
        }

        /// <summary>
        /// Does nothing unless LoadDependentBundle marked this bundle. Each listed dependency still
        /// cached is unloaded with Unload(false) and removed, then the mark is cleared.
        /// </summary>
        private static void UnLoadDependentBundle(string bundleName, List<string> depBundles)
        {
            if (!_bundleDepLoaded.ContainsKey(bundleName))
                return;
            for (int i = 0, length = depBundles.Count; i < length; i++)
            {
                if (_bundleCache.ContainsKey(depBundles[i]))
                {
                    _bundleCache[depBundles[i]].GetObject().Unload(false);
                    _bundleCache.Remove(depBundles[i]);
                }
            }
            _bundleDepLoaded.Remove(bundleName);
        }
    }

    /// <summary>
    /// One shader index entry: the file name to pass to LoadAsset, the trimmed lookup key and the
    /// bundle that holds the shader.
    /// </summary>
    internal class ShaderNames
    {
        public string ShaderFileName
        {
            get;
            set;
        }

        public string TrimShaderName
        {
            get;
            set;
        }

        public string ShaderUabName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Target of a redirected path: the asset path inside the bundle named by the map's top-level
    /// BundleName.
    /// </summary>
    internal class AssetRedirectItem
    {
        public string RedirectAssetPath
        {
            get;
            set;
        }

        public string BundleName
        {
            get;
            set;
        }
    }
}
