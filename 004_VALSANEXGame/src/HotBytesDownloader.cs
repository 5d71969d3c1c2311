/*
 * Fetches the code list, the resource version and the uab list from the asset bundle URL, compares
 * them with the local list files, and downloads the files that differ into the bundle folder. The
 * calls must come in order: DownloadCodeList, DownloadResVersion, ShouldDownloadHotbytesList,
 * DownloadHotBytesList when needed, BuildRemoveAndDownloadList, RemoveOutdateHotBytes, then
 * DownloadHotBytes. Each step reads the fields that the earlier steps filled. Failures are not
 * thrown: a coroutine sets Error to a message and HotBytesError to a state, then returns, and the
 * caller checks Error after each call. Local list entries are updated per item through
 * RemoveAndSave and UpdateAndSave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using VALSANEX.Core;
using UnityEngine;

namespace VALSANEX.Game
{
    public class HotBytesDownloader
    {
        /// <summary>
        /// Base URL; every list and file request starts with it.
        /// </summary>
        private string _resourceRootUrl;
        /// <summary>
        /// Set by DownloadResVersion and compared with the local uab list header by
        /// ShouldDownloadHotbytesList.
        /// </summary>
        private string _uabVersion;

        /// <summary>
        /// The local lists are loaded from disk, and the online lists are decoded from downloaded
        /// data.
        /// </summary>
        private UabInfoFile _localHotBytesInfo = new UabInfoFile();
        private UabInfoFile _onlineHotBytesInfo = new UabInfoFile();

        private CodeInfoFile _localCodeInfo = new CodeInfoFile();
        private CodeInfoFile _onlineCodeInfo = new CodeInfoFile();

        /// <summary>
        /// Filled by BuildRemoveAndDownloadList. RemoveOutdateHotBytes uses the remove lists and
        /// DownloadHotBytes the download lists.
        /// </summary>
        private List<CodeItem> _downloadableCodeList = new List<CodeItem>();
        private List<CodeItem> _removeCodeList = new List<CodeItem>();

        private List<UabItem> _downloadableList = new List<UabItem>();
        private List<UabItem> _removeList = new List<UabItem>();

        /// <summary>
        /// When true, local code checksums are recomputed from the files on disk before the
        /// download list is built, so the comparison uses the files' real state rather than the
        /// recorded values.
        /// </summary>
        private bool _strictCodeMode = true;

        /// <summary>
        /// Query suffix built from the server stamp and added to list URLs. Single files use their
        /// own item version instead.
        /// </summary>
        private string _versionUrl = string.Empty;

        /// <summary>
        /// Downloads in flight, kept so that Stop can reach them. Each Download call adds its
        /// request and removes it when done.
        /// </summary>
        List<HttpDownloader2> DownloadingObjects = new List<HttpDownloader2>();

        public HotBytesDownloader()
        {
            _resourceRootUrl = IGame.Instance().Data.AssetBundleUrl;
            _versionUrl = "?v=" + IGame.Instance().Data.ServerStamp;
        }

        /// <summary>
        /// Summed over both the code and the uab download lists in BuildRemoveAndDownloadList.
        /// </summary>
        public long TotalDownloadableSize { get; private set; }

        public int TotalDownloadableCount { get; private set; }

        public long DownloadedSize { get; private set; }

        public int DownloadedCount { get; private set; }

        /// <summary>
        /// Includes the partial bytes of the file in progress, while DownloadedSize counts only
        /// finished files, each by its listed size.
        /// </summary>
        public long CurrentDownloadSize { get; private set; }

        public bool FinishAllDownloads { get; private set; }

        /// <summary>
        /// FinishAllDownloads is set only at the end of DownloadHotBytes, after every file has
        /// succeeded.
        /// </summary>
        public bool IsSuccess
        {
            get { return FinishAllDownloads && Error == null; }
        }

        /// <summary>
        /// Null means nothing has failed. It is set by the first failing call, and DownloadHotBytes
        /// stops at the first file that sets it.
        /// </summary>
        public string Error { get; private set; }

        public bool CaughtIOException { get; private set; }

        public CLIENT_INIT_ERROR_STATE HotBytesError { get; private set; }

        public void Stop()
        {
            for (int i = 0; i < DownloadingObjects.Count; ++i)
            {
                DownloadingObjects[i].Stop();
            }
        }

        /// <summary>
        /// Also loads _localHotBytesInfo, which BuildRemoveAndDownloadList compares later. Returns
        /// true when the local list is missing, cannot be loaded, or has a header version that
        /// differs from _uabVersion, ignoring case. An unreadable list sets HotBytesError but
        /// leaves Error null. When the file is missing, _localHotBytesInfo stays as newly
        /// constructed.
        /// </summary>
        public bool ShouldDownloadHotbytesList()
        {
            string localInfoFile = ResourceMgr.GetPathProvider().UabListPath;
            if (!File.Exists(localInfoFile))
            {
                return true;
            }

            if (!_localHotBytesInfo.Load(localInfoFile))
            {
                UnityEngine.Debug.LogError(string.Format("Loal Res list collapse, Failed to load local res list file: {0}",
                    localInfoFile));
                HotBytesError = CLIENT_INIT_ERROR_STATE.LocalUabListCollapse;
                return true;
            }

            // Example: a local header of "1.0.3" against a downloaded "1.0.3" returns false, so
            // the uab list is not fetched again.
            return !(_localHotBytesInfo.Header.Version.Equals(_uabVersion, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// URL is root + list file name + "?v=" + stamp. A failed decode and a thrown exception set
        /// different error states. Either failure, like a failed request, is logged once at the
        /// end.
        /// </summary>
        public IEnumerator DownloadHotBytesList()
        {
            string fullUrl = _resourceRootUrl + ResourceMgr.GetPathProvider().UabListFileName + _versionUrl;
            UnityEngine.Debug.Log("download uab list: " + fullUrl);
            using (HttpRequest request = new HttpRequest(fullUrl, HttpRequest.RequestMethod.Get))
            {
                yield return request.Send();
                if (request.Success)
                {
                    try
                    {
                        if (!_onlineHotBytesInfo.Load(request.Data))
                        {
                            HotBytesError = CLIENT_INIT_ERROR_STATE.FailedToDownloadUabList;
                            Error = "Decode downloaded uab List failed";
                        }
                    }
                    catch (Exception e)
                    {
                        Error = "Decode downloaded uab list info failed. Catch exception: " + e.Message;

                        HotBytesError = CLIENT_INIT_ERROR_STATE.ExceptionToDecodeResList;
                    }
                }
                else
                {
                    Error = "Download uab list file failed: " + fullUrl;
                    HotBytesError = CLIENT_INIT_ERROR_STATE.FailedToDownloadUabList;
                }

                if (Error != null)
                {
                    UnityEngine.Debug.LogError(Error);
                }
            }
        }

        /// <summary>
        /// On success, also stores the online code version in the resource map. A failed decode
        /// stops before that assignment.
        /// </summary>
        public IEnumerator DownloadCodeList()
        {
            string fullUrl = _resourceRootUrl + ResourceMgr.GetPathProvider().CodeListFileName + _versionUrl;
            UnityEngine.Debug.Log("download code list: " + fullUrl);
            using (HttpRequest request = new HttpRequest(fullUrl, HttpRequest.RequestMethod.Get))
            {
                yield return request.Send();
                if (request.Success)
                {
                    try
                    {
                        if (!_onlineCodeInfo.Load(request.Data))
                        {
                            HotBytesError = CLIENT_INIT_ERROR_STATE.FailedToDecodeCodeList;
                            Error = "Decode downloaded code List failed";
                            yield break;
                        }

                        ResourceMgr.GetUabResourceMap().CodeVersion = _onlineCodeInfo.Version;
                    }
                    catch (Exception e)
                    {
                        Error = "Decode downloaded code list info failed. Catch exception: " + e.Message;

                        HotBytesError = CLIENT_INIT_ERROR_STATE.ExceptionToDecodeCodeList;
                    }
                }
                else
                {
                    Error = "download code list file failed: " + fullUrl;
                    HotBytesError = CLIENT_INIT_ERROR_STATE.FailedToDownLoadCodeList;
                }
            }
        }

        /// <summary>
        /// The whole response body is read as UTF-8 and used as the version without trimming. An
        /// empty body is an error, and any other text is stored in the resource map.
        /// </summary>
        public IEnumerator DownloadResVersion()
        {
            string fullUrl = _resourceRootUrl + ResourceMgr.GetPathProvider().ResVersionFileName + _versionUrl;
            UnityEngine.Debug.Log("download Res version: " + fullUrl);
            using (HttpRequest request = new HttpRequest(fullUrl, HttpRequest.RequestMethod.Get))
            {
                yield return request.Send();
                if (request.Success)
                {
                    try
                    {
                        _uabVersion = System.Text.Encoding.UTF8.GetString(request.Data);
                        if (string.IsNullOrEmpty(_uabVersion))
                        {
                            Error = "Res Version is empty or null";
                            HotBytesError= CLIENT_INIT_ERROR_STATE.NullOrEmptyUabVersion;
                            yield break;
                        }

                        ResourceMgr.GetUabResourceMap().ResVersion = _uabVersion;
                    }
                    catch (Exception e)
                    {
                        Error = "Decode downloaded Res Version info failed. Catch exception: " + e.Message;

                        HotBytesError = CLIENT_INIT_ERROR_STATE.ExceptionToDecodeUabVersionFile;
                    }
                }
                else
                {
                    Error = "download uab version file failed: " + fullUrl;
                    HotBytesError = CLIENT_INIT_ERROR_STATE.FailedToDownLoadUabVersionFile;
                }
            }
        }

        /// <summary>
        /// A missing or unreadable local code list is treated as empty, so every online code item
        /// is compared against nothing.
        /// </summary>
        public void BuildRemoveAndDownloadList()
        {
            string localCodeInfoFile = ResourceMgr.GetPathProvider().CodeListPath;

            if (File.Exists(localCodeInfoFile))
            {
                if (!_localCodeInfo.Load(localCodeInfoFile))
                {
                    _localCodeInfo.CodeItems.Clear();

                    UnityEngine.Debug.LogError("Local Code list collapse, download all codes");
                }
            }
            else
            {
                _localCodeInfo.CodeItems.Clear();
            }

            // The remove list is built from the recorded checksums before strict mode overwrites
            // them with the on-disk values used for the download list.
            _removeCodeList = CodeInfoFile.DiffToRemove(_localCodeInfo, _onlineCodeInfo);
            if (_strictCodeMode)
            {
                for (int i = 0; i < _localCodeInfo.CodeItems.Count; ++i)
                {
                    string fullPath = Path.Combine(ResourceMgr.GetPathProvider().UabRootPath, _localCodeInfo.CodeItems[i].Name);
                    if (File.Exists(fullPath))
                    {
                        _localCodeInfo.CodeItems[i].Checksum = Checksum.Calculate(fullPath);
                    }
                    else
                    {
                        // A missing file gets the placeholder "none" instead of a checksum.
                        _localCodeInfo.CodeItems[i].Checksum = "none";
                    }
                }
            }

            _downloadableCodeList = CodeInfoFile.DiffToDownload(_localCodeInfo, _onlineCodeInfo);
            for (int i = 0; i < _downloadableCodeList.Count; ++i)
            {
                TotalDownloadableCount++;
                TotalDownloadableSize += _downloadableCodeList[i].Size;
            }


            // The uab lists are compared only when the uab list was fetched again. Otherwise both
            // uab lists stay empty and only code files are handled.
            if (ResourceMgr.BundleListUpdated)
            {
                _removeList = UabInfoFile.DiffToRemove(_localHotBytesInfo, _onlineHotBytesInfo);
                _downloadableList = UabInfoFile.DiffToDownload(_localHotBytesInfo, _onlineHotBytesInfo);

                for (int i = 0; i < _downloadableList.Count; ++i)
                {
                    TotalDownloadableCount++;
                    TotalDownloadableSize += _downloadableList[i].Size;
                }

                // A shader change clears the always-loaded bundle cache, and anything else clears
                // the on-demand cache. Unused assets are then unloaded and caching is turned off,
                // and GameInitializer.Init turns it back on afterwards.
                ResourceMgr.FontUpdated = UabInfoFile.IsDifferent(_localHotBytesInfo, _onlineHotBytesInfo, AssetType.AT_Font);
                ResourceMgr.ShaderUpdated = UabInfoFile.IsDifferent(_localHotBytesInfo, _onlineHotBytesInfo, AssetType.AT_Shader);
                if (ResourceMgr.ShaderUpdated)
                {
                    ResourceMgr.ClearCachedBundle(CacheType.AlwaysLoad);
                }
                else
                {
                    ResourceMgr.ClearCachedBundle(CacheType.OnDemand);
                }

                Resources.UnloadUnusedAssets();

                ResourceMgr.BundleCacheEnabled = false;
                ResourceMgr.LoadFromStreamingFolder = false;
            }
        }

        /// <summary>
        /// For each outdated item, deletes the file if it exists and removes the entry from the
        /// local list on disk. The entry is removed even when the file was already gone.
        /// </summary>
        public void RemoveOutdateHotBytes()
        {
            foreach (var removeCodeItem in _removeCodeList)
            {
                string codeFilePath = Path.Combine(ResourceMgr.GetPathProvider().UabRootPath, removeCodeItem.Name);
                if (File.Exists(codeFilePath))
                {
                    File.Delete(codeFilePath);

                    UnityEngine.Debug.Log("Delete outdate code uab file " + codeFilePath);
                }

                _localCodeInfo.RemoveAndSave(removeCodeItem, ResourceMgr.GetPathProvider().CodeListPath);
            }

            foreach (var removeUabItem in _removeList)
            {
                string uabFilePath = Path.Combine(ResourceMgr.GetPathProvider().UabRootPath, removeUabItem.Name);
                if (File.Exists(uabFilePath))
                {
                    File.Delete(uabFilePath);

                    UnityEngine.Debug.Log("Delete outdate uab file " + uabFilePath);
                }

                _localHotBytesInfo.RemoveAndSave(removeUabItem, ResourceMgr.GetPathProvider().UabListPath);
            }
        }

        /// <summary>
        /// Downloads code files first, then uab files, one at a time, stopping at the first error
        /// and leaving FinishAllDownloads false. The online lists replace the local files only
        /// after every download succeeds, and the uab list only when it was fetched again.
        /// </summary>
        public IEnumerator DownloadHotBytes()
        {
            CurrentDownloadSize = 0;
            DownloadedCount = 0;
            DownloadedSize = 0;

            foreach (var downloadableCodeItem in _downloadableCodeList)
            {
                yield return Download(downloadableCodeItem);

                if (Error != null)
                {
                    yield break;
                }
            }

            foreach (var downloadableUabItem in _downloadableList)
            {
                yield return Download(downloadableUabItem);

                if (Error != null)
                {
                    yield break;
                }
            }

            // Sets the final size to the exact sum of the listed sizes, dropping any partial-byte
            // overshoot.
            CurrentDownloadSize = DownloadedSize;
            FinishAllDownloads = true;

            _onlineCodeInfo.SaveAs(ResourceMgr.GetPathProvider().CodeListPath, null);


            if (ResourceMgr.BundleListUpdated)
            {
                _onlineHotBytesInfo.SaveAs(ResourceMgr.GetPathProvider().UabListPath);
            }
        }

        public List<UabItem> GetDownloadableList()
        {
            return _downloadableList;
        }

        /// <summary>
        /// Creates the target folder if it is missing, then writes the bytes with FileMode.Create,
        /// replacing any existing file.
        /// </summary>
        private void SaveDownloadedFile(byte[] data, string savedPath)
        {
            string resourceFolder = Path.GetDirectoryName(savedPath);
            if (!Directory.Exists(resourceFolder))
            {
                Directory.CreateDirectory(resourceFolder);
            }

            using (FileStream fileStream = new FileStream(savedPath, FileMode.Create, FileAccess.Write))
            {
                fileStream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Also receives UabItem instances, which the type check below routes to the uab list. URL
        /// example: root + UabFilesDirName + "/a.uab?v=" + item version. Each frame adds the newly
        /// received bytes to CurrentDownloadSize; polls of 0, 300 and 1000 bytes add 300 and then
        /// 700.
        /// </summary>
        private IEnumerator Download(CodeItem hotBytes)
        {
            long lastDownloadLength = 0;

            var fullUrl = _resourceRootUrl + ResourceMgr.GetPathProvider().UabFilesDirName + "/" + hotBytes.Name + "?v=" + hotBytes.Version;
            UnityEngine.Debug.Log(string.Format("start download {0}, size {1}.", fullUrl, hotBytes.Size));
            using (HttpDownloader2 request = new HttpDownloader2(fullUrl, hotBytes.Name, hotBytes.Checksum, hotBytes.Size))
            {
                DownloadingObjects.Add(request);
                request.DownloadAsync(ResourceMgr.GetPathProvider().UabRootPath); // Now all the bundles are downloaded to the bundle folder.

                while (!request.IsDone)
                {
                    CurrentDownloadSize += request.DownloadedLength - lastDownloadLength;
                    lastDownloadLength = request.DownloadedLength;
                    yield return 0;
                }

                if (request.Success)
                {
                    DownloadedCount++;
                    DownloadedSize += hotBytes.Size;
                    // Raises CurrentDownloadSize to at least DownloadedSize, so a finished file
                    // counts by its full listed size even if the last poll missed some bytes.
                    CurrentDownloadSize = CurrentDownloadSize > DownloadedSize ? CurrentDownloadSize : DownloadedSize;

                    // An exact type match, so only objects whose type is exactly UabItem update
                    // the uab list, and all others update the code list.
                    if (hotBytes.GetType() == typeof(UabItem))
                    {
                        _localHotBytesInfo.UpdateAndSave(hotBytes as UabItem, ResourceMgr.GetPathProvider().UabListPath);
                    }
                    else
                    {
                        _localCodeInfo.UpdateAndSave(hotBytes, ResourceMgr.GetPathProvider().CodeListPath);
                    }

                    UnityEngine.Debug.Log(string.Format("download {0} success.", fullUrl));
                }
                else
                {
                    // Stores the downloader's own error state, and reports the failed file name
                    // and code to the SDK here.
                    Error = string.Format("download failed. file: {0}, error code: {1}",
                        hotBytes.Name, request.DownloadError);

                    UnityEngine.Debug.LogError(Error);

                    HotBytesError = request.DownloadError;
                    WrappedDataSDK.DownloadUabFiles(false, hotBytes.Name, (int) request.DownloadError);
                }

                // Removed from the in-flight list on both success and failure, before the using
                // block disposes the request.
                DownloadingObjects.Remove(request);
            }
        }
    }
}
