/*
 * Each public method here is a Lua-callable C function. It reads its arguments by Lua stack
 * position through ObjectTranslator.GetByType and calls into client singletons such as Game,
 * ScriptMgr, NetworkSystem, NetSystem, SYSLogin and the SDK object from Game.GetSdk. It then
 * pushes any results and returns how many values it pushed. Reg must run on a Lua state before
 * scripts can reach any of them, because it is where this class passes each one to
 * LuaStatic.addMember. The class holds no state: everything it reads or changes lives in those
 * singletons, in PlayerPrefs, in files under Application.persistentDataPath or in Unity globals
 * such as Time.timeScale. Most methods catch exceptions and pass them to translator.throwError,
 * while the ones without a try block let exceptions leave the callback.
 */
using Script.LuaArchived;
using AssetPipeline;
using VALSANEX;
using LuaInterface;
using Net;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Script
{
    /// <summary>
    /// Every export is marked MonoPInvokeCallback so ahead-of-time compiled builds can call the
    /// static method directly from native Lua code. A return value of N means the top N stack
    /// values are the Lua results, and 0 means the Lua caller sees no results, which reads as nil.
    /// </summary>
    static class GameLogicExport2Lua
    {
        /// <summary>
        /// Shared catch handler: gives the exception to translator.throwError for the Lua state L
        /// and returns 0, so a callback can end its catch block with return reportException(...).
        /// </summary>
        static private int reportException(ObjectTranslator trans, IntPtr L, Exception e)
        {
            trans.throwError(L, e);
            return 0;
        }

        /// <summary>
        /// Lua: CreateInstance(typeName). Looks up a public static method called Instance on the
        /// named type and pushes what it returns, which lets scripts reach singletons by type name.
        /// When the type has no such method, nothing is pushed and Lua gets nil.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int CreateInstance(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string typeName;
                translator.GetByType(L, 1,out typeName);
                // Type.GetType only resolves names from the calling assembly or mscorlib unless
                // the name is assembly-qualified. An unresolved name gives null, the next line
                // then throws, and the catch reports it.
                Type type = System.Type.GetType(typeName);
                // FlattenHierarchy makes a public static Instance inherited from a base class
                // visible, e.g. one declared on a generic singleton base. Several public static
                // overloads named Instance make GetMethod throw AmbiguousMatchException, which is
                // reported like any other failure.
                MethodInfo mInfo = type.GetMethod("Instance", (BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.Static));
                if (null != mInfo)
                {
                    // The null target and null argument array assume Instance is static and takes
                    // no parameters; a method with parameters makes Invoke throw
                    // TargetParameterCountException.
                    object retval = mInfo.Invoke(null, null);
                    translator.PushByType(L, retval);
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: GetUrlFromGameData(key). Pushes the string Game.Data.GetUrl returns for the key;
        /// what happens for an unknown key is decided by GameData.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetUrlFromGameData(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string key;
                translator.GetByType(L, 1, out key);
                string url = Game.Instance().Data.GetUrl(key);
                LuaDLL.lua_pushstring(L, url);
                return 1;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: SaveLocalFile(relativePath, text). Writes text to a file under
        /// Application.persistentDataPath, which LoadLocalFile reads back with the same relative
        /// path. Pushes nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SaveLocalFile(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string file;
                translator.GetByType(L, 1, out file);
                string data;
                translator.GetByType(L, 2, out data);
                // A nil path, or nil or empty text, skips the write, so SaveLocalFile(name, "")
                // leaves any existing file unchanged instead of truncating it.
                if (file != null && data != null && data.Length > 0)
                {
                    // The false append flag makes each save replace the whole file; the using
                    // block closes and flushes it before the method returns.
                    using (StreamWriter writer = new StreamWriter(Path.Combine(Application.persistentDataPath, file), false))
                    {
                        writer.Write(data);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

       	/// <summary>
       	/// Lua: LoadLocalFile(relativePath). Resolves the path the same way SaveLocalFile does and
       	/// pushes the whole file as one string.
       	/// </summary>
       	[MonoPInvokeCallback(typeof(LuaCSFunction))]
		static public int LoadLocalFile(IntPtr L)
		{
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string file;
                translator.GetByType(L, 1, out file);
                if (file != null)
                {
                    string destFile = Path.Combine(Application.persistentDataPath, file);
                    FileInfo fileInfo = new FileInfo(destFile);
                    if (fileInfo.Exists)
                    {
                        using (StreamReader reader = new StreamReader(destFile))
                        {
                            string data = reader.ReadToEnd();
                            LuaDLL.lua_pushstring(L, data);
                            return 1;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
			// Reached when the path is nil or the file does not exist, so Lua gets nil rather than
			// an error for both cases.
			return 0;
        }

        /// <summary>
        /// Lua: Enumeration(enumName). Resolves the type through UnityTools.GetType and fills the
        /// table that LuaStatic.NewTable creates for the type's short name, one entry per enum
        /// member. Nothing is returned on the stack.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
		static public int Enumeration(IntPtr L)
		{
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string enumName;
                translator.GetByType(L, 1,out enumName);
                Type enumType = UnityTools.GetType(enumName);
                if (enumType == null)
                    Debug.LogError(enumName);
                string[] enumNames = Enum.GetNames(enumType);
                Array enumValues = Enum.GetValues(enumType);

                // The table left on the stack top is fetched as a LuaTable reference and popped at
                // once, so the stack is back to its entry state while the entries are written
                // through the reference.
                LuaStatic.NewTable(L, enumType.Name);
                LuaTable tEnum = (LuaTable)translator.getObject(L, -1);
                LuaDLL.lua_pop(L, 1);

                for (int i = 0; i < enumNames.Length; i++)
                {
                    string name = enumNames[i];
                    // Values are stored as boxed enum objects, converted however the translator
                    // converts them, unlike EnumerationAsInt, which stores plain integers.
                    // GetNames and GetValues are both sorted by underlying value, so index i pairs
                    // each name with its own value.
                    tEnum[name] = enumValues.GetValue(i);
                }
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
			return 0;
		}

        /// <summary>
        /// Lua: EnumerationAsInt(enumName). Builds a table mapping each member name to its integer
        /// value and stores it as a Lua global named after the type. For example, an enum Dir { Up
        /// = 0, Down = 5 } leaves the global Dir = { Up = 0, Down = 5 }. Nothing is returned on the
        /// stack, and an unknown name only logs an error.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int EnumerationAsInt(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string enumName;
                translator.GetByType(L, 1, out enumName);
                Type enumType = UnityTools.GetType(enumName);
                if (enumType == null)
                {
                    Debug.LogError("Fail to find enum:" + enumName);
                    return 0;
                }
                string[] enumNames = Enum.GetNames(enumType);
                Array enumValues = Enum.GetValues(enumType);

                // The new table sits on top of the stack. In the loop each key and value are
                // pushed above it, so the table is at -3 when lua_rawset runs; rawset pops the
                // pair and leaves the table on top again.
                LuaDLL.lua_newtable(L);
                for (int i = 0; i < enumNames.Length; i++)
                {
                    string name = enumNames[i];
                    LuaDLL.lua_pushstring(L, name);
                    // Going through IConvertible handles any underlying integer type, but a long-
                    // or ulong-backed member outside the int range makes ToInt32 throw
                    // OverflowException, which the catch reports.
                    IConvertible c = (IConvertible)enumValues.GetValue(i);
                    LuaDLL.lua_pushinteger(L, c.ToInt32(null));
                    LuaDLL.lua_rawset(L, -3);
                }
                // Type.Name holds no namespace, so the split usually keeps the whole name.
                // lua_setglobal pops the table, which is why the method returns 0.
                string[] ss = enumType.Name.Split('.');
                LuaDLL.lua_setglobal(L, ss[ss.Length - 1]);
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        /// <summary>
        /// Lua: GetAppPath(). Pushes Application.dataPath, the application's data folder, which is
        /// a different folder from the persistentDataPath that SaveLocalFile and LoadLocalFile use.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int GetAppPath(IntPtr L)
        {
            LuaDLL.lua_pushstring(L, Application.dataPath);
            return 1;
        }

        /// <summary>
        /// Lua: LoadPrefab(path [, cache [, name]]). Loads a GameObject synchronously through
        /// ResourceMgr and pushes it. cache defaults to true when only the path is given, and a
        /// third argument renames the loaded object.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int LoadPrefab(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string path;
                translator.GetByType(L, 1,out path);
                bool cache;
                // lua_gettop is the argument count, so LoadPrefab("a") takes the else branch with
                // cache = true, while LoadPrefab("a", false) passes false through.
                if (LuaDLL.lua_gettop(L) >= 2)
                {
                    translator.GetByType(L, 2, out cache);
                }
                else
                {
                    cache = true;
                }
                GameObject obj = ResourceMgr.SyncLoadResource(path, true, cache);
                if (LuaDLL.lua_gettop(L) >= 3)
                {
                    string name;
                    translator.GetByType(L, 3, out name);
                    // A nil name or a failed load leaves the object name untouched rather than
                    // throwing.
                    if(name != null && obj != null)
                        obj.name = name;
                }
                // A failed load pushes nothing, so Lua receives nil instead of an error.
                if (obj != null)
                {
                    translator.PushByType(L, obj);
                    return 1;
                }
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        /// <summary>
        /// Lua: LoadFunctionalNPC(resource, x, y, z, yRot, scale, id, showDistance, parent,
        /// quality, shadow, collider, boxColliderSize). Creates an empty GameObject under parent
        /// and attaches a DynamicNPC carrying all thirteen settings, then pushes the new
        /// GameObject. This method loads no asset; the component only receives the resource name.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int LoadFunctionalNPC(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string npcResource;
                translator.GetByType(L, 1,out npcResource);
                float posX;
                translator.GetByType(L, 2,out posX);
                float posY;
                translator.GetByType(L, 3,out posY);
                float posZ;
                translator.GetByType(L, 4,out posZ);
                float yRot;
                translator.GetByType(L, 5,out yRot);
                float fScale;
                translator.GetByType(L, 6,out fScale);
                int id;
                translator.GetByType(L, 7,out id);
                float showDistance;
                translator.GetByType(L, 8,out showDistance);
                GameObject parentObject;
                translator.GetByType(L, 9, out parentObject);
                int qlevel;
                translator.GetByType(L, 10,out qlevel);
                int hasShadow;
                translator.GetByType(L, 11,out hasShadow);
                int hasCollider;
                translator.GetByType(L, 12, out hasCollider);
                string boxColliderSize;
                translator.GetByType(L, 13, out boxColliderSize);

                // The object is named with the decimal id, e.g. id 1203 gives a child called
                // "1203".
                GameObject obj = new GameObject(id.ToString());
                // parent must be a live GameObject; nil makes parentObject.transform throw a
                // NullReferenceException, which the catch reports.
                obj.transform.parent = parentObject.transform;
                // Setting position after parenting makes x, y, z world coordinates wherever the
                // parent sits, and the rotation turns only around the vertical axis.
                obj.transform.position = new Vector3(posX, posY, posZ);
                obj.transform.rotation = Quaternion.Euler(0, yRot, 0);
                DynamicNPC dynamicNPC = obj.AddComponent<DynamicNPC>();
                dynamicNPC.npcResource = npcResource;
                dynamicNPC.id = id;
                dynamicNPC.showDistance = showDistance;
                dynamicNPC.yRot = yRot;
                dynamicNPC.position = new Vector3(posX, posY, posZ);
                // The scale goes only to the component; this method leaves the transform's
                // localScale at its default.
                dynamicNPC.fScale = fScale;


                dynamicNPC.qualityLevel = qlevel;
                // Lua passes the two flags as integers, and any nonzero value, not just 1, turns a
                // flag on.
                dynamicNPC.hasFakeShadow = (hasShadow != 0);
                dynamicNPC.hasCollider = (hasCollider != 0);
                dynamicNPC.strBoxColliderSize = boxColliderSize;

                translator.PushByType(L, obj);
                return 1;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: LoadNonFunctionalNPC with seventeen positional arguments. The first nine match
        /// LoadFunctionalNPC, followed by patrol path resource, speed, offset, interval, animation
        /// name, quality, shadow and collider. It builds the same kind of named, positioned empty
        /// object but attaches a DynamicPatrolNPC, takes no box collider size, and pushes the new
        /// GameObject.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int LoadNonFunctionalNPC(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string npcResource;
                translator.GetByType(L, 1,out npcResource);
                float posX;
                translator.GetByType(L, 2,out posX);
                float posY;
                translator.GetByType(L, 3,out posY);
                float posZ;
                translator.GetByType(L, 4,out posZ);
                float yRot;
                translator.GetByType(L, 5,out yRot);
                float fScale;
                translator.GetByType(L, 6,out fScale);
                int id;
                translator.GetByType(L, 7,out id);
                float showDistance;
                translator.GetByType(L, 8,out showDistance);
                GameObject parentObject;
                translator.GetByType(L, 9,out parentObject);
                string npcPatrolPathResource;
                translator.GetByType(L, 10, out npcPatrolPathResource);
                float patrolSpeed;
                translator.GetByType(L, 11,out patrolSpeed);
                float patrolOffset;
                translator.GetByType(L, 12,out patrolOffset);
                float patrolInterval;
                translator.GetByType(L, 13,out patrolInterval);
                string patrolAnimation;
                translator.GetByType(L, 14, out patrolAnimation);
                int qlevel;
                translator.GetByType(L, 15,out qlevel);
                int hasShadow;
                translator.GetByType(L, 16,out hasShadow);
                int hasCollider;
                translator.GetByType(L, 17,out hasCollider);

                GameObject obj = new GameObject(id.ToString());
                obj.transform.parent = parentObject.transform;
                obj.transform.position = new Vector3(posX, posY, posZ);
                obj.transform.rotation = Quaternion.Euler(0, yRot, 0);

                // Only DynamicPatrolNPC is attached, so AddFunctionBoardToNPC and
                // RemoveFunctionBoardFromNPC, which look for DynamicNPC, do nothing on objects
                // made here.
                DynamicPatrolNPC dynamicPatrolNPC = obj.AddComponent<DynamicPatrolNPC>();
                dynamicPatrolNPC.npcResource = npcResource;
                dynamicPatrolNPC.showDistance = showDistance;
                dynamicPatrolNPC.id = id;
                dynamicPatrolNPC.yRot = yRot;
                dynamicPatrolNPC.position = new Vector3(posX, posY, posZ);
                dynamicPatrolNPC.fScale = fScale;
                dynamicPatrolNPC.npcPatrolPathResource = npcPatrolPathResource;
                dynamicPatrolNPC.patrolSpeed = patrolSpeed;
                dynamicPatrolNPC.patrolOffset = patrolOffset;
                dynamicPatrolNPC.patrolInterval = patrolInterval;
                dynamicPatrolNPC.patrolAnimation = patrolAnimation;
                dynamicPatrolNPC.qualityLevel = qlevel;
                dynamicPatrolNPC.hasFakeShadow = (hasShadow != 0);
                dynamicPatrolNPC.hasCollider = (hasCollider != 0);

                translator.PushByType(L, obj);
                return 1;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: AddFunctionBoardToNPC(npcObject, boardResource). Forwards to
        /// DynamicNPC.AddFunctionBoard. An object without a DynamicNPC is ignored, and a nil object
        /// throws inside the try and is reported.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int AddFunctionBoardToNPC(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject obj;
                translator.GetByType(L, 1, out obj);

                string strfunctionBoardResource;
                translator.GetByType(L, 2,out strfunctionBoardResource);

                DynamicNPC dynamicNPC = obj.GetComponent<DynamicNPC>();
                if (dynamicNPC != null)
                {
                    dynamicNPC.AddFunctionBoard(strfunctionBoardResource);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: AddMoveControl(obj, posX, posY, posZ, hitX, hitY, hitZ, speed, durationTime, time,
        /// uiName, stopType, autoSendQuit). Mind the order: Lua gives the position first, but
        /// SetData receives the hit point first and the position second.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int AddMoveControl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject obj;
                translator.GetByType(L, 1,out obj);

                float posX;
                translator.GetByType(L, 2,out posX);
                float posY;
                translator.GetByType(L, 3,out posY);
                float posZ;
                translator.GetByType(L, 4,out posZ);
                float hitX;
                translator.GetByType(L, 5,out hitX);
                float hitY;
                translator.GetByType(L, 6,out hitY);
                float hitZ;
                translator.GetByType(L, 7,out hitZ);
                float speed;
                translator.GetByType(L, 8,out speed);
                float durationTime;
                translator.GetByType(L, 9,out durationTime);
                float time;
                translator.GetByType(L, 10,out time);
                string uiName;
                translator.GetByType(L, 11, out uiName);
                int stopType;
                translator.GetByType(L, 12, out stopType);
                bool isAutoSendQuit;
                translator.GetByType(L, 13, out isAutoSendQuit);

                // An existing CP_MoveControl is reused, so calling again on the same object
                // replaces its data instead of stacking a second component.
                CP_MoveControl moveControl = obj.GetComponent<CP_MoveControl>();
                if (moveControl == null)
                {
                    moveControl = obj.AddComponent<CP_MoveControl>();
                }
                if (moveControl != null)
                {
                    moveControl.SetData(new Vector3(hitX, hitY, hitZ), new Vector3(posX, posY, posZ), speed, durationTime, time, uiName, stopType, isAutoSendQuit);
                }

                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: SetMoveControlState(obj, flag). Passes the flag unchanged to
        /// CP_MoveControl.SetStop; objects without the component are ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int SetMoveControlState(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject obj;
                translator.GetByType(L, 1,out obj);

                bool moving;
                translator.GetByType(L, 2,out moving);

                CP_MoveControl moveControl = obj.GetComponent<CP_MoveControl>();
                if (moveControl != null)
                {
                    moveControl.SetStop(moving);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: RemoveFunctionBoardFromNPC(npcObject). Counterpart of AddFunctionBoardToNPC, with
        /// the same handling of objects lacking DynamicNPC and of nil input.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int RemoveFunctionBoardFromNPC(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject obj;
                translator.GetByType(L, 1,out obj);

                DynamicNPC dynamicNPC = obj.GetComponent<DynamicNPC>();
                if (dynamicNPC != null)
                {
                    dynamicNPC.RemoveFunctionBoard();
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: Send(msgID [, bytes]). Sends one message through NetworkSystem, which is a
        /// different object from the NetSystem used by the battle-server functions.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int Send(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int msgID;
                translator.GetByType(L, 1,out msgID);
                // With only an id the payload stays null, e.g. Send(12) sends message 12 with null
                // data.
                byte[] data = null;
                if (LuaDLL.lua_gettop(L) >= 2)
                {
                    translator.GetByType(L, 2,out data);
                }
                // An id of 0 or below is dropped without an error or a log entry.
                if (msgID > 0)
                {
                    NetworkSystem.Instance().SendData(msgID, data);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: GC(). Forwards to ScriptMgr.GC; takes no arguments and pushes nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int GC(IntPtr L)
        {
            ScriptMgr.Instance().GC();
            return 0;
        }

        /// <summary>
        /// Lua: UnloadUnusedAssets(). Forwards to Game.UnloadUnusedResources with no try block
        /// around the call.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int UnloadUnusedAssets(IntPtr L)
        {
            Game.Instance().UnloadUnusedResources();
            return 0;
        }
        
        /// <summary>
        /// Lua: QuitGame(reason). Passes the integer reason as is to Game.RequestQuitGame. There is
        /// no try block, so a failure in reading the argument or in Game is not routed through
        /// reportException.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int QuitGame(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            int reason;
            translator.GetByType(L, 1,out reason);
            Game.Instance().RequestQuitGame(reason);
            return 0;
        }

        /// <summary>
        /// Lua: UpdateGame(forceLevel). Same shape as QuitGame, passing the level to
        /// Game.RequestUpdateGame.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int UpdateGame(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            int forceLevel;
            translator.GetByType(L, 1,out forceLevel);
            Game.Instance().RequestUpdateGame(forceLevel);
            return 0;
        }
        /// <summary>
        /// Lua: GetChannelType(). Pushes the SDK data's ChannelType as the translator converts it;
        /// GetClientDeviceInfo exposes the same value cast to int under iChannelType.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int GetChannelType(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            translator.PushByType(L, Game.Instance().GetSdk().Data.ChannelType);
            return 1;
        }

        /// <summary>
        /// Lua: GetZoneId(). Pushes the SDK data's ZoneId without a try block.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int GetZoneId(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            translator.PushByType(L, Game.Instance().GetSdk().Data.ZoneId);
            return 1;
        }

        /// <summary>
        /// Lua: OrderGoods(goodsID, price, goodsName, quantity, description, roleId [,
        /// useExtension]). Starts an SDK payment, and both paths receive the same six values in the
        /// same order.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int OrderGoods(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string goodsID;
                translator.GetByType(L, 1,out goodsID);
                double price;
                translator.GetByType(L, 2, out price);
                string goodsName;
                translator.GetByType(L, 3, out goodsName);
                int quantity;
                translator.GetByType(L, 4,out quantity);
                string description;
                translator.GetByType(L, 5, out description);
                String roleid;
                translator.GetByType(L, 6, out roleid);
                int isExpand = 0;//是否使用sdk的云支付界面
                if (LuaDLL.lua_gettop(L) >= 7)
                {
                    translator.GetByType(L, 7,out isExpand);
                }

                // A seventh argument above 0 routes the order through the generic CallSdkMethod
                // extension call. A value of 0 or below, or no seventh argument, uses the SDK's
                // own OrderGoods.
                if (isExpand > 0)
                {
                    Game.Instance().GetSdk().CallSdkMethod(SdkExtensionMethod.VALSANEXPay.ToString(), goodsID, price , goodsName, quantity, description, roleid);
                }
                else
                {
                    Game.Instance().GetSdk().OrderGoods(goodsID, price, goodsName, quantity, description, roleid);
                }

                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int SubmitPlayerInfo(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string roleId;
                translator.GetByType(L, 1,out roleId);
                string roleName;
                translator.GetByType(L, 2,out roleName);
                string roleLevel;
                translator.GetByType(L, 3,out roleLevel);
                string zoneid;
                translator.GetByType(L, 4,out zoneid);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: SubmitPlayerInfoForSDK(zone, zoneId, roleID, roleName, guild, guildID, createTime,
        /// offlineTime, onlineTime, levelupTime, vipLev, roleLev, gold, gameCash). Reads fourteen
        /// positional arguments, ten strings then four integers, and passes them in the same order
        /// to the SDK's SubmitPlayerInfo. Changing the order on either side breaks the mapping.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int SubmitPlayerInfoForSDK(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string zone;
                translator.GetByType(L, 1, out zone);
                string zoneId;
                translator.GetByType(L, 2,out zoneId);
                string roleID;
                translator.GetByType(L, 3,out roleID);
                string roleName;
                translator.GetByType(L, 4, out roleName);
                string guild;
                translator.GetByType(L, 5,out guild);
                string guildID;
                translator.GetByType(L, 6,out guildID);
                string createTime;
                translator.GetByType(L, 7,out createTime);
                string offlineTime;
                translator.GetByType(L, 8,out offlineTime);
                string onlineTime;
                translator.GetByType(L, 9,out onlineTime);
                string levelupTime;
                translator.GetByType(L, 10,out levelupTime);
                int vipLev;
                translator.GetByType(L, 11,out vipLev);
                int roleLev;
                translator.GetByType(L, 12,out roleLev);
                int gold;
                translator.GetByType(L, 13,out gold);
                int gameCash;
                translator.GetByType(L, 14,out gameCash);


                Game.Instance().GetSdk().SubmitPlayerInfo(zone, zoneId, roleID, roleName, guild, guildID, createTime, offlineTime, onlineTime, levelupTime, vipLev, roleLev, gold, gameCash);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int GamePayStatistics(IntPtr L)
        {
            return 0;
        }

        /// <summary>
        /// Lua: PrintError(message). Writes the message to the Unity error log with a "Lua:"
        /// prefix, e.g. PrintError("bad id") logs "Lua:bad id", while a nil message logs "Lua:
        /// Error".
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int PrintError(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string error;
                translator.GetByType(L, 1, out error);
                if (error != null)
                {
                    Debug.LogError("Lua:" + error);
                }
                else
                {
                    Debug.LogError("Lua: Error");
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: LoadScene(name [, immediate]). Asks Game to load the named scene, not immediately
        /// unless a second argument says so. Does nothing when Game.Instance() is null, and has no
        /// try block.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int LoadScene(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            if (Game.Instance() == null) return 0;
            string sceneName;
            translator.GetByType(L, 1, out sceneName);
            // The argument count picks the branch: one argument means immediate = false, two or
            // more read the flag, and zero arguments load nothing.
            int n = LuaDLL.lua_gettop(L);
            if (n == 1)
            {
                Game.Instance().LoadScene(sceneName, false);
            }
            else if (n > 1)
            {
                bool immediate = false;
                translator.GetByType(L, 2, out immediate);
                Game.Instance().LoadScene(sceneName, immediate);
            }
            return 0;
        }

        /// <summary>
        /// Lua: IsLoadingScene(). Pushes true while Game reports a scene load and otherwise pushes
        /// nothing. Lua then sees nil, which is falsy in an if test but is not equal to false.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int IsLoadingScene(IntPtr L)
        {
            if (Game.Instance().IsLoadingScene())
            {
                LuaDLL.lua_pushboolean(L, true);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Lua: GetStringLen(text). Pushes the .NET Length of the converted string, which counts
        /// UTF-16 code units rather than Lua bytes: a two-character CJK name gives 2 here, while #
        /// on its UTF-8 form gives 6. A nil argument makes Length throw, and the exception goes to
        /// throwError.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int GetStringLen(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string text;
                translator.GetByType(L, 1, out text);
                translator.PushByType(L, text.Length);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua: GetServerInfo(). Returns two values, the id from ConfigSystem's
        /// Account_GameServerID setting and the name SYSServerSystem gives for it, e.g. local id,
        /// name = GetServerInfo().
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetServerInfo(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            int serverID = VALSANEX.Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Account_GameServerID);
            translator.PushByType(L, serverID);
            string serverName = VALSANEX.Singleton<SYSServerSystem>.Instance().GetServerNameByID(serverID); 
            translator.PushByType(L, serverName);
            return 2;
        }

        /// <summary>
        /// Lua: GetServerNameByID(id). Pushes the server's name, or nil when SYSServerSystem
        /// returns null for the id.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetServerNameByID(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int id;
                // Index -1 is the top of the stack, so with extra arguments the last one is taken
                // as the id, e.g. GetServerNameByID(x, 7) looks up 7.
                translator.GetByType(L, -1, out id);
                string name = SYSServerSystem.Instance().GetServerNameByID(id);
                if (name == null)
                {
                    LuaDLL.lua_pushnil(L);
                }
                else
                {
                    translator.PushByType(L, name);
                }
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
            }
            return 0;
        }

        /// <summary>
        /// Lua: GetAnnouncementContent(). Pushes Game.Data.AnnouncementContent as stored; takes no
        /// arguments.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetAnnouncementContent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            translator.PushByType(L, Game.Instance().Data.AnnouncementContent);
            return 1;
        }

        /// <summary>
        /// Lua: GetLoadingPercent(). Pushes whatever Game.GetLoadingPercent returns at the moment
        /// of the call, without a try block.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetLoadingPercent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            translator.PushByType(L, Game.Instance().GetLoadingPercent());
            return 1;
        }

        /// <summary>
        /// Lua: ClearLoadingObject(). Forwards to Game.ClearLoadingObject with no arguments or
        /// results.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int ClearLoadingObject(IntPtr L)
        {
            Game.Instance().ClearLoadingObject();
            return 0;
        }

        /// <summary>
        /// Lua: ActivateSceneInitObject(). Forwards to Game.ActivateSceneInitObject with no
        /// arguments or results.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int ActivateSceneInitObject(IntPtr L)
        {
            Game.Instance().ActivateSceneInitObject();
            return 0;
        }

        /// <summary>
        /// Lua: GetLocalInfoInt(key). Reads an integer from PlayerPrefs and pushes 0 when the key
        /// is absent. The local-info functions below all share this one PlayerPrefs key space.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetLocalInfoInt(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string key;
                translator.GetByType(L, 1, out key);
                int value = PlayerPrefs.GetInt(key, 0);
                translator.PushByType(L, value);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
            }
            return 0;
        }
        /// <summary>
        /// Lua: HasLocalInfo(key). Pushes whether PlayerPrefs holds the key, which is the only way
        /// these exports offer to tell a stored 0 or empty string from an absent key.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int HasLocalInfo(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string key;
                translator.GetByType(L, 1, out key);
                bool ret = PlayerPrefs.HasKey(key);
                translator.PushByType(L, ret);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
            }
            return 0;
        }

        /// <summary>
        /// Lua: SetLocalInfoInt(key, value). Stores the integer under the key in PlayerPrefs and
        /// pushes nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int SetLocalInfoInt(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string key;
                translator.GetByType(L, 1, out key);
                int value;
                translator.GetByType(L, 2, out value);
                PlayerPrefs.SetInt(key, value);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
            }
            return 0;
        }

        /// <summary>
        /// Lua: GetLocalInfoBool(key). Reads the key as an integer, where any nonzero value means
        /// true.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetLocalInfoBool(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string key;
                translator.GetByType(L, 1, out key);
                // The default of 1 makes an absent key read as true, not false, e.g. on a fresh
                // install GetLocalInfoBool("music") returns true until something stores 0.
                bool value = (PlayerPrefs.GetInt(key, 1) != 0);
                translator.PushByType(L, value);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
            }
            return 0;
        }
        /// <summary>
        /// Lua: SetLocalInfoBool(key, flag). Stores 1 or 0, so the key is also readable with
        /// GetLocalInfoInt. Likewise, SetLocalInfoInt(key, 5) followed by GetLocalInfoBool(key)
        /// gives true.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int SetLocalInfoBool(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string key;
                translator.GetByType(L, 1, out key);
                bool value;
                translator.GetByType(L, 2, out value);
                PlayerPrefs.SetInt(key, value ? 1 : 0);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
            }
            return 0;
        }
        /// <summary>
        /// Lua: SetLocalInfoString(key, value). Stores the string in PlayerPrefs; read it back with
        /// GetLocalInfoString, since the int and bool readers read integer entries.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int SetLocalInfoString(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string key;
                translator.GetByType(L, 1, out key);
                string value;
                translator.GetByType(L, 2, out value);
                PlayerPrefs.SetString(key, value);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
            }
            return 0;
        }

        /// <summary>
        /// Lua: GetLocalInfoString(key). Pushes the stored string, or an empty string when the key
        /// is absent, so Lua cannot tell an absent key from a stored empty string without
        /// HasLocalInfo.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetLocalInfoString(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string key;
                translator.GetByType(L, 1, out key);
                string value = PlayerPrefs.GetString(key, string.Empty);
                translator.PushByType(L, value);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
            }
            return 0;
        }
        /// <summary>
        /// Lua: DeleteLocalInfo(key). Removes the key, after which the getters fall back to their
        /// defaults: 0 for int, true for bool and an empty string for string.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int DeleteLocalInfo(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string key;
                translator.GetByType(L, 1, out key);
                PlayerPrefs.DeleteKey(key);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
            }
            return 0;
        }

        /// <summary>
        /// Lua: GetClientDeviceInfo(). Returns one table of device, network, quality and SDK fields
        /// under fixed key names. It then merges in whatever key-value pairs the SDK's
        /// GetDeviceInfo extension returns as JSON. There is no try block, so an exception while
        /// building the table is not passed to throwError.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetClientDeviceInfo(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            string id = VALSANEX.Game.DataSDK.LocalId;
            // The SDK's local id is replaced by Unity's deviceUniqueIdentifier when it is null,
            // empty, "-1" or "0", and a warning is logged.
            if (string.IsNullOrEmpty(id) || id == "-1" || id == "0")
            {
                id = SystemInfo.deviceUniqueIdentifier;
                Debug.LogWarning("get null local id, use unity device unique identifier instead.");
            }

            // Each field below takes the same three steps: push the key, push the value, then
            // lua_rawset on index -3, which is the table beneath the pair. rawset pops both, so
            // the table stays on top for the final return 1.
            LuaDLL.lua_newtable(L);

            LuaDLL.lua_pushstring(L, "deviceUniqueIdentifier");
            LuaDLL.lua_pushstring(L, id);
            LuaDLL.lua_rawset(L, -3);

            // Numbers go in as Lua numbers and strings as strings, so scripts read iChannelType,
            // processorCount, supportedRenderTargetCount and systemMemorySize as numbers but
            // QualityLevel as a string such as "2".
            LuaDLL.lua_pushstring(L, "iChannelType");
            LuaDLL.lua_pushnumber(L, (int)Game.Instance().GetSdk().Data.ChannelType);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "deviceModel");
            LuaDLL.lua_pushstring(L, SystemInfo.deviceModel);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "deviceName");
            LuaDLL.lua_pushstring(L, SystemInfo.deviceName);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "operatingSystem");
            LuaDLL.lua_pushstring(L, SystemInfo.operatingSystem);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "processorCount");
            LuaDLL.lua_pushnumber(L, SystemInfo.processorCount);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "processorType");
            LuaDLL.lua_pushstring(L, SystemInfo.processorType);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "supportedRenderTargetCount");
            LuaDLL.lua_pushnumber(L, SystemInfo.supportedRenderTargetCount);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "systemMemorySize");
            LuaDLL.lua_pushnumber(L, SystemInfo.systemMemorySize);
            LuaDLL.lua_rawset(L, -3);

            // network holds the name of Unity's NetworkReachability value, e.g.
            // "ReachableViaLocalAreaNetwork" on Wi-Fi, whereas TestNetwork gives the same value as
            // an integer.
            LuaDLL.lua_pushstring(L, "network");
            LuaDLL.lua_pushstring(L, Application.internetReachability.ToString());
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "QualityLevel");
            LuaDLL.lua_pushstring(L, VALSANEX.Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Effect_Quality).ToString());
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "sdkuid");
            LuaDLL.lua_pushstring(L, string.IsNullOrEmpty(Game.Instance().GetSdk().Data.SdkUId) ? "unknown" : Game.Instance().GetSdk().Data.SdkUId);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "sdkuname");
            LuaDLL.lua_pushstring(L, string.IsNullOrEmpty(Game.Instance().GetSdk().Data.SdkUname) ? "unknown" : Game.Instance().GetSdk().Data.SdkUname);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "sdkipv4");
            LuaDLL.lua_pushstring(L, string.IsNullOrEmpty(Game.Instance().GetSdk().Data.SdkIpv4) ? "127.0.0.1" : Game.Instance().GetSdk().Data.SdkIpv4);
            LuaDLL.lua_rawset(L, -3);

            string tmpTex = Game.Instance().GetSdk().CallSdkMethodReturnString(SdkExtensionMethod.GetDeviceInfo.ToString());
            // A reply that does not decode to a Hashtable, such as null or a JSON array, leaves
            // only the fixed fields and logs the raw reply.
            Hashtable sdkhs = VALSANEX.MiniJSON.jsonDecode(tmpTex) as Hashtable;
            if (null != sdkhs)
            {
                // SDK entries are written after the fixed fields, so an SDK key with the same
                // name, e.g. deviceModel, replaces the value set above. Every SDK value is turned
                // into a string with ToString, so JSON numbers and booleans arrive in Lua as
                // strings.
                foreach (DictionaryEntry h in sdkhs)
                {
                    LuaDLL.lua_pushstring(L, h.Key.ToString());
                    LuaDLL.lua_pushstring(L, h.Value.ToString());
                    LuaDLL.lua_rawset(L, -3);
                }
            }
            else
            {
                UnityEngine.Debug.LogError("CallSdkMethodReturnString(SdkExtensionMethod.GetDeviceInfo.ToString() fail!!!|strDevicesInfo:" + tmpTex);
            }

            return 1;
        }

        /// <summary>
        /// Lua: ResetUserMac(). Sets the Account_MacID setting in ConfigSystem to an empty string;
        /// takes no arguments.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int ResetUserMac(IntPtr L)
        {
            VALSANEX.Singleton<ConfigSystem>.Instance().SetString(ConfigSystem.ConfigType.Account_MacID, string.Empty);
            return 0;
        }

        /// <summary>
        /// Lua: GetInputPosition(). Pushes Input.mousePosition, a Vector3 in screen pixels with the
        /// origin at the bottom-left and z = 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetInputPosition(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            translator.PushByType(L, Input.mousePosition);
            return 1;
        }
       
        /// <summary>
        /// Lua: GetMainCamera(). Pushes Camera.main, the first enabled camera tagged MainCamera, or
        /// nothing when there is none, so Lua gets nil.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetMainCamera(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            if (Camera.main != null)
            {
                translator.PushByType(L, Camera.main);
                return 1;
            }
            else
            {
                return 0;
            }
        }
    
        /// <summary>
        /// Lua: UploadLog(type, content). Passes an integer type and a text to the data SDK's
        /// SendGameBehaviour.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int UploadLog(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int uploadType = 0;
                translator.GetByType(L, 1, out uploadType);
                string content;
                translator.GetByType(L, 2, out content);
                VALSANEX.Game.WrappedDataSDK.SendGameBehaviour(uploadType, content);
                return 0;
            }
            catch
            {
                // Unlike the other exports, this one swallows any failure, including bad
                // arguments, without a log entry or a Lua error, so the caller cannot see that an
                // upload failed.
                return 0;
            }
        }

        /// <summary>
        /// Lua: SendSceneFadeInMsg(). Broadcasts MN_CITY_FADE_IN through MessageHelper to whatever
        /// listens for it; takes no arguments.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int SendSceneFadeInMsg(IntPtr L)
        {
            MessageHelper.Broadcast(MessageName.MN_CITY_FADE_IN);
            return 0;
        }

        /// <summary>
        /// Lua: IsUnityEditor(). Pushes Application.isEditor, which is true only when running
        /// inside the Unity Editor.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int IsUnityEditor(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            translator.PushByType(L, Application.isEditor);
            return 1;
        }

        /// <summary>
        /// Lua: GetLoginType(). Pushes SYSLogin's m_nLoginType as a Lua number.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetLoginType(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaDLL.lua_pushnumber(L, SYSLogin.Instance().m_nLoginType);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua: LoadIniConfig(file). Has UT_IniConfigSystem load the named file; the GetIniConfig
        /// functions below read from that same singleton.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int LoadIniConfig(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            string file;
            translator.GetByType(L, 1, out file);
            VALSANEX.UT_IniConfigSystem.Instance().Load(file);
            return 0;
        }

        /// <summary>
        /// Lua: GetIniConfigInt(section, key, default). Pushes the integer UT_IniConfigSystem
        /// finds, with the third argument passed as its default.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetIniConfigInt(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            string section;
            translator.GetByType(L, 1, out section);
            string key;
            translator.GetByType(L, 2, out key);
            int defaultValue;
            translator.GetByType(L, 3, out defaultValue);

            int res = VALSANEX.UT_IniConfigSystem.Instance().GetIntValue(section, key, defaultValue);
            translator.PushByType(L, res);
            return 1;
        }

        /// <summary>
        /// Lua: GetIniConfigStr(section, key). Pushes the string UT_IniConfigSystem.Get writes to
        /// its out parameter.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetIniConfigStr(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            string section;
            translator.GetByType(L, 1, out section);
            string key;
            translator.GetByType(L, 2, out key);

            string res = string.Empty;
            // Get must assign its out parameter, so the string.Empty initializer above never
            // reaches Lua; for an absent key, Lua gets whatever Get assigns.
            VALSANEX.UT_IniConfigSystem.Instance().Get(section, key, out res);
            translator.PushByType(L, res);
            return 1;
        }

        /// <summary>
        /// Lua: GetIniConfigFloat(section, key, default). Float counterpart of GetIniConfigInt,
        /// with the same argument order.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetIniConfigFloat(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            string section;
            translator.GetByType(L, 1, out section);
            string key;
            translator.GetByType(L, 2, out key);
            float defaultValue;
            translator.GetByType(L, 3, out defaultValue);

            float res = VALSANEX.UT_IniConfigSystem.Instance().GetFloatValue(section, key, defaultValue);
            translator.PushByType(L, res);
            return 1;
        }

        /// <summary>
        /// Lua: IsNameValid(name). Pushes true when the whole name consists of one or more allowed
        /// characters, and false otherwise; a nil name gives false.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int IsNameValid(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            string gname;
            translator.GetByType(L, 1,out gname);
            if (null != gname)
            {
                // Allowed characters are ASCII letters and digits, the underscore (written inside
                // the class between the ranges) and the listed Unicode ranges. ^, + and $ make the
                // test cover the whole string, so "Ab_12" passes, "" fails for having no
                // characters, and "a b" fails because of the space.
                Regex rg = new Regex(@"^[\u0800-\u9fff_\u0600-\u06ff_\u0e00-\u0e7f_\u3040-\u309f_\u1100-\u11ff_\uff10-\uff5a_a-zA-Z0-9]+$");
                Match ma = rg.Match(gname);
                if (ma.Success)
                {
                    LuaDLL.lua_pushboolean(L, true);
                    return 1;
                }
            }

            LuaDLL.lua_pushboolean(L, false);
            return 1;
        }

        /// <summary>
        /// Lua: PubCalcKojiRotateAngle(transform, x, y). Projects the point (x, y) onto the plane
        /// that passes through the transform's position and is perpendicular to its up vector. It
        /// then pushes the signed angle in degrees between the transform's forward vector and the
        /// direction to that point.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int PubCalcKojiRotateAngle(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            Transform transform;
            translator.GetByType(L, 1, out transform);
            float posX;
            translator.GetByType(L, 2, out posX);
            float posY;
            translator.GetByType(L, 3, out posY);

            Vector3 upVec = transform.up;
            // a is up · position, the plane constant; every point p on the plane satisfies up · p
            // = a.
            float a = upVec.x * transform.position.x + upVec.y * transform.position.y + upVec.z * transform.position.z;
            // Solves up.x*x + up.y*y + up.z*z = a for z, which requires up.z to be nonzero. For
            // example, with up = (0, 0, 1) and position (0, 0, 2), a = 2 and z = 2 for any x and
            // y.
            float posZ = (a - upVec.x * posX - upVec.y * posY) / upVec.z;
            Vector3 vec2 = new Vector3(posX, posY, posZ) - transform.position;
            // Vector3.Angle is unsigned, from 0 to 180, and the sign comes from the y of the cross
            // product. Continuing the example with forward = (1, 0, 0) and input (1, 1): vec2 =
            // (1, 1, 0) and the angle is 45. The cross product (0, 0, 1) has y = 0, so the result
            // stays +45.
            float angle = Vector3.Angle(transform.forward, vec2);
            if (Vector3.Cross(transform.forward, vec2).y < 0.0f)
            {
                angle = -angle;
            }

            translator.PushByType(L, angle);
            return 1;
        }

        /// <summary>
        /// Lua: WechatSharePicture(userdata, picturePath [, callback]). Forwards to
        /// Platform.WechatSharePicture; without a third argument the callback passed on is null.
        /// Has no try block.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int WechatSharePicture(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            int userdata;
            translator.GetByType(L, 1, out userdata);
            string picturePath;
            translator.GetByType(L, 2, out picturePath);
            LuaFunction func = null;
            if (LuaDLL.lua_gettop(L) >= 3)
                translator.GetByType(L, 3, out func);
            Platform.WechatSharePicture(userdata, picturePath,func);
            return 0;
        }

        /// <summary>
        /// Lua: WalkAlongPath(obj, splinePrefabPath, speed). Loads the path prefab without caching
        /// and adds a SplineAnimator to obj that uses the prefab's Spline, the given speed and
        /// Unity's PingPong wrap mode.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int WalkAlongPath(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L,1, out gameObject);
                string path;
                translator.GetByType(L, 2, out path);
                float speed;
                translator.GetByType(L, 3, out speed);

                GameObject go = ResourceMgr.SyncLoadResource(path, true, false);
                if (go != null)
                {
                    // A new SplineAnimator is added on every call, whereas AddMoveControl reuses
                    // its component; a failed load adds nothing.
                    SplineAnimator animator = gameObject.AddComponent<SplineAnimator>();
                    animator.speed = speed;
                    animator.wrapMode = WrapMode.PingPong;
                    animator.spline = go.GetComponent<Spline>();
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
        /// Lua: CalcMD5(path). Pushes the string Md5Sum.Calc returns for the argument; exceptions
        /// go to throwError and nothing is pushed.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int CalcMD5(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string path;
                translator.GetByType(L, 1, out path);
                string strMd5 = Md5Sum.Calc(path);
                LuaDLL.lua_pushstring(L, strMd5);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua: GetVideoUrl(). Pushes Game.Data.VideoUrl.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetVideoUrl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            try
            {
                string url = Game.Instance().Data.VideoUrl;
                LuaDLL.lua_pushstring(L, url);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Lua: LoadCSV(name). Pushes the bytes of name + ".csv", trying a RemoteCtrl debug source
        /// first, then a shared csv.uab bundle, then the bundle for the current language. Has no
        /// try block.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int LoadCSV(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            string path;
            translator.GetByType(L, 1, out path);

            byte[] bytes = null;
            if (RemoteCtrl.Instance != null)
            {
                // When RemoteCtrl exists and its LoadFromDebug returns data, that data is used;
                // only a null result falls through to the packaged bundles.
                bytes = RemoteCtrl.Instance.LoadFromDebug(path + ".csv");
            }

            if (bytes == null)
            {
                // load from package,or use laungage.if you want to update other language,you need update package
                if (System.IO.File.Exists(System.IO.Path.Combine(ResourceMgr.GetPathProvider().UabRootPath, "csv.uab")))
                {
                    // The shared bundle is used whenever the file csv.uab exists under the UAB
                    // root path, and the language bundles are then not consulted.
                    bytes = ResourceMgr.SyncLoadAssetFromTextBundle("csv.uab", path + ".csv");
                }
                else
                {
                    GameData data = Game.Instance().Data;
                    bytes = ResourceMgr.SyncLoadAssetFromTextBundle(string.Format("csv@{0}.uab",data.GetCurrentLanguage(true)), path + ".csv");
                }
            }

            translator.PushByType(L, bytes);
            return 1;
        }

        /// <summary>
        /// Lua: SetLuaInitProgress(progress). Stores the integer in Game.InitLuaProcess.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int SetLuaInitProgress(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            int progress;
            translator.GetByType(L, 1, out progress);
            Game.Instance().InitLuaProcess = progress;
            return 0;
        }

        /// <summary>
        /// Lua: GetClientInitErrorState(). Pushes the initializer's ErrorState as its integer
        /// value, the same numbering that LuaErrorHandler casts back.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int GetClientInitErrorState(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            translator.push(L, (int)Game.Instance().GetInitializer().ErrorState);
            return 1;
        }

        /// <summary>
        /// Lua: LuaErrorHandler(errorState, debugInfo). Casts the integer back to
        /// CLIENT_INIT_ERROR_STATE and passes it, with the text, to ScriptMgr.LuaErrorHandler. An
        /// integer that matches no enum member is still cast as is.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int LuaErrorHandler(IntPtr L)//ErrorState,debugInfo
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            int errorState;
            translator.GetByType(L, 1, out errorState);
            string debugInfo;
            translator.GetByType(L, 2, out debugInfo);

            ScriptMgr.Instance().LuaErrorHandler((VALSANEX.Game.CLIENT_INIT_ERROR_STATE)errorState, debugInfo);
            return 0;
        }

        /// <summary>
        /// Lua: ApplyChannelAward(). Forwards to Game.ApplyChannelAward.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int ApplyChannelAward(IntPtr L)
        {
            Game.Instance().ApplyChannelAward();
            return 0;
        }

        /// <summary>
        /// Lua: LoadProto(). Takes no arguments, always loads the same fixed asset synchronously
        /// from the pb.uab text bundle, and pushes its bytes.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        static public int LoadProto(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            //同步加载
            byte[] bytes = ResourceMgr.SyncLoadAssetFromTextBundle("pb.uab", "MG_Sanguo.bytes");
            translator.PushByType(L, bytes);
            return 1;
        }

        /// <summary>
        /// Lua: Login(loginType, isSdkLogin). Passes both values to SYSLogin.Login without a try
        /// block.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int Login(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            int loginType;
            translator.GetByType(L, 1,out loginType);
            bool is_sdk_login;
            translator.GetByType(L, 2, out is_sdk_login);
            SYSLogin.Instance().Login(loginType, is_sdk_login);
            return 0;
        }

        /// <summary>
        /// Lua: PostLogout(). Branches on the current scene name: outside "00Login" it hands off to
        /// Game.OnUserLogout, and inside that scene it resets the login screen in place.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int PostLogout(IntPtr L)
        {
            if (Game.Instance().GetCurScene() != "00Login")
            {
                Game.Instance().OnUserLogout();
            }
            else
            {
                // Steps inside the login scene, in order: broadcast the reload message, close
                // every Lua UI through the clear_ui Lua function, log out of SYSServerSystem, then
                // fetch the server info again.
                MessageHelper.Broadcast(MessageName.MN_RELOAD_LOGIN_VIEW);
                //关闭lua的所有ui
                ScriptMgr.Instance().CallLua("clear_ui");
                SYSServerSystem.Instance().Logout();
                Game.Instance().UpdateServerInfoAgain();
            }
            return 0;
        }
        

        /// <summary>
        /// Lua: Logout(). Calls only the SDK's Logout; the game-side steps are in PostLogout.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int Logout(IntPtr L)
        {
            Game.Instance().GetSdk().Logout();
            return 0;
        }

        /// <summary>
        /// Lua: SetDebugPlayerId(id). Stores the integer in Game.DebugPlayerId.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int SetDebugPlayerId(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            int playerId;
            translator.GetByType(L, 1, out playerId);
            Game.Instance().DebugPlayerId = playerId;

            return 0;
        }

        /// <summary>
        /// Lua: GetLanguage(). Pushes the current ELanguage as its member name; GetLocale pushes
        /// the same value as an integer.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int GetLanguage(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                ELanguage curLan = Game.Instance().Data.GetCurrentLanguage(true);
                LuaDLL.lua_pushstring(L, curLan.ToString());
                return 1;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: GetSystemLanguage(). Pushes the device language as Unity's SystemLanguage integer.
        /// That enum differs from ELanguage, so its numbers cannot be passed to SetLocale as they
        /// are.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int GetSystemLanguage(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                SystemLanguage oldLan = Application.systemLanguage; 
                LuaDLL.lua_pushnumber(L, (int)oldLan);
                return 1;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Lua: SetLuaInitOver(). Marks ScriptMgr as initialized first, then clears its error
        /// handler.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int SetLuaInitOver(IntPtr L)
        {
            ScriptMgr.Instance().initialized = true;
            ScriptMgr.Instance().ClearErrorHandler();
            return 0;
        }

        /// <summary>
        /// Lua: Switch2Lan(lang [, ip]). Starts Game.ReloadServerList as a coroutine on Game and
        /// returns at once, so the reload finishes in later frames. ip stays null when only the
        /// language is given.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int Switch2Lan(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            string lang;
            translator.GetByType(L, 1, out lang);
            string self_set_ip = null;
            if (LuaDLL.lua_gettop(L) >= 2)
            {
                translator.GetByType(L, 2, out self_set_ip);
            }
            Game.Instance().StartCoroutine(Game.Instance().ReloadServerList(lang, self_set_ip));
            return 0;
        }

        /// <summary>
        /// Lua: GetGameVersion(). Pushes the built-in version as text through ToString.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int GetGameVersion(IntPtr L)
        {
            LuaDLL.lua_pushstring(L, Game.Instance().Data.BuildInVersion.ToString());
            return 1;
        }
        /// <summary>
        /// Lua: GetResVersion(). Pushes the UAB resource version from Game.GetUabVersion as text.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int GetResVersion(IntPtr L)
        {
            LuaDLL.lua_pushstring(L, Game.Instance().GetUabVersion().ToString());
            return 1;
        }

        /// <summary>
        /// Lua: AddDungeonNPC(obj, id). Adds a new DungeonNPC to obj and sets its id; each call
        /// adds another component, and there is no try block.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int AddDungeonNPC(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            GameObject obj;
            translator.GetByType(L, 1, out obj);
            int id;
            translator.GetByType(L, 2, out id);
            DungeonNPC dungeonNPC = obj.AddComponent<DungeonNPC>();
            dungeonNPC.id = id;
            return 0;
        }

        /// <summary>
        /// Lua: GetRuntimeEnvironment(). Pushes Game.Data.RuntimeEnvironment, or nothing, which Lua
        /// reads as nil, when it is null or empty.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int GetRuntimeEnvironment(IntPtr L)
        {
            if (string.IsNullOrEmpty(Game.Instance().Data.RuntimeEnvironment))
            {
                return 0;
            }
            LuaDLL.lua_pushstring(L, Game.Instance().Data.RuntimeEnvironment);
            return 1;
        }

        /// <summary>
        /// Lua: OnPurchaseSuccess(invoice). Logs the invoice text, then passes it to the SDK's
        /// PurchaseSuccess extension method.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int OnPurchaseSuccess(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string invoice;
                translator.GetByType(L, 1, out invoice);
                Debug.Log(invoice);
                Game.Instance().GetSdk().CallSdkMethod(SdkExtensionMethod.PurchaseSuccess.ToString(), invoice);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        /// <summary>
        /// Lua: IsNetworkConnected(). Pushes NetworkSystem.Connected, the state of the object Send
        /// uses, not of the battle-server NetSystem.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int IsNetworkConnected(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                translator.push(L, NetworkSystem.Instance().Connected);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        /// <summary>
        /// Lua: TestNetwork(). Returns a table holding reachability as an integer and the legacy
        /// Network.player external IP, external port and local IP address. It also holds the
        /// results of Network.TestConnection and TestConnectionNAT as integers and the average ping
        /// to Network.player. The table is built with the same push, push, rawset(-3) steps as
        /// GetClientDeviceInfo.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int TestNetwork(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            LuaDLL.lua_newtable(L);

            LuaDLL.lua_pushstring(L, "internetReachability");
            LuaDLL.lua_pushnumber(L, (int)Application.internetReachability);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "externalIP");
            LuaDLL.lua_pushstring(L, Network.player.externalIP);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "externalPort");
            LuaDLL.lua_pushnumber(L, Network.player.externalPort);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "ipAddress");
            LuaDLL.lua_pushstring(L, Network.player.ipAddress);
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "TestConnection");
            LuaDLL.lua_pushnumber(L, (int)Network.TestConnection());
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "TestConnectionNAT");
            LuaDLL.lua_pushnumber(L, (int)Network.TestConnectionNAT());
            LuaDLL.lua_rawset(L, -3);

            LuaDLL.lua_pushstring(L, "GetAveragePing");
            LuaDLL.lua_pushnumber(L, Network.GetAveragePing(Network.player));
            LuaDLL.lua_rawset(L, -3);
            return 1;
        }

        /// <summary>
        /// Lua: OpenURL(url). Hands the URL to Application.OpenURL; nil and empty strings are
        /// ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int OpenURL(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            string url;
            translator.GetByType(L, 1, out url);
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
		static public int WebviewLoad(IntPtr L)
		{
			return 0;
        }
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		static public int WebviewOnClose(IntPtr L)
		{
			return 0;
		}
        /// <summary>
        /// Lua: ClearCachedAsset(). Forwards to ResourceMgr.ClearCachedLoadedAsset.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int ClearCachedAsset(IntPtr L)
        {
            VALSANEX.ResourceMgr.ClearCachedLoadedAsset();
            return 0;
        }

        /// <summary>
        /// Lua: GetAllLocale(). Returns one integer per supported language as separate values
        /// rather than a table, e.g. three languages give local a, b, c = GetAllLocale(). An empty
        /// list returns nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
		static public int GetAllLocale(IntPtr L)
		{
			List<ELanguage> LanguageList = Game.Instance().Data.SupportedLanguages;
			for (int i = 0; i < LanguageList.Count; i++)
			{
				LuaDLL.lua_pushinteger(L, (int)LanguageList[i]);
			}
			return LanguageList.Count;
		}

		/// <summary>
		/// Lua: GetLocale(). Pushes the current ELanguage as an integer, the form SetLocale
		/// accepts.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		
		static public int GetLocale(IntPtr L)
		{
            int language = (int)Game.Instance().Data.GetCurrentLanguage(true);
			LuaDLL.lua_pushinteger(L, language);
			return 1;
		}

		/// <summary>
		/// Lua: SetLocale(languageInt). Casts the integer to ELanguage without a range check and
		/// pushes the boolean that SetCurrentLanguage returns.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		static public int SetLocale(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			int language = 0;
			translator.GetByType(L , 1 , out language);
			bool ret = Game.Instance().Data.SetCurrentLanguage((ELanguage)language);
			LuaDLL.lua_pushboolean(L , ret);
			return 1;
		}

        /// <summary>
        /// Lua: SetTimeScale(scale). Sets Unity's global Time.timeScale, so 0 stops time-scaled
        /// updates and 2 runs them at double speed for every system, not only for Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int SetTimeScale(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            float scale;
            translator.GetByType(L, 1, out scale);
            Time.timeScale = scale;
            return 0;
        }

        /// <summary>
        /// Lua: ConnectBattleServer(protocol, ip, port, onSuccess, onFailure). Opens a NetSystem
        /// connection and passes the two Lua functions to NetSystem.Connect unchanged.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int ConnectBattleServer(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            string protocol;
            translator.GetByType(L, 1, out protocol);
            string ip;
            translator.GetByType(L, 2, out ip);
            int port;
            translator.GetByType(L, 3, out port);
            LuaFunction connectSuccFn;
            translator.GetByType(L, 4, out connectSuccFn);
            LuaFunction connectFailFn;
            translator.GetByType(L, 5, out connectFailFn);

            // The protocol string must be exactly "tcp" or "udp". Any other value, including
            // "TCP", returns without connecting, and neither callback is passed on.
            if (protocol == "tcp")
            {
                NetSystem.Instance().Connect(NetProtocol.Tcp, ip, port, connectSuccFn, connectFailFn);
            }
            else if (protocol == "udp")
            {
                NetSystem.Instance().Connect(NetProtocol.Udp, ip, port, connectSuccFn, connectFailFn);
            }

            return 0;
        }

        /// <summary>
        /// Lua: SendToBattleServer(msgID, bytes). Sends through NetSystem; unlike Send, it places
        /// no check on msgID and always reads the second argument.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int SendToBattleServer(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            int msgID;
            translator.GetByType(L, 1, out msgID);
            byte[] data;
            translator.GetByType(L, 2, out data);
            NetSystem.Instance().Send(msgID, data);
            return 0;
        }

        /// <summary>
        /// Lua: DisconnectBattleServer(). Calls NetSystem.Dispose on the battle connection; takes
        /// no arguments.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int DisconnectBattleServer(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            NetSystem.Instance().Dispose();
            return 0;
        }

        /// <summary>
        /// Wraps every export above in a LuaCSFunction delegate and passes it to
        /// LuaStatic.addMember for the Lua state L. This class hands no other method to
        /// LuaStatic.addMember, so a new export must be added to this list.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            //------------------- general method --------------
            LuaStatic.addMember(L, new LuaCSFunction(GetAppPath));
            LuaStatic.addMember(L, new LuaCSFunction(LoadPrefab));
            LuaStatic.addMember(L, new LuaCSFunction(LoadFunctionalNPC));
            LuaStatic.addMember(L, new LuaCSFunction(LoadNonFunctionalNPC));
            LuaStatic.addMember(L, new LuaCSFunction(AddFunctionBoardToNPC));
            LuaStatic.addMember(L, new LuaCSFunction(AddMoveControl));
            LuaStatic.addMember(L, new LuaCSFunction(SetMoveControlState));
            LuaStatic.addMember(L, new LuaCSFunction(RemoveFunctionBoardFromNPC));

            LuaStatic.addMember(L, new LuaCSFunction(Enumeration));
            LuaStatic.addMember(L, new LuaCSFunction(EnumerationAsInt));
            LuaStatic.addMember(L, new LuaCSFunction(CreateInstance));
            LuaStatic.addMember(L, new LuaCSFunction(GC));
            LuaStatic.addMember(L, new LuaCSFunction(UnloadUnusedAssets));
            LuaStatic.addMember(L, new LuaCSFunction(SaveLocalFile));
            LuaStatic.addMember(L, new LuaCSFunction(LoadLocalFile));
            LuaStatic.addMember(L, new LuaCSFunction(PrintError));
            LuaStatic.addMember(L, new LuaCSFunction(GetLoadingPercent));
            LuaStatic.addMember(L, new LuaCSFunction(ClearLoadingObject));
            LuaStatic.addMember(L, new LuaCSFunction(ActivateSceneInitObject));
            LuaStatic.addMember(L, new LuaCSFunction(GetLocalInfoInt));
            LuaStatic.addMember(L, new LuaCSFunction(HasLocalInfo));
            LuaStatic.addMember(L, new LuaCSFunction(SetLocalInfoInt));
            LuaStatic.addMember(L, new LuaCSFunction(SetLocalInfoBool));
            LuaStatic.addMember(L, new LuaCSFunction(GetLocalInfoBool));
            LuaStatic.addMember(L, new LuaCSFunction(SetLocalInfoString));
            LuaStatic.addMember(L, new LuaCSFunction(GetLocalInfoString));
            LuaStatic.addMember(L, new LuaCSFunction(DeleteLocalInfo));
            LuaStatic.addMember(L, new LuaCSFunction(LoadScene));
            LuaStatic.addMember(L, new LuaCSFunction(IsLoadingScene));
            LuaStatic.addMember(L, new LuaCSFunction(QuitGame));
            LuaStatic.addMember(L, new LuaCSFunction(UpdateGame));
            LuaStatic.addMember(L, new LuaCSFunction(GetZoneId));
            LuaStatic.addMember(L, new LuaCSFunction(OrderGoods));
            LuaStatic.addMember(L, new LuaCSFunction(GetChannelType));
            LuaStatic.addMember(L, new LuaCSFunction(SubmitPlayerInfo));
            LuaStatic.addMember(L, new LuaCSFunction(GamePayStatistics));
            LuaStatic.addMember(L, new LuaCSFunction(SubmitPlayerInfoForSDK));

            LuaStatic.addMember(L, new LuaCSFunction(Send));
            LuaStatic.addMember(L, new LuaCSFunction(GetStringLen));
            LuaStatic.addMember(L, new LuaCSFunction(GetServerInfo));
            LuaStatic.addMember(L, new LuaCSFunction(GetServerNameByID));
            LuaStatic.addMember(L, new LuaCSFunction(GetAnnouncementContent));
            LuaStatic.addMember(L, new LuaCSFunction(GetClientDeviceInfo));
            LuaStatic.addMember(L, new LuaCSFunction(ResetUserMac));
            LuaStatic.addMember(L, new LuaCSFunction(GetInputPosition));
            LuaStatic.addMember(L, new LuaCSFunction(UploadLog));
            LuaStatic.addMember(L, new LuaCSFunction(SendSceneFadeInMsg));
            LuaStatic.addMember(L, new LuaCSFunction(IsUnityEditor));
            LuaStatic.addMember(L, new LuaCSFunction(GetLoginType));
            LuaStatic.addMember(L, new LuaCSFunction(LoadIniConfig));
            LuaStatic.addMember(L, new LuaCSFunction(GetIniConfigInt));
            LuaStatic.addMember(L, new LuaCSFunction(GetIniConfigStr));
            LuaStatic.addMember(L, new LuaCSFunction(GetIniConfigFloat));
            LuaStatic.addMember(L, new LuaCSFunction(IsNameValid));
            LuaStatic.addMember(L, new LuaCSFunction(PubCalcKojiRotateAngle));
            LuaStatic.addMember(L, new LuaCSFunction(WechatSharePicture));
            LuaStatic.addMember(L, new LuaCSFunction(WalkAlongPath));
            LuaStatic.addMember(L, new LuaCSFunction(CalcMD5));
            LuaStatic.addMember(L, new LuaCSFunction(LoadCSV));
            LuaStatic.addMember(L, new LuaCSFunction(GetMainCamera));
            LuaStatic.addMember(L, new LuaCSFunction(ApplyChannelAward));
            LuaStatic.addMember(L, new LuaCSFunction(LoadProto));
            LuaStatic.addMember(L, new LuaCSFunction(SetLuaInitProgress));
            LuaStatic.addMember(L, new LuaCSFunction(GetClientInitErrorState));
            LuaStatic.addMember(L, new LuaCSFunction(LuaErrorHandler));

            LuaStatic.addMember(L, new LuaCSFunction(Login));
            LuaStatic.addMember(L, new LuaCSFunction(PostLogout));
            LuaStatic.addMember(L, new LuaCSFunction(Logout));
            LuaStatic.addMember(L, new LuaCSFunction(SetDebugPlayerId));
            LuaStatic.addMember(L, new LuaCSFunction(GetLanguage));
            LuaStatic.addMember(L, new LuaCSFunction(GetSystemLanguage));
            LuaStatic.addMember(L, new LuaCSFunction(SetLuaInitOver));
            LuaStatic.addMember(L, new LuaCSFunction(Switch2Lan));
            LuaStatic.addMember(L, new LuaCSFunction(AddDungeonNPC));
            LuaStatic.addMember(L, new LuaCSFunction(GetRuntimeEnvironment));
            LuaStatic.addMember(L, new LuaCSFunction(GetGameVersion));
            LuaStatic.addMember(L, new LuaCSFunction(GetResVersion));
            LuaStatic.addMember(L, new LuaCSFunction(GetVideoUrl));
            LuaStatic.addMember(L, new LuaCSFunction(OpenURL));

            LuaStatic.addMember(L, new LuaCSFunction(WebviewLoad));
            LuaStatic.addMember(L, new LuaCSFunction(WebviewOnClose));
            LuaStatic.addMember(L, new LuaCSFunction(OnPurchaseSuccess));
            LuaStatic.addMember(L, new LuaCSFunction(IsNetworkConnected));
            LuaStatic.addMember(L, new LuaCSFunction(TestNetwork));

            LuaStatic.addMember(L, new LuaCSFunction(ClearCachedAsset));

            LuaStatic.addMember(L, new LuaCSFunction(GetAllLocale));
            LuaStatic.addMember(L, new LuaCSFunction(GetLocale));
            LuaStatic.addMember(L, new LuaCSFunction(SetLocale));
            LuaStatic.addMember(L, new LuaCSFunction(GetUrlFromGameData));
            LuaStatic.addMember(L, new LuaCSFunction(SetTimeScale));

            LuaStatic.addMember(L, new LuaCSFunction(ConnectBattleServer));
            LuaStatic.addMember(L, new LuaCSFunction(SendToBattleServer));
            LuaStatic.addMember(L, new LuaCSFunction(DisconnectBattleServer));
        }
    }
}
