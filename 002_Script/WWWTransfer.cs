/*
 * One HTTP exchange for Lua (FriendCircleExport2Lua): Transfer runs as a coroutine, GETs the url (or
 * POSTs the form) and hands the Lua callback what came back, read as the asked kind: the texture, the
 * text (also for NONE, a plain GET) or the bytes, with the error text as the second value (nil when
 * it worked).
 */
using System.Collections;
using LuaInterface;
using UnityEngine;

public class WWWTransfer
{
    public enum EAssetType
    {
        TEXTURE,
        TEXT,
        Binary,
        NONE,
    }

    public IEnumerator Transfer(string url, LuaFunction callback, EAssetType type, WWWForm form = null)
    {
        WWW www = form == null ? new WWW(url) : new WWW(url, form);
        yield return www;

        object result = null;
        if (string.IsNullOrEmpty(www.error))
        {
            switch (type)
            {
                case EAssetType.TEXTURE:
                    result = www.texture;
                    break;
                case EAssetType.TEXT:
                case EAssetType.NONE:
                    result = www.text;
                    break;
                case EAssetType.Binary:
                    result = www.bytes;
                    break;
            }
        }
        else
        {
            Debug.LogWarning("WWWTransfer " + url + ": " + www.error);
        }
        if (callback != null)
        {
            callback.Call(result, www.error);
        }
        www.Dispose();
    }
}
