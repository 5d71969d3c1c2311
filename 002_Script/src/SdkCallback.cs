/*
 * Receives native SDK callbacks as string arguments. It parses a JSON envelope of an integer code
 * plus a nested JSON string in "data", and treats code 0 as success. Results are written into the
 * Game SDK data, forwarded to Platform, sent to Lua, or saved for later.
 */
using System;
using UnityEngine;
using LuaInterface;
using VALSANEX;
using LitJson;

public class SdkCallback : MonoBehaviour
{
    public void OnWechatShareReturned(string resultCode)
    {
        Debug.Log(string.Format("SdkCallback - OnWechatShareReturned: resultCode={0}", resultCode));
        // Int32.Parse throws FormatException on a non-numeric result code.
        Platform.OnNativeOSWechatShareReturned(Int32.Parse(resultCode));
    }

    public void OnAlertDialogReturn(string msg)
    {
        Debug.Log(string.Format("SdkCallback - OnAlertDialogReturn: msg={0}", msg));
        Platform.ShowAlertCallback(Int32.Parse(msg));
    }

    public void OnTakeUserAvatarReturned(string result)
    {
        Debug.Log(string.Format("OnTakeUserAvatarReturned, result = {0}", result));
        Platform.OnNativeOSTakeUserAvatarReturned(result);
    }

    public void OnRecognizeReturned(string result)
    {
        Debug.Log(string.Format("OnRecognizeReturned, result = {0}", result));
        Platform.OnNativeOSRecognizeReturned(result);
    }

    public void OnSdkInitResult(string json)
    {
        Debug.Log(string.Format("SdkCallback - OnSdkInitResult: {0}", json));
        int code;
        string msg;
        JsonData objData;
        _ParseJsonData(json, out code, out msg, out objData);
        Debug.Log(string.Format("SdkCallback - OnSdkInitResult: code={0}, msg={1}", code, msg));

        if (code == 0)
        {
            Debug.Log("Init SDK succeeded.");
            // Only a zero code marks the SDK as initialised; any other code just logs an error.
            Game.Instance().GetSdk().Data.IsSdkInited = true;
        }
        else
        {
            Debug.LogError("Init SDK failed!");
        }
    }

    public void OnSdkLoginResult(string json)
    {
        Debug.Log(string.Format("SdkCallback - OnSdkLoginResult: {0}", json));
        int code;
        string msg;
        JsonData objData;
        _ParseJsonData(json, out code, out msg, out objData);
        Debug.Log(string.Format("SdkCallback - OnSdkLoginResult: code={0}, msg={1}", code, msg));

        if (code == 0)
        {
            Debug.Log("SDK login succeded.");
            // On success the nested data must carry uid and sid. Name, IPv4 and the new-user flag
            // get fixed values.
            string uid = (string)objData["uid"];
            string sid = (string)objData["sid"];
            Game.Instance().GetSdk().Data.IsSdkLogined = true;
            Game.Instance().GetSdk().Data.SdkUId = uid;
            Game.Instance().GetSdk().Data.SdkSessionId = sid;
            Game.Instance().GetSdk().Data.SdkUname = "unknown";
            Game.Instance().GetSdk().Data.SdkIpv4 = "127.0.0.1";
            Game.Instance().GetSdk().Data.SdkIsNewUser = "unknown";
        }
        else if (code == 1)
        {
            Debug.Log("Exit SDK login UI, back to game UI.");
        }
        else
        {
            Debug.LogError("SDK login failed!");
        }

        //数据统计
        VALSANEX.Game.WrappedDataSDK.SdkLogin(code == 0, VALSANEX.Singleton<SYSLogin>.Instance().LoginBeginTime);
    }

    public void OnSdkPlayerCenterShown(string json)
    {
        int code;
        string msg;
        JsonData objData;
        _ParseJsonData(json, out code, out msg, out objData);
        Debug.Log(string.Format("SdkCallback - OnSdkPlayerCenterShown: code={0}, msg={1}", code, msg));

        if (code == 0)
        {
            Debug.Log("Show SDK player center succeeded.");
        }
        else
        {
            Debug.LogError("Show SDK player center failed!");
        }
    }

