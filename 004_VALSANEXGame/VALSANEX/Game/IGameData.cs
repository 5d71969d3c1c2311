/*
 * The client's settings and what the entrance tells it: URLs, versions and flags that the init steps,
 * the login and the Lua exports read. GameData fills the start values from the LocalData text; the
 * server info fills the rest. Languages are those with local strings (ForceBuildIn/Strings_<lang>).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VALSANEX.Game
{
    public class IGameData
    {
        private const string LANGUAGE_KEY = "language";

        private readonly Dictionary<string, string> _urls = new Dictionary<string, string>();

        protected IGameData()
        {
            GameVersion = new GameVersion();
            SupportedLanguages = new List<ELanguage>();
            foreach (ELanguage lang in Enum.GetValues(typeof(ELanguage)))
            {
                if (Resources.Load<TextAsset>("ForceBuildIn/Strings_" + lang) != null)
                {
                    SupportedLanguages.Add(lang);
                }
            }
            // The remote-debug server's address and ports (RemoteCtrl; TCP, HTTP), LocalData settings; only this machine unless set.
            Hashtable local = MiniJSON.jsonDecode(ResourceMgr.SyncLoadTextFromResourcesFolder("LocalData")) as Hashtable;
            RemoteDebugIp = local != null && local["RemoteDebugIp"] is string ? (string)local["RemoteDebugIp"] : "127.0.0.1";
            RemoteDebugPort = local != null && local["RemoteDebugPort"] is double ? (int)(double)local["RemoteDebugPort"] : 5432;
            RemoteDebugHttpPort = local != null && local["RemoteDebugHttpPort"] is double ? (int)(double)local["RemoteDebugHttpPort"] : 8080;
        }

        public string EntranceUrl { get; set; }
        public string ClientLogUrl { get; set; }
        public string AssetBundleUrl { get; set; }
        public string AnnouncementUrl { get; set; }
        public string AnnouncementContent { get; set; }
        public string ResourceRelativeUrl { get; set; }
        public string ResourceRootUrl { get; set; }
        public string ServerStamp { get; set; }
        public string InstallationUrl { get; set; }
        public string VideoUrl { get; set; }
        public string UploadUrl { get; set; }
        public string SpaceUrl { get; set; }
        public string LoginUrl { get; set; }
        public string UpgradeViewUrl { get; set; }
        public string RuntimeEnvironment { get; set; }
        public string RemoteDebugIp { get; set; }
        public int RemoteDebugPort { get; set; }
        public int RemoteDebugHttpPort { get; set; }

        public int BuildInVersion { get; set; }
        public bool ShowDownloadConfirmDialog { get; set; }
        public bool UpdateUab { get; set; }
        public bool DontShowLogo { get; set; }
        public bool MinorForceVersionUpdate { get; set; }

        // The package's version (Resources V) and the one the content server's V file names.
        public GameVersion GameVersion { get; set; }
        public GameVersion ServerVersion { get; set; }

        // The content server's V file, beside the lists of the current resource stamp.
        public string MajorVersionUrl
        {
            get { return AssetBundleUrl + GameVersion.V_FILE_PATH_NAME + "?v=" + ServerStamp; }
        }

        public List<ELanguage> SupportedLanguages { get; private set; }

        // The chosen language; before one is chosen, the device's when followDevice and it is supported,
        // else the first supported one.
        public ELanguage GetCurrentLanguage(bool followDevice)
        {
            ELanguage lang;
            if (Enum.TryParse(PlayerPrefs.GetString(LANGUAGE_KEY, string.Empty), out lang) && SupportedLanguages.Contains(lang))
            {
                return lang;
            }
            SystemLanguage device = Application.systemLanguage == SystemLanguage.Chinese ? SystemLanguage.ChineseSimplified : Application.systemLanguage;
            if (followDevice && Enum.TryParse(device.ToString(), out lang) && SupportedLanguages.Contains(lang))
            {
                return lang;
            }
            return SupportedLanguages.Count > 0 ? SupportedLanguages[0] : ELanguage.English;
        }

        public bool SetCurrentLanguage(ELanguage lang)
        {
            if (!SupportedLanguages.Contains(lang))
            {
                return false;
            }
            PlayerPrefs.SetString(LANGUAGE_KEY, lang.ToString());
            ResourceMgr.CurrentLanguage = lang;
            return true;
        }

        // The server info's string entries by key; null for a key it did not send.
        public void AddUrl(string key, string url)
        {
            _urls[key] = url;
        }

        public string GetUrl(string key)
        {
            string url;
            return _urls.TryGetValue(key, out url) ? url : null;
        }
    }
}
