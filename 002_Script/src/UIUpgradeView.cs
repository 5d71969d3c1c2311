/*
 * Shows an update prompt whose button asks Game to start an update and whose picture comes from a
 * configured URL or a built-in fallback. Start validates the URL, which also stores the file name
 * used for the local cache. It then tries the cached file in persistent data and downloads only
 * when nothing loaded. Update switches to the built-in picture once a download has run over 1.5
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using VALSANEX;

public class UIUpgradeView : MonoBehaviour
{

    public UILabel ButtonLabel;
    public GameObject ButtonUpgrade;
    public UITexture UpgradeViewTexture;

    private string _fileName;
    private float  _startDownloadTime;
    private bool _isDownloading = false;
    private bool _displayedInternalView = false;

    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(ButtonUpgrade).onClick += OnUpgrade;

        if (IsLegalUrl(Game.Instance().Data.UpgradeViewUrl))
        {
            LoadExternalTexture();
        }
        else
        {
            UpgradeViewTexture.mainTexture = ResourceMgr.SyncLoadTexture("ForceBuildIn/Upgrade");
        }
    }

    void Update()
    {
        if (_displayedInternalView)
        {
            return;
        }
        // A failed request leaves _isDownloading true, so the fallback also appears 1.5 seconds
        // after a failure; _displayedInternalView makes this happen once.
        if ((Time.time - _startDownloadTime) > 1.5f && _isDownloading)
        {
            UpgradeViewTexture.mainTexture = ResourceMgr.SyncLoadTexture("ForceBuildIn/Upgrade");

            _displayedInternalView = true;
        }
    }

    public void SetLabel(string text)
    {
        ButtonLabel.text = text;
    }

    /// <summary>
    /// 开始升级
    /// </summary>
    /// <param name="go"></param>
    void OnUpgrade(GameObject go)
    {
        Game.Instance().RequestUpdateGame(0);
    }

    bool IsLegalUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("upgrade url not set.");
            return false;
        }
        int lastSlash = url.LastIndexOf("/");
        if (lastSlash < 0)
        {
            Debug.LogError("illegal upgrade url: " + url);
            return false;
        }

        _fileName = url.Substring(lastSlash + 1);
        return true;
    }

    void LoadExternalTexture()
    {
        LoadFromLocal();
        if (UpgradeViewTexture.mainTexture == null)
        {
            StartCoroutine(DownloadAndLoad());
        }
    }

    void LoadFromLocal()
    {
        string localFilePath = Path.Combine(Application.persistentDataPath, _fileName);
        if (!File.Exists(localFilePath))
        {
            return;
        }

        byte[] bytes = File.ReadAllBytes(localFilePath);
        LoadFromBytes(bytes);
        Debug.Log("load from local.");
    }

    void LoadFromBytes(byte[] bytes)
    {
        // LoadImage resizes the 1x1 placeholder to the decoded image; on undecodable bytes
        // mainTexture stays as it was.
        Texture2D tex = new Texture2D(1, 1);
        if(tex.LoadImage(bytes))
        {
            UpgradeViewTexture.mainTexture = tex;
        }
    }
    IEnumerator DownloadAndLoad()
    {
        using (var request = new HttpRequest(Game.Instance().Data.UpgradeViewUrl, HttpRequest.RequestMethod.GET, null))
        {
            _startDownloadTime = Time.time;
            _isDownloading = true;

            yield return request.Send();
            if (request.Success)
            {
                _isDownloading = false;

                byte[] bytes = request.Data;
                // If the fallback is already showing, the picture is only cached for the next time
                // the view opens.
                if (UpgradeViewTexture.mainTexture == null)
                {
                    LoadFromBytes(bytes);
                }
                // FileMode.Create overwrites an earlier cached copy of the same name.
                using (FileStream stream = new FileStream(Path.Combine(Application.persistentDataPath, _fileName), FileMode.Create))
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                Debug.Log("download new.");
            }
        }
    }
}
