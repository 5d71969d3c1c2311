/*
 * The platform the client runs as: its name is the folder of the content server's files for it.
 * Only device builds have other platforms' bundles, so everything else takes Android's.
 * Requests for the device's own screens (photo picker, web view, WeChat sharing) go to the platform
 * SDK by name; the device answers later through SdkCallback (OnNativeOS*), which hands the result to
 * the Lua function that waits for it. Without a native side nothing answers, and the callback waits.
 */
using LuaInterface;
using UnityEngine;

public static class Platform
{
    public static readonly string PLATFORM_NAME = Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android";

    private static LuaFunction s_avatarCallback;
    private static LuaFunction s_shareCallback;

    // The device picks a picture and saves it at path; the callback gets the device's result text.
    public static void TakeUserAvatar(string path, LuaFunction callback)
    {
        s_avatarCallback = callback;
        Game.Instance().GetSdk().CallSdkMethod("TakeUserAvatar", path);
    }

    // A web page in the device's view, with its cache folder and the page's extra data.
    public static void LoadWebView(string cacheDir, string extra)
    {
        Game.Instance().GetSdk().CallSdkMethod("LoadWebView", cacheDir, extra);
    }

    // Shares the picture at path on WeChat; userdata goes to the native side as it is.
    public static void WechatSharePicture(int userdata, string path, LuaFunction callback)
    {
        s_shareCallback = callback;
        Game.Instance().GetSdk().CallSdkMethod("WechatSharePicture", userdata, path);
    }

    public static void OnNativeOSTakeUserAvatarReturned(string result)
    {
        Answer(ref s_avatarCallback, result);
    }

    public static void OnNativeOSWechatShareReturned(int resultCode)
    {
        Answer(ref s_shareCallback, resultCode);
    }

    // No request on this side waits for a dialog's button or a recognition result: they are only logged.
    public static void ShowAlertCallback(int button)
    {
        Debug.Log("native alert closed with button " + button);
    }

    public static void OnNativeOSRecognizeReturned(string result)
    {
        Debug.Log("native recognition returned " + result);
    }

    // Each request is answered once.
    private static void Answer(ref LuaFunction callback, object result)
    {
        LuaFunction waiting = callback;
        callback = null;
        if (waiting != null)
        {
            waiting.Call(result);
        }
    }
}
