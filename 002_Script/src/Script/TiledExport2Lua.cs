/*
 * Exposes a tiled map manager to Lua as static callbacks that become callable from a Lua state
 * once Reg has added them. Each callback reads its arguments from the Lua stack by position
 * through ObjectTranslator.GetByType and hands them to the TiledManager singleton or its static
 * fields. It then pushes any results back onto the stack and returns how many values it pushed. If
 * a call fails inside its try block, the exception goes to translator.throwError and the callback
 * returns 0. Shared state lives in TiledManager, not here: SetTileManager starts or finishes and
 * releases the instance that the other callbacks reach through Instance().
 */
using System;
using VALSANEX;
using UnityEngine;
using LuaInterface;
using TiledMap;

namespace Script
{
    /// <summary>
    /// Holds no fields of its own. Every callback looks up the translator for the state pointer it
    /// receives, so the same methods serve any Lua state that Reg was run on.
    /// </summary>
    static class TiledExport2Lua
    {

        //Tiled Manager
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetTileManager(IntPtr L)
        {
            // Takes one boolean at stack slot 1: true starts the manager, false finishes it and
            // then releases it. Nothing is returned to Lua. Finish runs on the live instance
            // before Release, so shutdown work is done while the instance still exists.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                bool isOpen;
                translator.GetByType(L, 1, out isOpen);
                if (isOpen)
                {
                    TiledManager.Instance().Start(true);
                }
                else
                {
                    TiledManager.Instance().Finish();
                    TiledManager.Release();
                }
                return 0;
            }
            catch (System.Exception e)
            {
                // The exception is handed to the translator for reporting on the Lua side rather
                // than being left to escape the callback. The return after it keeps the method's
                // signature satisfied.
                translator.throwError(L, e);
                return 0;
            }
        }

