/*
 * Drives client start-up as one coroutine: Init takes step coroutines from a queue, either waiting
 * for each one or starting it alongside the next, and stops once any step sets ErrorState. The
 * steps share State, ErrorState, ExtractPercent and the download fields, and each reports its
 * outcome to WrappedDataSDK, usually with a numeric code. The base CreateInitQueue leaves the
 * queue empty, so Init runs no steps unless an override fills it. DownloadHotBytesList creates the
 * HotBytesDownloader, builds its lists and fills _downloadProgress. DownloadHotBytes then reuses
 * that downloader, so it must run after DownloadHotBytesList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using VALSANEX.Core;
using UnityEngine;
using UnityEngine.Networking;

namespace VALSANEX.Game
{
    /// <summary>
    /// Holds the progress of one start-up run. State names the step that is running, and ErrorState
    /// holds the failure that ends the run.
    /// </summary>
    public class GameInitializer
    {
        /// <summary>
        /// Each step sets this at its start, so after a failure it still names the step that was
        /// running, which Init logs.
        /// </summary>
        public CLIENT_INIT_STATE State;

        /// <summary>
        /// None means nothing has failed. Any other value makes Init stop taking members from the
        /// queue after the current one.
        /// </summary>
        public CLIENT_INIT_ERROR_STATE ErrorState;

        /// <summary>
        /// One queued start-up step: the coroutine to create and whether Init waits for it before
        /// taking the next member.
        /// </summary>
        public class InitMethodMember
        {
            /// <summary>
            /// Called once when the member is taken from the queue. The IEnumerator it returns is
            /// either yielded by Init or passed to StartCoroutine.
            /// </summary>
            public InitMethodDelegate method;

            // if true, called coroutine function will not run in parallel.
            public bool blocked = false;
        }

        /// <summary>
        /// DownloadHotBytesList sets this to true and then yields every frame until other code sets
        /// it back to false.
        /// </summary>
        public bool IsAskingToConfirmDownload { get; set; }

        public string LastErrorMsg1 { get; set; }

        public string LastErrorMsg2 { get; set; }

        /// <summary>
        /// Created by CreateInitQueue and emptied by Init in first-in, first-out order.
        /// </summary>
        protected Queue<InitMethodMember> _initQueue;

        /// <summary>
        /// Created only in DownloadHotBytesList, and only when UpdateUab is on. DoDispose stops it
        /// and clears it.
        /// </summary>
        protected HotBytesDownloader _downloader;

        protected HotBytesExtractor _extractor;

        protected SystemInitializer _systemInitializer;

        protected SdkInterfaceBase _sdk;

        /// <summary>
        /// A struct held by value, so the download steps write its fields directly, and
        /// GetDownloadProgress hands out a copy.
        /// </summary>
        protected DownloadProgress _downloadProgress;

        public int AnalyzeError;

        /// <summary>
        /// Reset to 0 when UnpackBuildInAssets starts, and read through GetExtractProgress.
        /// </summary>
        public int ExtractPercent { get; set; }

        /// <summary>
        /// Exponent of the next reporting milestone in DownloadHotBytes: a report is sent once the
        /// downloaded bytes pass 2^LastDownloadStep MB.
        /// </summary>
        protected int LastDownloadStep { get; set; }

        /// <summary>
        /// Only the extractor is created here. The downloader is created later, by
        /// DownloadHotBytesList.
        /// </summary>
        public GameInitializer(SystemInitializer sysInit, SdkInterfaceBase sdk)
        {
            _systemInitializer = sysInit;
            _sdk = sdk;
            _extractor = new HotBytesExtractor();
        }

        /// <summary>
        /// Stops any file downloads still running and drops both helpers. The constructor is the
        /// only place the extractor is created.
        /// </summary>
        public void DoDispose()
        {
            if (_downloader != null)
            {
                _downloader.Stop();

                _downloader = null;
            }

            _extractor = null;
        }

        //初始化就开始调用
        public virtual IEnumerator Init()
        {
            // Resets State and ErrorState, builds the queue, then runs the members in order,
            // calling WrappedDataSDK.Tick before each one is taken.
            UnityEngine.Debug.Log("game initializing.");
            State = CLIENT_INIT_STATE.CIS_Start;
            ErrorState = CLIENT_INIT_ERROR_STATE.None;

            CreateInitQueue();
            
            while (_initQueue.Count != 0)
            {
                WrappedDataSDK.Tick();
                var member = _initQueue.Dequeue();
                //直接调用该函数内部代码
                if (member.blocked)
                {
                    // For a blocked member, the next one waits until this coroutine has finished,
                    // so the ErrorState check below sees everything it set.
                    yield return member.method();
                }
                else
                {
                    //开启一个协程
                    IGame.Instance().StartCoroutine(member.method());
                }

                // Unity runs a started coroutine up to its first yield, so for a non-blocked
                // member this check only sees an error set before that point.
                if (ErrorState != CLIENT_INIT_ERROR_STATE.None)
                {
                    break;
                }
            }


            // Runs whether or not a step failed: bundle caching is switched back on
            // (BuildRemoveAndDownloadList turns it off while the lists change) and loading from
            // the streaming folder is switched off.
            ResourceMgr.BundleCacheEnabled = true;
            ResourceMgr.LoadFromStreamingFolder = false;

            // There are three outcomes: a step failed, which is only logged; ResourceMgr.OnUpdated
            // returns true, and State becomes CIS_Init_Finish; or it returns false, which is
            // recorded as FailedToDecodeUabList and reported with code 1005.
            if (ErrorState != CLIENT_INIT_ERROR_STATE.None)
            {
                UnityEngine.Debug.LogError($"game initialize failed! last init state {State}, caught error {ErrorState}");
            }
            else if (ResourceMgr.OnUpdated())
            {
                State = CLIENT_INIT_STATE.CIS_Init_Finish;

                UnityEngine.Debug.Log("game initialized.");
            }
            else
            {
                ErrorState = CLIENT_INIT_ERROR_STATE.FailedToDecodeUabList;
                WrappedDataSDK.DownloadUabFiles(false, "onFinish", 1005);
            }
        }

        /// <summary>
        /// Returns a copy of the struct, so callers must call again to see newer counts.
        /// </summary>
        public DownloadProgress GetDownloadProgress()
        {
            return _downloadProgress;
        }

        public int GetExtractProgress()
        {
            return ExtractPercent;
        }

        /// <summary>
        /// The base version leaves the queue empty, so Init finishes at once unless an override
        /// adds steps.
        /// </summary>
        protected virtual void CreateInitQueue()
        {
            _initQueue = new Queue<InitMethodMember>();
        }

        /// <summary>
        /// A step that only waits one frame.
        /// </summary>
        protected virtual IEnumerator CheckIntranet()
        {
            yield return null;
        }

        /// <summary>
        /// Extracts the built-in assets, then merges the code and uab list files that came with
        /// them into the local lists.
        /// </summary>
        protected virtual IEnumerator UnpackBuildInAssets()
        {
            using (new TimeWatcher("Unpack Assets"))
            {
                State = CLIENT_INIT_STATE.ExtractAssets;
                ExtractPercent = 0;
                yield return _extractor.ExtractBuildInAssets();

                ResourceMgr.LoadFromStreamingFolder = false;
                // If extraction did not succeed, the step ends without setting ErrorState or
                // reporting to the SDK, and Init moves on.
                if (_extractor.IsSuccess)
                {
                    // Each merge has its own try block, so a false result and an exception get
                    // different error states and SDK codes: 1040 and 1041 for the code list, 1042
                    // and 1043 for the uab list. The exception text is sent only in the exception
                    // case.
                    try
                    {
                        if (!MergeCodeList())
                        {
                            IGame.Instance().GetInitializer().ErrorState = CLIENT_INIT_ERROR_STATE.MergeExtractCodeListError;
                            WrappedDataSDK.ExtractBuildInAssets(false, 1040, null);

                            yield break;
                        }
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogError(string.Format("MergeCodeList Failed, caught exception. Message -> {0}\n, StackTrace -> {1}\n",
                                e.Message, e.StackTrace));
                        IGame.Instance().GetInitializer().ErrorState = CLIENT_INIT_ERROR_STATE.MergeExtractCodeListException;
                        WrappedDataSDK.ExtractBuildInAssets(false, 1041, e.ToString());

                        yield break;
                    }

                    try
                    {
                        if (!MergeUabList())
                        {
                            IGame.Instance().GetInitializer().ErrorState = CLIENT_INIT_ERROR_STATE.MergeExtractUabListError;
                            WrappedDataSDK.ExtractBuildInAssets(false, 1042, null);

                            yield break;
                        }
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogError(string.Format("MergeUabList Failed, caught exception. Message -> {0}\n, StackTrace -> {1}\n",
                            e.Message, e.StackTrace));
                        IGame.Instance().GetInitializer().ErrorState = CLIENT_INIT_ERROR_STATE.MergeExtractUabListException;
                        WrappedDataSDK.ExtractBuildInAssets(false, 1043, e.ToString());

                        yield break;
                    }

                    // The folder of extracted list files is deleted only after both merges have
                    // succeeded. An earlier exit leaves it on disk.
                    if (Directory.Exists(ResourceMgr.GetPathProvider().ListFileExtractDir))
                    {
                        Utils.DeleteAllInDirectory(ResourceMgr.GetPathProvider().ListFileExtractDir);
                        Directory.Delete(ResourceMgr.GetPathProvider().ListFileExtractDir);
                    }

                    // Stores the built-in version under "EXTRACTED" only when the whole step has
                    // succeeded.
                    PlayerPrefs.SetInt("EXTRACTED", IGame.Instance().Data.BuildInVersion);
                    WrappedDataSDK.ExtractBuildInAssets(true, 0, null);
                }
            }
        }

        //合并只更新本地的uab和code文件列表到路径
        protected virtual bool MergeCodeList()
        {
            // Returns whether the local code list is usable afterwards. If there is no local list,
            // the extracted one is copied in when it exists, and the result is true even when
            // neither exists. If the local list cannot be loaded, it is replaced by the extracted
            // one, or the result is false when there is none. If both load, the extracted list is
            // merged with the local one and the result is saved over the local path. If the
            // extracted list fails to load, the result is false and the local file is left
            // unchanged.
            PathProvider pathProvider = ResourceMgr.GetPathProvider();
            string extractPath = Path.Combine(pathProvider.ListFileExtractDir, pathProvider.CodeListFileName);
            if (!File.Exists(pathProvider.CodeListPath))
            {
                if (File.Exists(extractPath))
                {
                    File.Copy(extractPath, pathProvider.CodeListPath, true);
                }

                return true;
            }

            CodeInfoFile localCodeInfoFile = new CodeInfoFile();
            if (!localCodeInfoFile.Load(pathProvider.CodeListPath))
            {
                if (File.Exists(extractPath))
                {
                    File.Copy(extractPath, pathProvider.CodeListPath, true);
                    return true;
                }

                return false;
            }

            UnityEngine.Debug.Log("Merge code list");

            CodeInfoFile extractCodeInfoFile = new CodeInfoFile();

            if (extractCodeInfoFile.Load(extractPath))
            {
                CodeInfoFile.Merge(extractCodeInfoFile, localCodeInfoFile).SaveAs(pathProvider.CodeListPath, null);
                return true;
            }

            return false;
        }



        //合并只更新本地的uab和code文件列表到路径
        protected virtual bool MergeUabList()
        {
            // Follows the same cases as MergeCodeList, applied to the uab list files.
            PathProvider pathProvider = ResourceMgr.GetPathProvider();
            string extractPath = Path.Combine(pathProvider.ListFileExtractDir, pathProvider.UabListFileName);
            if (!File.Exists(pathProvider.UabListPath))
            {
                if (File.Exists(extractPath))
                {
                    File.Copy(extractPath, pathProvider.UabListPath, true);
                }

                return true;
            }

            UabInfoFile localUabInfoFile = new UabInfoFile();
            if (!localUabInfoFile.Load(pathProvider.UabListPath))
            {
                if (File.Exists(extractPath))
                {
                    File.Copy(extractPath, pathProvider.UabListPath, true);
                    return true;
                }

                return false;
            }

            UnityEngine.Debug.Log("Merge uab list");

            UabInfoFile extractInfoFile = new UabInfoFile();

            if (extractInfoFile.Load(extractPath))
            {
                UabInfoFile.Merge(extractInfoFile, localUabInfoFile).SaveAs(pathProvider.UabListPath);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts the SDK, then polls once per frame until the SDK reports it is initialised. There
        /// is no timeout, so this step waits for as long as IsSdkInited stays false.
        /// </summary>
        protected virtual IEnumerator InitSdk()
        {
            _sdk.InitSdk();
            while (!_sdk.Data.IsSdkInited)
            {
                yield return null;
            }

            WrappedDataSDK.InitSdk();

            yield break;
        }

        //获取服务器信息  向服务器发送量个Hash表对应键值对信息
        protected virtual IEnumerator GetServerInfo()
        {
            // Posts the channel type, game version, platform enum number, built-in version and a
            // release flag as JSON to the entrance URL. Success needs both a successful request
            // and ParseServerInfo accepting the reply; otherwise ErrorState becomes
            // FailedToAccessEntrance.
            State = CLIENT_INIT_STATE.GetServerInfo;

            Hashtable jsonHash = new Hashtable
            {
                { "channeltype", _sdk.Data.ChannelType},
                { "version", IGame.Instance().Data.GameVersion.VersionString},
                { "os", ((int)UnityEngine.Application.platform).ToString()},
                { "pkg", IGame.Instance().Data.BuildInVersion},
                { "release", "true"}
            };
            string url = IGame.Instance().Data.EntranceUrl;
            string jsonStr = MiniJSON.jsonEncode(jsonHash);
            using (HttpRequest request = new HttpRequest(url, HttpRequest.RequestMethod.Post, jsonStr))
            {
                yield return request.Send();

                if (request.Success && IGame.Instance().ParseServerInfo(request.Text))
                {
                    WrappedDataSDK.GetServerInfo(true);
                }
                else
                {
                    ErrorState = CLIENT_INIT_ERROR_STATE.FailedToAccessEntrance;
                    WrappedDataSDK.GetServerInfo(false);
                }
            }
        }

        /// <summary>
        /// A failed request is reported to the SDK but does not set ErrorState, so Init continues
        /// without announcement content.
        /// </summary>
        protected virtual IEnumerator GetAnnouncement()
        {
            State = CLIENT_INIT_STATE.GetAnnouncement;
            using (HttpRequest request = new HttpRequest(IGame.Instance().Data.AnnouncementUrl, HttpRequest.RequestMethod.Get))
            {
                yield return request.Send();

                if (request.Success)
                {
                    IGame.Instance().Data.AnnouncementContent = request.Text;

                    WrappedDataSDK.GetAnnouncement(true);
                }
                else
                {
                    WrappedDataSDK.GetAnnouncement(false);
                }
            }
        }


        //检查app的版本（小版本）
        protected virtual IEnumerator CheckVersion()
        {
            // Compares the local GameVersion with the version text fetched from MajorVersionUrl.
            // If the local version is older, VersionOld is set only when the SDK asks for the
            // default upgrade dialog. If it is newer, the error is ZeroVersionInV when the
            // server's VersionCode is 0, and VersionNew otherwise. If the two are equal, no error
            // is set. A failed request gives FailedToAccessV.
            State = CLIENT_INIT_STATE.CheckVersion;

            string url = IGame.Instance().Data.MajorVersionUrl;

            UnityEngine.Debug.Log(string.Format("version uri: " + url));

            using (HttpRequest request = new HttpRequest(url, HttpRequest.RequestMethod.Get))
            {
                yield return request.Send();

                //当版本检查成功时，远程获取的设置的内部版本号 和本地的内部版本好进行比较，看大小
                if (request.Success)
                {
                    IGame.Instance().Data.ServerVersion = new GameVersion(request.Text);
                    UnityEngine.Debug.Log(string.Format("{0} -> {1}", IGame.Instance().Data.GameVersion, IGame.Instance().Data.ServerVersion));

                    if (IGame.Instance().Data.GameVersion < IGame.Instance().Data.ServerVersion)
                    {
                        if (_sdk.ShouldUseDefaultUpgradingDialog())
                            ErrorState = CLIENT_INIT_ERROR_STATE.VersionOld;
                    }
                    else if (IGame.Instance().Data.GameVersion > IGame.Instance().Data.ServerVersion)
                    {
                        if (IGame.Instance().Data.ServerVersion.VersionCode == 0)
                        {
                            ErrorState = CLIENT_INIT_ERROR_STATE.ZeroVersionInV;
                        }
                        else
                        {
                            ErrorState = CLIENT_INIT_ERROR_STATE.VersionNew;
                        }
                    }
                }
                else
                {
                    ErrorState = CLIENT_INIT_ERROR_STATE.FailedToAccessV;
                }
            }

            // The minor forced update is checked only when the major check passed. In that case
            // MinorVersionOld is set but the SDK still receives success, and Init then stops
            // because ErrorState is no longer None.
            if (ErrorState == CLIENT_INIT_ERROR_STATE.None)
            {
                if (IGame.Instance().Data.MinorForceVersionUpdate)
                {
                    UnityEngine.Debug.Log("Check Version Success, but need Minor Version Update");
                    ErrorState = CLIENT_INIT_ERROR_STATE.MinorVersionOld;
                }

                WrappedDataSDK.CheckVersion(true);
            }
            else
            {
                WrappedDataSDK.CheckVersion(false);
            }
        }


        //下载热表列表
        protected virtual IEnumerator DownloadHotBytesList()
        {
            // When UpdateUab is off, the list is marked as not updated and no downloader is
            // created. DownloadHotBytes also returns early in that case.
            State = CLIENT_INIT_STATE.DownloadUabList;

            if (!IGame.Instance().Data.UpdateUab)
            {
                ResourceMgr.BundleListUpdated = false;
                yield break;
            }
       
            // The order matters: first the code list, then the resource version, which
            // ShouldDownloadHotbytesList compares against, then the uab list, which is fetched
            // only when that check asks for it.
            _downloader = new HotBytesDownloader();
            yield return _downloader.DownloadCodeList();
            if (_downloader.Error != null)
            {
                ErrorState = _downloader.HotBytesError;
                WrappedDataSDK.DownloadListFile(false, ResourceMgr.GetPathProvider().CodeListFileName, (int) ErrorState);

                yield break;
            }

            yield return _downloader.DownloadResVersion();
            if (_downloader.Error != null)
            {
                ErrorState = _downloader.HotBytesError;
                WrappedDataSDK.DownloadListFile(false, ResourceMgr.GetPathProvider().ResVersionFileName, (int)ErrorState);

                yield break;
            }

            if (_downloader.ShouldDownloadHotbytesList())
            {
                if (_downloader.Error != null)
                {
                    ErrorState = _downloader.HotBytesError;
                    WrappedDataSDK.DownloadListFile(false, ResourceMgr.GetPathProvider().UabListFileName, (int)ErrorState);

                    yield break;
                }

                yield return _downloader.DownloadHotBytesList();

                if (_downloader.Error != null)
                {
                    ErrorState = _downloader.HotBytesError;
                    WrappedDataSDK.DownloadListFile(false, ResourceMgr.GetPathProvider().UabListFileName, (int) ErrorState);

                    yield break;
                }

                // This flag tells BuildRemoveAndDownloadList whether to compare the uab lists.
                // When it is false, only code files are considered.
                ResourceMgr.BundleListUpdated = true;
            }
            else
            {
                ResourceMgr.BundleListUpdated = false;
            }
            
           

            // Builds the remove and download lists, then copies the downloader's totals into the
            // progress struct for the UI.
            _downloader.BuildRemoveAndDownloadList();
            _downloadProgress.TotalDownloadableCount = _downloader.TotalDownloadableCount; 
            _downloadProgress.TotalDownloadableSize = _downloader.TotalDownloadableSize;
            _downloadProgress.DownloadedCount = _downloader.DownloadedCount;
            _downloadProgress.CurrentDownloadSize = _downloader.CurrentDownloadSize;

            // Confirmation is asked for only when something is left to download, the device is on
            // mobile data, and the game data enables the dialog.
            if (_downloadProgress.TotalDownloadableCount - _downloadProgress.DownloadedCount > 0
                && UnityEngine.Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
                && IGame.Instance().Data.ShowDownloadConfirmDialog)
            {
                IsAskingToConfirmDownload = true;
                while (IsAskingToConfirmDownload)
                {
                    yield return 0;
                }
            }

            WrappedDataSDK.DownloadListFile(true, ResourceMgr.GetPathProvider().UabListFileName, 0);
        }

        //下载热表文件
        protected virtual IEnumerator DownloadHotBytes()
        {
            // Depends on the downloader and lists that DownloadHotBytesList built. Removes
            // outdated files, starts the downloads in a separate coroutine, then polls it once per
            // frame and copies its counters into _downloadProgress.
            State = CLIENT_INIT_STATE.DownloadUab;

            if (!IGame.Instance().Data.UpdateUab)
            {
                yield break;
            }

            // Starting at 2 makes the first size report come after 4 MB.
            LastDownloadStep = 2;
            _downloader.RemoveOutdateHotBytes();

            IGame.Instance().StartCoroutine(_downloader.DownloadHotBytes());
            while (true)
            {
                _downloadProgress.DownloadedCount = _downloader.DownloadedCount;
                _downloadProgress.CurrentDownloadSize = _downloader.CurrentDownloadSize;

                // Example: with step 2 the limit is 4 MB (4,194,304 bytes). Once
                // CurrentDownloadSize goes past it, a report is sent and the step becomes 3,
                // giving 8 MB next. Only one step is added per frame, so a jump past several
                // milestones is caught up over the following frames.
                int currentDownloadStep = System.Convert.ToInt32(Math.Pow(2, LastDownloadStep));
                if (_downloadProgress.CurrentDownloadSize > (long)currentDownloadStep * 1024 * 1024)
                {
                    LastDownloadStep += 1;
                    WrappedDataSDK.DownloadingUabs(_downloadProgress.CurrentDownloadSize);
                }

                // The downloader has already logged the failed file and reported it to the SDK, so
                // only the state is copied here.
                if (_downloader.Error != null)
                {
                    ErrorState = _downloader.HotBytesError;
                    break;
                }

                if (_downloader.FinishAllDownloads)
                {
                    WrappedDataSDK.DownloadingUabs(_downloadProgress.CurrentDownloadSize);

                    break;
                }

                yield return null;
            }

            // IsSuccess is false after a break caused by an error, so success is reported only
            // when all downloads finished.
            if (_downloader.IsSuccess)
            {
                WrappedDataSDK.DownloadUabFiles(true, "", 0);
            }
        }

        /// <summary>
        /// Sets the state, then returns the system initializer's coroutine, which runs when the
        /// caller iterates it.
        /// </summary>
        protected virtual IEnumerator InitSystem()
        {
            State = CLIENT_INIT_STATE.InitSystem;
            return _systemInitializer.InitSystem();
        }

        /// <summary>
        /// Counts and byte totals for the download UI, filled from the HotBytesDownloader.
        /// </summary>
        public struct DownloadProgress
        {
            public int TotalDownloadableCount;

            public long TotalDownloadableSize;

            public int DownloadedCount;

            public long CurrentDownloadSize;
        }
    }
}