    public void OnSdkOrderResult(string json)
    {
        int code;
        string msg;
        JsonData objData;
        _ParseJsonData(json, out code, out msg, out objData);
        Debug.Log(string.Format("SdkCallback - OnSdkOrderResult: code={0}, msg={1}", code, msg));

        if (code == 0)
        {
            Debug.Log("SDK order succeeded.");
        }
        else
        {
            Debug.LogError("SDK order failed!");
        }
    }

    public void OnSdkGetRemainingBalance(string json)
    {
        int code;
        string msg;
        JsonData objData;
        _ParseJsonData(json, out code, out msg, out objData);
        Debug.Log(string.Format("SdkCallback - OnSdkGetRemainingBalance: code={0}, msg={1}", code, msg));

        if (code == 0)
        {
            // The balance is read as a long and widened to float, so very large values lose
            // precision.
            float balance = (long)objData["balance"];
            Debug.Log("Remaining balance is " + balance.ToString());
        }
        else
        {
            Debug.Log("SDK doesn't support remaining balance!");
        }
    }

    public void OnSdkLogout(string json)
    {
        int code;
        string msg;
        JsonData objData;
        _ParseJsonData(json, out code, out msg, out objData);
        Debug.Log(string.Format("SdkCallback - OnSdkLogout: code={0}, msg={1}", code, msg));

        if (code == 0)
        {
            Debug.Log("SDK logout succeded.");

            // Game logout runs only for a zero code.
            Game.Instance().OnUserLogout();
        }
        else
        {
            Debug.LogError("SDK logout failed!");
        }
    }

    public void OnSdkExit(string json)
    {
        // When the SDK has its own exit flow, the app quits only on code 0 and stays open on any
        // other code. Without one, it quits immediately and the payload is not parsed.
        if(Game.Instance().GetSdk().HasExit())
        {
            int code;
            string msg;
            JsonData objData;
            _ParseJsonData(json, out code, out msg, out objData);
            Debug.Log(string.Format("SdkCallback - OnSdkExit: code={0}, msg={1}", code, msg));

            if (code == 0)
            {
                Application.Quit();
            }
            else
            {

            }
        }
        else
        {
            Application.Quit();
        }
    }

    public void OnDeepLinkClick(string json)
    {
        Debug.Log(string.Format("SdkCallback - OnDeepLinkClick: {0}", json));
        int code;
        string msg;
        JsonData objData;
        _ParseJsonData(json, out code, out msg, out objData);
        Debug.Log(string.Format("SdkCallback - OnDeepLinkClick: code={0}, msg={1}", code, msg));

        if(code == 0)
        {
                string page = (string)objData["page"];
                string para_id = (string)objData["id"];
            // The link is handled at once only when scripts are initialized and the SDK is logged
            // in. Otherwise it is stored in PlayerPrefs under "deeplink_info".
            if (VALSANEX.Singleton<ScriptMgr>.Instance().initialized && Game.Instance().GetSdk().IsLogined() == true)
            {
                // An empty id or "0" means a page-only link, so the id is left out.
                if (string.IsNullOrEmpty(para_id) || para_id == "0")
                {
                    VALSANEX.Singleton<ScriptMgr>.Instance().CallLua("call_deeplink", page);
                }
                else
                {
                    VALSANEX.Singleton<ScriptMgr>.Instance().CallLua("call_deeplink", page, para_id);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(para_id) || para_id == "0")
                {
                    PlayerPrefs.SetString("deeplink_info", page);
                }
                else
                {
                    // Stored as "page|id", for example "shop|12".
                    PlayerPrefs.SetString("deeplink_info", string.Format("{0}|{1}", page, para_id));
                }
            }
        }
    }

    /// <summary>
    /// The outer object's "data" is itself a JSON string that is parsed a second time, and msg is
    /// read from that inner object. For example,
    /// {"code":0,"data":"{\"msg\":\"ok\",\"uid\":\"u1\"}"} gives code 0, msg "ok", and data holding
    /// uid.
    /// </summary>
    private void _ParseJsonData(string json, out int code, out string msg, out JsonData data)
    {
        JsonData objData = JsonMapper.ToObject(json);
        code = (int)objData["code"];
        data = JsonMapper.ToObject((string)objData["data"]);
        msg = data != null ? (string)data["msg"] : string.Empty;
    }
}