        //设置Tiled使用的回传系统和方法
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetTiledCallback(IntPtr L)
        {
            // Reads two strings, at slots 1 and 2, and stores them in static fields of
            // TiledManager. Because these fields are static, they are shared by every caller, and
            // the last call wins.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string CallbackSystem;
                translator.GetByType(L, 1, out CallbackSystem);
                string CallbackFunction;
                translator.GetByType(L, 2, out CallbackFunction);
                TiledManager.s_callbackSystem = CallbackSystem;
                TiledManager.s_callbackFunction = CallbackFunction;
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Stores the Lua function at slot 1 as the single static click handler on TiledManager.
        /// Calling it again replaces the earlier handler instead of adding a second one.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetUserPropClickFunc(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction func;
                translator.GetByType(L, 1, out func);
                TiledManager.S_OnClickFunc = func;
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Uses neither the translator nor a try block because it reads no arguments and cannot
        /// fail on conversion. It clears the stored click handler and returns nothing, and calling
        /// it when no handler is set does nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int ReleaseUserPropClickFunc(IntPtr L)
        {
            if (TiledManager.S_OnClickFunc != null)
            {
                TiledManager.S_OnClickFunc = null;
            }
            return 0;
        }



        //TiledManager 操作调用

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int LoadTileScene(IntPtr L)
        {
            // Reads four strings from slots 1 to 4 and packs them into an array in that fixed
            // order. The receiving LoadTileScene reads them by array position, so reordering
            // either side changes which string is used as which.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string sceneRes;
                translator.GetByType(L, 1, out sceneRes);
                string MockRes;
                translator.GetByType(L, 2, out MockRes);
                string pbresRes;
                translator.GetByType(L, 3, out pbresRes);
                string resConfigID;
                translator.GetByType(L, 4, out resConfigID);
                string[] datas = new string[4];
                datas[0] = sceneRes;
                datas[1] = MockRes;
                datas[2] = pbresRes;
                datas[3] = resConfigID;
                TiledManager.Instance().LoadTileScene(datas);
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Reads no arguments and returns nothing. Each call runs one Update on the manager, and
        /// nothing in this class schedules those calls, so the timing is up to the Lua caller.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int UpdateTileScene(IntPtr L)
        {
            TiledManager.Instance().Update();
            return 0;
        }


        /// <summary>
        /// Takes a world position and an item size code and converts the position to tile indices.
        /// It then asks whether the area at those indices is occupied and pushes three values. For
        /// example, if the position maps to index_x 5 and index_y 7, Lua receives the boolean, then
        /// 10, then 14.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int IsPositionOccupied(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                float posx;
                translator.GetByType(L, 1, out posx);
                float posy;
                translator.GetByType(L, 2, out posy);
                int itemSizeType;
                translator.GetByType(L, 3, out itemSizeType);
                int index_x;
                int index_y;
                // The size code is cast straight to eTiledItemSize without a range check, so the
                // caller must send a value the enum defines.
                TiledManager.PostionToTileIndex(posx, posy, out index_x, out index_y);
                var bIsPostionOccupied = TiledManager.Instance().IsAreaOccupied(index_x, index_y, (eTiledItemSize)itemSizeType, 0ul);
                LuaDLL.lua_pushboolean(L, bIsPostionOccupied);
                // The indices are doubled before being pushed, so what Lua gets back is twice the
                // tile index that IsAreaOccupied was called with.
                LuaDLL.lua_pushnumber(L, index_x * 2f);
                LuaDLL.lua_pushnumber(L, index_y * 2f);
                return 3;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Unlike IsPositionOccupied, this takes tile indices directly and returns only the
        /// boolean, with no converted coordinates. Both callbacks pass the same fixed id in the
        /// fourth argument.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int IsAreaOccupied(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int index_x;
                translator.GetByType(L, 1, out index_x);
                int index_y;
                translator.GetByType(L, 2, out index_y);
                int itemSizeType;
                translator.GetByType(L, 3, out itemSizeType);
                var bIsPostionOccupied = TiledManager.Instance().IsAreaOccupied(index_x, index_y, (eTiledItemSize)itemSizeType, 0ul);
                LuaDLL.lua_pushboolean(L, bIsPostionOccupied);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// The prop id is read first at slot 1, followed by the indices and the size code. This
        /// argument order differs from IsAreaOccupied, where the indices come first. The id is
        /// passed on to IsAreaOccupiedByUserProp so the manager can take that prop into account.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int IsAreaOccupiedByUserProp(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                ulong id;
                translator.GetByType(L, 1, out id);
                int index_x;
                translator.GetByType(L, 2, out index_x);
                int index_y;
                translator.GetByType(L, 3, out index_y);
                int itemSizeType;
                translator.GetByType(L, 4, out itemSizeType);
                bool bIsPostionOccupied = TiledManager.Instance().IsAreaOccupiedByUserProp(index_x, index_y, (eTiledItemSize)itemSizeType, id);
                LuaDLL.lua_pushboolean(L, bIsPostionOccupied);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        //考虑到有一些其他情况，增加的为了服务器计算的处理
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int IsPositionOccupiedByUserProp(IntPtr L)
        {
            // This is the position-based form of IsAreaOccupiedByUserProp: it reads the id at slot
            // 1, then x, y and size. It converts the position with PostionToTileIndex and returns
            // the boolean plus both indices doubled, matching IsPositionOccupied. For example,
            // index 3, 4 comes back as 6, 8.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                ulong id;
                translator.GetByType(L, 1, out id);
                float posx;
                translator.GetByType(L, 2, out posx);
                float posy;
                translator.GetByType(L, 3, out posy);
                int itemSizeType;
                translator.GetByType(L, 4, out itemSizeType);
                int index_x;
                int index_y;
                TiledManager.PostionToTileIndex(posx, posy, out index_x, out index_y);
                bool bIsPostionOccupied = TiledManager.Instance().IsAreaOccupiedByUserProp(index_x, index_y, (eTiledItemSize)itemSizeType, id);
                LuaDLL.lua_pushboolean(L, bIsPostionOccupied);
                LuaDLL.lua_pushnumber(L, index_x * 2f);
                LuaDLL.lua_pushnumber(L, index_y * 2f);
                return 3;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Returns the prop's GameObject as a single value, or no value at all when the manager
        /// gives back null. With zero results, a Lua call site that expects one value sees nil.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetUserPropGameObject(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                ulong id;
                translator.GetByType(L, 1, out id);
                GameObject obj = TiledManager.Instance().GetUserPropObj(id);
                if (obj == null)
                {
                    return 0;
                }
                translator.PushByType(L, obj);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Pushes only the x and z components of the prop's position, in that order, and drops y.
        /// Lua therefore gets a ground-plane pair, for example (12.5, 30) from (12.5, 0, 30).
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetUserPropPosition(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                ulong id;
                translator.GetByType(L, 1, out id);
                Vector3 pos = TiledManager.Instance().GetUserPropObjPosition(id);
                LuaDLL.lua_pushnumber(L, pos.x);
                LuaDLL.lua_pushnumber(L, pos.z);
                return 2;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Reads the prop id and returns the manager's visibility flag for it as one boolean.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int IsUserPropVisible(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                ulong id;
                translator.GetByType(L, 1, out id);
                bool ret = TiledManager.Instance().IsUserPropVisible(id);
                LuaDLL.lua_pushboolean(L, ret);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        //添加删除UserProp
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int RemoveUserProps(IntPtr L)
        {
            // Takes one id and passes it to the manager's removal call. Nothing is returned, so
            // Lua cannot tell from this call whether a prop with that id existed.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                ulong id;
                translator.GetByType(L, 1, out id);
                TiledManager.Instance().RemoveUserProps(id);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Reads no arguments and takes no translator. It calls Refresh on the manager and returns
        /// nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int RefreshTiledMap(IntPtr L)
        {
            TiledManager.Instance().Refresh();
            return 0;
        }

        /// <summary>
        /// Reads fourteen positional arguments and copies them into a new TiledUserPropData, which
        /// it passes to the manager. Slot positions are the contract with the Lua caller, so
        /// inserting or reordering a slot shifts every later argument.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddUserProps(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                ulong id;
                translator.GetByType(L, 1, out id);
                int usertype;
                translator.GetByType(L, 2, out usertype);
                int index_x;
                translator.GetByType(L, 3, out index_x);
                int index_y;
                translator.GetByType(L, 4, out index_y);
                string propName;
                translator.GetByType(L, 5, out propName);
                int resID;
                translator.GetByType(L, 6, out resID);
                int tileItemSize;
                translator.GetByType(L, 7, out tileItemSize);
                bool hasView;
                translator.GetByType(L, 8, out hasView);
                int kingdomIndex;
                translator.GetByType(L, 9, out kingdomIndex);
                int firing;
                translator.GetByType(L, 10, out firing);
                bool isBindName;
                translator.GetByType(L, 11, out isBindName);
                int levelIndex;
                translator.GetByType(L, 12, out levelIndex);
                bool isDamage;
                translator.GetByType(L, 13, out isDamage);
                int csvId;
                translator.GetByType(L, 14, out csvId);
                TiledUserPropData userProp = new TiledUserPropData();
                userProp.m_nID = id;
                userProp.m_nType = usertype;
                // The second grid index from Lua becomes the prop's z index, so the grid is
                // addressed on x and z rather than x and y.
                userProp.m_xIndex = index_x;
                userProp.m_zIndex = index_y;
                userProp.m_nResID = resID;
                // The size code is cast to eTiledItemSize without validation, as in the occupancy
                // queries.
                userProp.m_eTiledItemSize = (eTiledItemSize)tileItemSize;
                userProp.m_hasView = hasView;
                userProp.m_nKingdomIndex = kingdomIndex;
                userProp.m_level = levelIndex;
                userProp.m_nFiring = firing;
                userProp.m_isBindName = isBindName;
                userProp.m_isDamage = isDamage;
                userProp.m_csvId = csvId;
                TiledManager.Instance().AddUserProps(userProp);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        //创建行军线
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int CreateArmyLine(IntPtr L)
        {
            // Builds a line between two 3D points from slots 1 to 6, with width, speed and an
            // optional material path among slots 7 to 10. It pushes the new LineGeometry object to
            // Lua. Lua keeps that object and passes it back to DestroyArmyLine to remove it.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                float startX;
                translator.GetByType(L, 1, out startX);
                float startY;
                translator.GetByType(L, 2, out startY);
                float startZ;
                translator.GetByType(L, 3, out startZ);
                float endX;
                translator.GetByType(L, 4, out endX);
                float endY;
                translator.GetByType(L, 5, out endY);
                float endZ;
                translator.GetByType(L, 6, out endZ);

                int width;
                translator.GetByType(L, 7, out width);

                float curve;
                translator.GetByType(L, 8, out curve);

                float speed;
                translator.GetByType(L, 9, out speed);
                string resPath;
                translator.GetByType(L, 10, out resPath);
                Material material = null;
                // A null or empty path skips the synchronous material load, and the line is built
                // with a null material.
                if (!String.IsNullOrEmpty(resPath))
                {
                    material = ResourceMgr.SyncLoadMaterial(resPath, true);
                }

                var line = new LineGeometry(new Vector3(startX, startY, startZ), new Vector3(endX, endY, endZ), width, speed, 0.1f, material, null);

                translator.PushByType(L, line);
                return 1;

            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }

        }

        /// <summary>
        /// Takes the LineGeometry that CreateArmyLine returned. If nil is passed, the conversion
        /// yields null and the call does nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int DestroyArmyLine(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LineGeometry geometry;
                translator.GetByType(L, 1, out geometry);
                if (geometry != null)
                {

                    geometry.DestroyLine();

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
        /// Records a path for a model id in the manager's resource map. Nothing is loaded or
        /// returned here.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddUserPropResMap(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int modelid;
                translator.GetByType(L, 1, out modelid);
                string path;
                translator.GetByType(L, 2, out path);
                TiledManager.Instance().AddUserPropResMap(modelid, path);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Reads a model id, a path, a scale, a mask path, then two offsets and a rotation, each as
        /// three floats. The stack order is offset at slots 5 to 7, then mask offset at 8 to 10,
        /// then rotation at 11 to 13.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddPicBoardResMap(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int modelId;
                translator.GetByType(L, 1, out modelId);
                string path;
                translator.GetByType(L, 2, out path);
                float scale;
                translator.GetByType(L, 3, out scale);
                string maskPath;
                translator.GetByType(L, 4, out maskPath);
                float offsetX;
                translator.GetByType(L, 5, out offsetX);
                float offsetY;
                translator.GetByType(L, 6, out offsetY);
                float offsetZ;
                translator.GetByType(L, 7, out offsetZ);
                float offsetMaskX;
                translator.GetByType(L, 8, out offsetMaskX);
                float offsetMaskY;
                translator.GetByType(L, 9, out offsetMaskY);
                float offsetMaskZ;
                translator.GetByType(L, 10, out offsetMaskZ);
                float rotationX;
                translator.GetByType(L, 11, out rotationX);
                float rotationY;
                translator.GetByType(L, 12, out rotationY);
                float rotationZ;
                translator.GetByType(L, 13, out rotationZ);
                Vector3 offset = new Vector3(offsetX, offsetY, offsetZ);
                Vector3 maskOffset = new Vector3(offsetMaskX, offsetMaskY, offsetMaskZ);
                Vector3 rotation = new Vector3(rotationX, rotationY, rotationZ);
                // The manager takes the mask offset before the plain offset, which is the reverse
                // of the stack order. Keep the argument order here as written when editing either
                // side.
                TiledManager.Instance().AddPicBoardResMap(modelId, path, scale, maskPath, maskOffset, offset, rotation);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }


        /// <summary>
        /// Reads no arguments and clears the manager's user prop resources through
        /// ClearUserPropResource. Entries added by AddUserPropResMap and AddPicBoardResMap would
        /// need to be registered again afterwards.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int ClearUserPropResMap(IntPtr L)
        {
            TiledManager.Instance().ClearUserPropResource();
            return 0;
        }
        //写的一个同步处理的方案，以后除了开启业务的使用，不要调用
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddGridView(IntPtr L)
        {
            // Reads an id, two integer tile indices, an integer size, a depth and two
            // UnityEngine.Color values, then passes them unchanged to the manager. The id is what
            // RemoveGridView, SetGridViewPos and GetGridViewPos use later to address this view.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int gridViewID;
                translator.GetByType(L, 1, out gridViewID);
                int xIndex;
                translator.GetByType(L, 2, out xIndex);
                int zIndex;
                translator.GetByType(L, 3, out zIndex);
                int itemSize;
                translator.GetByType(L, 4, out itemSize);
                float depth;
                translator.GetByType(L, 5, out depth);
                UnityEngine.Color lineColor;
                translator.GetByType(L, 6, out lineColor);
                UnityEngine.Color colorInside;
                translator.GetByType(L, 7, out colorInside);
                TiledManager.Instance().AddGridView(gridViewID, xIndex, zIndex, itemSize, depth, lineColor, colorInside);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Removes the grid view that the given id refers to and returns nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int RemoveGridView(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int gridViewID;
                translator.GetByType(L, 1, out gridViewID);
                TiledManager.Instance().RemoveGridView(gridViewID);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        /// <summary>
        /// Although the locals are named as indices, they are read as floats and combined into one
        /// Vector3 position for the view. A whole-number grid cell is therefore not required.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetGridViewPos(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int gridViewID;
                translator.GetByType(L, 1, out gridViewID);
                float xIndex;
                translator.GetByType(L, 2, out xIndex);
                float yIndex;
                translator.GetByType(L, 3, out yIndex);
                float zIndex;
                translator.GetByType(L, 4, out zIndex);
                TiledManager.Instance().SetGridViewPos(gridViewID, new Vector3(xIndex, yIndex, zIndex));
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Pushes the three position components through the translator, in x, y, z order, and
        /// returns 3. This differs from GetUserPropPosition, which skips y.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetGridViewPos(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int gridViewID;
                translator.GetByType(L, 1, out gridViewID);
                Vector3 pos = TiledManager.Instance().GetGridViewPos(gridViewID);
                translator.PushByType(L, pos.x);
                translator.PushByType(L, pos.y);
                translator.PushByType(L, pos.z);
                return 3;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        /// <summary>
        /// Reads a kingdom id, a height and a Color32 and asks the manager to create a boundary
        /// line for that id. AddBoundaryPoint and RemoveBoundary use the same id to reach that
        /// boundary.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int CreateBoundary(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int kingdomID;
                translator.GetByType(L, 1, out kingdomID);
                float height;
                translator.GetByType(L, 2, out height);
                Color32 color;
                translator.GetByType(L, 3, out color);
                TiledManager.Instance().CreateBoundaryLine(kingdomID, height, color);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Adds one point to the boundary of the given kingdom per call. A boundary with several
        /// points therefore needs one call per point, made in the order the points should be added.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddBoundaryPoint(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int kingdomID;
                translator.GetByType(L, 1, out kingdomID);
                float xPos;
                translator.GetByType(L, 2, out xPos);
                float yPos;
                translator.GetByType(L, 3, out yPos);
                float zPos;
                translator.GetByType(L, 4, out zPos);
                TiledManager.Instance().AddBoundaryPoint(kingdomID, new Vector3(xPos, yPos, zPos));
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Removes the boundary lines for a kingdom id and returns nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int RemoveBoundary(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int kingdomID;
                translator.GetByType(L, 1, out kingdomID);
                TiledManager.Instance().RemoveBoundaryLines(kingdomID);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Adds each callback of this class to the given Lua state. All 28 callbacks are listed
        /// here. A new callback is not reachable from Lua until a line for it is added here.
        /// </summary>
        static public void Reg(IntPtr L)
        {
            //Tile操作
            LuaStatic.addMember(L, SetTileManager);
            LuaStatic.addMember(L, SetTiledCallback);
            LuaStatic.addMember(L, LoadTileScene);
            LuaStatic.addMember(L, UpdateTileScene);
            LuaStatic.addMember(L, IsPositionOccupied);
            LuaStatic.addMember(L, IsPositionOccupiedByUserProp);
            LuaStatic.addMember(L, IsAreaOccupied);
            LuaStatic.addMember(L, IsAreaOccupiedByUserProp);
            LuaStatic.addMember(L, IsUserPropVisible);
            LuaStatic.addMember(L, GetUserPropGameObject);
            LuaStatic.addMember(L, GetUserPropPosition);
            LuaStatic.addMember(L, RemoveUserProps);
            LuaStatic.addMember(L, AddUserProps);
            LuaStatic.addMember(L, RefreshTiledMap);

            // The click handler pair is registered separately from the tile operations above, but
            // with the same addMember call.
            LuaStatic.addMember(L, SetUserPropClickFunc);
            LuaStatic.addMember(L, ReleaseUserPropClickFunc);

            //创建行军线
            LuaStatic.addMember(L, CreateArmyLine);
            LuaStatic.addMember(L, DestroyArmyLine);

            //ResourceMap操作
            LuaStatic.addMember(L, AddUserPropResMap);
            LuaStatic.addMember(L, AddPicBoardResMap);
            LuaStatic.addMember(L, ClearUserPropResMap);

            //GridView操作
            LuaStatic.addMember(L, AddGridView);
            LuaStatic.addMember(L, RemoveGridView);
            LuaStatic.addMember(L, SetGridViewPos);
            LuaStatic.addMember(L, GetGridViewPos);

            //返回边界相关
            LuaStatic.addMember(L, CreateBoundary);
            LuaStatic.addMember(L, AddBoundaryPoint);
            LuaStatic.addMember(L, RemoveBoundary);
        }
    }
}
