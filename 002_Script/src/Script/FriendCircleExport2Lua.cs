/*
 * Exposes a set of static functions to Lua. Each one reads its arguments by stack position through
 * the ObjectTranslator, does its work on the C# side, and returns how many values it pushed back
 * to Lua. The upload, download and request functions build an optional WWWForm and start a
 * WWWTransfer coroutine on the Game MonoBehaviour. They return before the transfer ends, handing
 * the Lua callback to that coroutine. The rest attach Lua callbacks to UI widget events or read
 * and write a UIPanel's clip region. Reg must run on a Lua state before any of these can be called
 * from scripts.
 */
using System;
using LuaInterface;
using UnityEngine;

namespace Script
{
    /// <summary>
    /// Static bridge with no fields, so the functions share nothing but the Lua state and
    /// Game.Instance() passed or looked up on each call.
    /// </summary>
    internal static class FriendCircleExport2Lua
    {
        /// <summary>
        /// The MonoPInvokeCallback attribute lets native Lua call this static method when code is
        /// compiled ahead of time. Lua arguments are (path, callback). When the callback is nil,
        /// nothing happens and no error is raised.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int ChangeAvatar(IntPtr L)
        {
            // The translator is fetched before the try block so the catch block can use it to
            // report errors.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string path;
                translator.GetByType(L, 1, out path);
                LuaFunction luaFunction;
                translator.GetByType(L, 2, out luaFunction);
                if (luaFunction != null)
                {
                    Platform.TakeUserAvatar(path, luaFunction);
                }
                return 0;
            }
            catch (Exception e)
            {
                // Any exception, including one from a wrong argument type, is handed to
                // throwError. The return after it only satisfies the int signature.
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetTargetTexture(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                var src = "file:///" + Application.persistentDataPath + "/image.png";
                LuaFunction luaFunction;
                translator.GetByType(L, 1, out luaFunction);
                // A coroutine needs a MonoBehaviour host, so Game.Instance() runs the transfer and
                // this call returns at once with no values.
                var wwwTransmit = new WWWTransfer();
                MonoBehaviour mono = Game.Instance();
                mono.StartCoroutine(wwwTransmit.Transfer(src, luaFunction, WWWTransfer.EAssetType.TEXTURE));
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua arguments are (bytes, playerID, msgID, callback). They are posted as a form to the
        /// configured UploadUrl, and the reply is handled as TEXT.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int UpLoadTexture(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string dest = Game.Instance().Data.UploadUrl;
                byte[] data;
                translator.GetByType(L, 1, out data);
                int playerID;
                translator.GetByType(L, 2, out playerID);
                int msgID;
                translator.GetByType(L, 3, out msgID);
                LuaFunction luaFunction;
                translator.GetByType(L, 4, out luaFunction);

                byte[] imageBytes = data;

                Debug.Log(dest);
                // Logs the size in whole kilobytes by integer division: 3000 bytes logs 2. A nil
                // byte array throws here, and that error goes to Lua.
                Debug.Log(imageBytes.LongLength/1024);

                // Only null counts as missing. An empty UploadUrl still starts a transfer, unlike
                // HttpRequest, which also rejects empty strings.
                if (dest != null)
                {
                    var f = new WWWForm();
                    f.AddBinaryData("img", imageBytes);
                    f.AddField("player_id", playerID);
                    f.AddField("msg_id", msgID);
                    var wwwTransmit = new WWWTransfer();
                    MonoBehaviour mono = Game.Instance();
                    mono.StartCoroutine(wwwTransmit.Transfer(dest, luaFunction, WWWTransfer.EAssetType.TEXT, f));
                }
                else
                {
                    // Without an upload URL, the callback gets the string "Failed" at once, inside
                    // this call, rather than later from a coroutine.
                    luaFunction.Call("Failed");
                }

                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua arguments are (url, callback). The URL is passed on unchecked and loaded as a
        /// TEXTURE asset.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int DownLoadTexture(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string src;
                translator.GetByType(L, 1, out src);
                LuaFunction luaFunction;
                translator.GetByType(L, 2, out luaFunction);
                var wwwTransmit = new WWWTransfer();
                MonoBehaviour mono = Game.Instance();
                mono.StartCoroutine(wwwTransmit.Transfer(src, luaFunction, WWWTransfer.EAssetType.TEXTURE));
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua arguments are (AudioClip, playerID, msgID, callback). The clip is compressed and
        /// posted to the same UploadUrl as images, under the same "img" field.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int UploadAudio(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string dest = Game.Instance().Data.UploadUrl;
                AudioClip data;
                translator.GetByType(L, 1, out data);
                // Compression runs before the URL check, so it still happens when UploadUrl is
                // null and the call ends in "Failed".
                var data2 = AudioCompressor.CompressAudioClip(data);
                int playerID;
                translator.GetByType(L, 2, out playerID);
                int msgID;
                translator.GetByType(L, 3, out msgID);
                LuaFunction luaFunction;
                translator.GetByType(L, 4, out luaFunction);


                if (dest != null)
                {
                    var f = new WWWForm();
                    f.AddBinaryData("img", data2);
                    f.AddField("player_id", playerID);
                    f.AddField("msg_id", msgID);
                    var wwwTransmit = new WWWTransfer();
                    MonoBehaviour mono = Game.Instance();
                    mono.StartCoroutine(wwwTransmit.Transfer(dest, luaFunction, WWWTransfer.EAssetType.TEXT, f));
                }
                else
                {
                    luaFunction.Call("Failed");
                }
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Reads no arguments and returns no values. Lua can call it, but it has no effect.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int ChangeAudio(IntPtr L)
        {
            return 0;
        }

        /// <summary>
        /// Same as ChangeAudio: no stack access, no effect, zero return values.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetTargetAudio(IntPtr L)
        {
            return 0;
        }

        /// <summary>
        /// Lua arguments are (url, callback). It differs from DownLoadTexture only in asking for
        /// the Binary asset type.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int DownLoadAudio(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string src;
                translator.GetByType(L, 1, out src);
                LuaFunction luaFunction;
                translator.GetByType(L, 2, out luaFunction);
                var wwwTransmit = new WWWTransfer();
                MonoBehaviour mono = Game.Instance();
                mono.StartCoroutine(wwwTransmit.Transfer(src, luaFunction, WWWTransfer.EAssetType.Binary));
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        /// <summary>
        /// Lua arguments are (playerInfo, md5Source, callback). The md5 field is the hash of the
        /// second argument, not of playerInfo, so Lua decides what gets signed.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int UpdatePlayer(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string playInfo;
                translator.GetByType(L, 1, out playInfo);
                string md5Src;
                translator.GetByType(L, 2, out md5Src);
                string outPutMd5 = Md5Sum.Calc(md5Src);
                LuaFunction luaFunction;
                translator.GetByType(L, 3, out luaFunction);
                // The form goes to SpaceUrl, not UploadUrl. A null SpaceUrl gives the immediate
                // "Failed" callback.
                string spaceUrl = Game.Instance().Data.SpaceUrl;
                Debug.Log(spaceUrl);
                if (spaceUrl != null)
                {
                    var f = new WWWForm();
                    f.AddField("player_info", playInfo);
                    f.AddField("md5", outPutMd5);
                    var wwwTransmit = new WWWTransfer();
                    MonoBehaviour mono = Game.Instance();
                    mono.StartCoroutine(wwwTransmit.Transfer(spaceUrl, luaFunction, WWWTransfer.EAssetType.TEXT, f));
                }
                else
                {
                    luaFunction.Call("Failed");
                }
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// The handler is attached to onFocus, so the Lua function gets the focus flag on both
        /// gaining and losing focus. Each call adds another handler and none is removed: calling
        /// this twice on one input runs the Lua function twice per event.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int ListenerForUIInput_OnDeselectEvent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction createdDelegate;
                UIInput uiInput;
                translator.GetByType(L, 1, out uiInput);
                translator.GetByType(L, 2, out createdDelegate);

                uiInput.onFocus += (isFocus =>
                                   {
                                       // The null check runs when the event fires, so a nil
                                       // callback leaves a handler that does nothing instead of
                                       // failing.
                                       if (createdDelegate != null)
                                       {
                                           createdDelegate.Call(isFocus);
                                       }
                                   });
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua arguments are (scrollView, callback). The direction value from onMove2Bounds is
        /// passed to Lua as-is. As with the focus listener, repeated calls stack handlers.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int ListenerForUIScrollView_OnMove2BoundsEvent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction createdDelegate;
                UIScrollView uiInput;
                translator.GetByType(L, 1, out uiInput);
                translator.GetByType(L, 2, out createdDelegate);

                uiInput.onMove2Bounds += (dir =>
                                         {
                                             if (createdDelegate != null)
                                             {
                                                 createdDelegate.Call(dir);
                                             }
                                         });
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua arguments are (panel, x, y, z, w). Any component given as -1 keeps its current
        /// value. For example, with a region of (0,0,400,300), passing (-1,-1,500,-1) sets
        /// (0,0,500,300). So no component can be set to exactly -1.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetScrollViewClipRegion(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIPanel scrollView;
                translator.GetByType(L, 1, out scrollView);
                // The current region is read before the new values are parsed, so the -1 fallbacks
                // below use the panel's values from the time of the call.
                Vector4 region = scrollView.baseClipRegion;
                float newx;
                translator.GetByType(L, 2, out newx);
                float newy;
                translator.GetByType(L, 3, out newy);
                float newz;
                translator.GetByType(L, 4, out newz);
                float neww;
                translator.GetByType(L, 5, out neww);

                newx = (newx == -1) ? region.x : newx;
                newy = (newy == -1) ? region.y : newy;
                newz = (newz == -1) ? region.z : newz;
                neww = (neww == -1) ? region.w : neww;
                scrollView.baseClipRegion = new Vector4(newx, newy, newz, neww);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua argument is the panel. The four pushes, in x, y, z, w order, reach Lua as four
        /// return values.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetScrollViewClipRegion(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIPanel scrollView;
                translator.GetByType(L, 1, out scrollView);
                Vector4 region = scrollView.baseClipRegion;
                translator.PushByType(L, region.x);
                translator.PushByType(L, region.y);
                translator.PushByType(L, region.z);
                translator.PushByType(L, region.w);

                // This count must match the number of PushByType calls above, or Lua would see the
                // wrong number of results.
                return 4;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua arguments are (panel, x, y). Both offset components are replaced, with no -1 keep
        /// rule as in SetScrollViewClipRegion.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetScrollViewClipOffset(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIPanel scrollView;
                
                translator.GetByType(L, 1, out scrollView);

                float clipOffsetX;
                translator.GetByType(L, 2, out clipOffsetX);
                float clipOffsetY;
                translator.GetByType(L, 3, out clipOffsetY);

                scrollView.clipOffset = new Vector2(clipOffsetX, clipOffsetY);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua arguments are (url, reqInfo, md5Source, callback, enableMD5). When enableMD5 is
        /// false, the md5 field is left out of the form altogether, and the third argument is still
        /// read but goes nowhere.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int HttpRequest(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string dest = string.Empty;
                translator.GetByType(L, 1, out dest);
                Debug.Log(dest);
                string data;
                translator.GetByType(L, 2, out data);
                Debug.Log(data);
                string md5Src;
                translator.GetByType(L, 3, out md5Src);
                Debug.Log(md5Src);
                // The raw source is the default, but it is only sent when enableMD5 is true, and
                // in that case it has already been replaced by the hash.
                string outPutMd5 = md5Src;
                LuaFunction luaFunction;
                translator.GetByType(L, 4, out luaFunction);

                bool enableMD5 = false;
                translator.GetByType(L, 5, out enableMD5);
                if (enableMD5)
                {
                    outPutMd5 = Md5Sum.Calc(md5Src);
                }

                // Null and empty URLs are both rejected here and get the immediate "Failed"
                // callback.
                if (!string.IsNullOrEmpty(dest))
                {
                    var f = new WWWForm();
                    f.AddField("req_info", data);
                    if (enableMD5)
                    {
                        f.AddField("md5", outPutMd5);
                    }
                    var wwwTransmit = new WWWTransfer();
                    MonoBehaviour mono = Game.Instance();
                    mono.StartCoroutine(wwwTransmit.Transfer(dest, luaFunction, WWWTransfer.EAssetType.TEXT, f));
                }
                else
                {
                    luaFunction.Call("Failed");
                }
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua arguments are (url, table, callback). Every key of the table becomes a form field,
        /// and its value is read as a string, so a table {a=1} posts field a with its string form.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int HttpRequestPost(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string dest = string.Empty;
                translator.GetByType(L, 1, out dest);
                Debug.Log(dest);
                LuaTable data;
                translator.GetByType(L, 2, out data);
                LuaFunction luaFunction;
                translator.GetByType(L, 3, out luaFunction);
                if (!string.IsNullOrEmpty(dest))
                {
                    var f = new WWWForm();
                    foreach (string key in data.Keys)
                    {
                        string value = data.GetStringValue(key);
                        f.AddField(key, value);
                    }
                    var wwwTransmit = new WWWTransfer();
                    MonoBehaviour mono = Game.Instance();
                    mono.StartCoroutine(wwwTransmit.Transfer(dest, luaFunction, WWWTransfer.EAssetType.TEXT, f));
                }
                else
                {
                    luaFunction.Call("Failed");
                }
                // The table reference is disposed on both branches once its fields have been
                // copied into the form. If an exception is thrown earlier, this line is skipped.
                data.Dispose();

                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

       /// <summary>
       /// Lua arguments are (url, callback). No form is built, and the reply is requested with
       /// asset type NONE.
       /// </summary>
       [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int HttpRequestGet(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string dest = string.Empty;
                translator.GetByType(L, 1, out dest);
                Debug.Log(dest);
                LuaFunction luaFunction;
                translator.GetByType(L, 2, out luaFunction);

                if (!string.IsNullOrEmpty(dest))
                {
                    var wwwTransmit = new WWWTransfer();
                    MonoBehaviour mono = Game.Instance();
                    mono.StartCoroutine(wwwTransmit.Transfer(dest, luaFunction, WWWTransfer.EAssetType.NONE));
                }
                else
                {
                    luaFunction.Call("Failed");
                }

                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Must be called on a Lua state before scripts use any of these functions. It registers
        /// every Lua-callable function in this class, 17 in all, including the two audio functions
        /// that have no effect.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, ChangeAvatar);
            LuaStatic.addMember(L, GetTargetTexture);
            LuaStatic.addMember(L, UpLoadTexture);
            LuaStatic.addMember(L, DownLoadTexture);
            LuaStatic.addMember(L, ChangeAudio);
            LuaStatic.addMember(L, GetTargetAudio);
            LuaStatic.addMember(L, UploadAudio);
            LuaStatic.addMember(L, DownLoadAudio);
            LuaStatic.addMember(L, ListenerForUIInput_OnDeselectEvent);
            LuaStatic.addMember(L, SetScrollViewClipRegion);
            LuaStatic.addMember(L, GetScrollViewClipRegion);
            LuaStatic.addMember(L, SetScrollViewClipOffset);
            LuaStatic.addMember(L, ListenerForUIScrollView_OnMove2BoundsEvent);
            LuaStatic.addMember(L, UpdatePlayer);
            LuaStatic.addMember(L, HttpRequest);
            LuaStatic.addMember(L, HttpRequestPost);
            LuaStatic.addMember(L, HttpRequestGet);
        }
    }
}
