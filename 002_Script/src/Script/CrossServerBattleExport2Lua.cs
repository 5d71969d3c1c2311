/*
 * Exposes cross-server battle scene operations to Lua as static callbacks. Each callback reads its
 * arguments from the Lua stack by 1-based position through the ObjectTranslator for that state,
 * then hands them to the PathManager, CharacterManager or CityUIManager singletons or to Unity
 * components. It returns the number of values it pushed back, and a return of 0 gives the Lua
 * caller no result (nil if assigned). Lua can reach a callback only after Reg has added it to the
 * state. The managers hold the state these calls build up between calls, and CrossServerBattleExit
 * clears all three.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using VALSANEX;
using VALSANEX.UI;
using CrossServerBattle;
using Garnelor;

namespace Script
{
    /// <summary>
    /// Every callback carries MonoPInvokeCallback with the LuaCSFunction delegate type, so it can
    /// be handed to native Lua as a function pointer under ahead-of-time compilation; a new
    /// callback needs the same attribute and signature.
    /// </summary>
    static class CrossServerBattleExport2Lua
    {
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetFrustumIntersectPlaneBox(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            // Computes the box from Camera.main and passes 0 as the second argument unchanged.
            Bounds bounds = UnityTools.CalFrustumIntersectPlaneBox(Camera.main, 0);

            // The push order sets the order of Lua's results: min first, then max.
            translator.PushByType<Vector3>(L, bounds.min);
            translator.PushByType<Vector3>(L, bounds.max);

            // This must equal the number of pushes above; Lua receives min, max.
            return 2;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BuildNavMesh(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            Singleton<PathManager>.Instance().BuildNavMesh();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BuildPath(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            int startAreaId;
            // Arguments 1 and 2 are the start and end area ids.
            translator.GetByType<int>(L, 1, out startAreaId);

            int endAreaId;
            translator.GetByType<int>(L, 2, out endAreaId);

            // The value GetPath returns is not kept; the call is made only for what it does inside
            // PathManager.
            Singleton<PathManager>.Instance().GetPath(startAreaId, endAreaId);
            // Lua gets back the end area id it passed in, not a path.
            translator.PushByType<int>(L, endAreaId);
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int DrawWireCube(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            float xMin;
            // Takes four floats in the order xMin, zMin, xMax, zMax; both corners sit at y = 0.
            translator.GetByType<float>(L, 1, out xMin);

            float zMin;
            translator.GetByType<float>(L, 2, out zMin);

            Vector3 min = new Vector3(xMin, 0, zMin);

            float xMax;
            translator.GetByType<float>(L, 3, out xMax);

            float zMax;
            translator.GetByType<float>(L, 4, out zMax);

            Vector3 max = new Vector3(xMax, 0, zMax);

            // Bounds takes a center and a size. For min (0,0,0) and max (4,0,2), the center is
            // (2,0,1) and the size is (4,0,2), a flat box. Each call appends to the static list,
            // and nothing here removes entries.
            CrossServerBattleDebug.tiledDebugBound.Add(new Bounds(min + (max - min) / 2, max - min));

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateCrossServerBattleDebug(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            // Each call creates a separate GameObject carrying its own CrossServerBattleDebug
            // component.
            GameObject go = new GameObject("CrossServerBattleDebug");
            go.AddComponent<CrossServerBattleDebug>();

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateCharacterPool(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            string path;
            // Arguments, in order: path, name prefix, cubes per axis, pool size, all passed
            // straight to CharacterManager.Initialize.
            translator.GetByType<string>(L, 1, out path);

            string namePrefix;
            translator.GetByType<string>(L, 2, out namePrefix);

            int cubeCountOneAxis;
            translator.GetByType<int>(L, 3, out cubeCountOneAxis);

            int poolSize;
            translator.GetByType<int>(L, 4, out poolSize);

            Singleton<CharacterManager>.Instance().Initialize(path, namePrefix, cubeCountOneAxis, poolSize);

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateCharacter(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            long npcId;
            translator.GetByType<long>(L, 1, out npcId);

            // The id is read as a 64-bit long, matching the other character lookups in this class.
            GameObject go = Singleton<CharacterManager>.Instance().CreateCharacter(npcId);
            // If no object is created, nothing is pushed, so Lua gets nil rather than an error.
            if (go != null)
            {
                translator.PushByType<GameObject>(L, go);
                return 1;
            }

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetCharacterAttributes(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            long npcId;
            translator.GetByType<long>(L, 1, out npcId);

            int animStatusOpen;
            translator.GetByType<int>(L, 2, out animStatusOpen);

            int animStatusJump;
            translator.GetByType<int>(L, 3, out animStatusJump);

            LuaTable luaTableEffect;
            // Argument 4 must be a sequence table. The loop reads keys 1 through the table's value
            // count, so {3, 7} becomes the list [3, 7].
            translator.GetByType<LuaTable>(L, 4, out luaTableEffect);
            List<int> effectIdList = new List<int>();
            int intParam;
            for (var i = 1; i <= luaTableEffect.Values.Count; ++i)
            {
                luaTableEffect.Get(i, out intParam);
                effectIdList.Add(intParam);
            }
            // The table is disposed once its values are copied, so only the C# list is passed on.
            luaTableEffect.Dispose();

            int birthEffect;
            translator.GetByType<int>(L, 5, out birthEffect);

            int prefabId;
            translator.GetByType<int>(L, 6, out prefabId);

            int headIconNumber;
            translator.GetByType<int>(L, 7, out headIconNumber);

            string nameParam;
            translator.GetByType<string>(L, 8, out nameParam);

            int country;
            translator.GetByType<int>(L, 9, out country);

            float pos2DX;
            // Arguments 10 and 11 are the x and z of a ground position; y is fixed at 0 when the
            // vector is built below.
            translator.GetByType<float>(L, 10, out pos2DX);
            float pos2DZ;
            translator.GetByType<float>(L, 11, out pos2DZ);

            float speed;
            translator.GetByType<float>(L, 12, out speed);

            // GetByType fills an out parameter, so it always assigns, and this starting value of 0
            // is replaced by whatever is read from position 13.
            int bodyEffect = 0;
            translator.GetByType<int>(L, 13, out bodyEffect);

            // Likewise, 0.2f is replaced by the value read from position 14.
            float animSpeed = 0.2f;
            translator.GetByType<float>(L, 14, out animSpeed);

            Material material;
            // Argument 15 is the last, for fifteen in all. Keep a Lua caller's argument order in
            // step with this position list.
            translator.GetByType<Material>(L, 15, out material);

            // The color argument is always Color.white here; Lua cannot choose it.
            Singleton<CharacterManager>.Instance().SetCharacterAttributes(npcId, animStatusOpen, animStatusJump, effectIdList,
                birthEffect, prefabId, headIconNumber, Color.white, country, new Vector3(pos2DX, 0, pos2DZ),
                speed, bodyEffect, animSpeed, material);

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ResetCharacterSpeed(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            long npcId;
            translator.GetByType<long>(L, 1, out npcId);

            int cityIdFrom;
            // Arguments 2 and 3 are the cities the character moves from and to.
            translator.GetByType<int>(L, 2, out cityIdFrom);

            int cityIdTo;
            translator.GetByType<int>(L, 3, out cityIdTo);

            Singleton<CharacterManager>.Instance().ResetCharacterSpeed(npcId, cityIdFrom, cityIdTo);

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetCharacter(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            long npcId;
            translator.GetByType<long>(L, 1, out npcId);

            Character character = Singleton<CharacterManager>.Instance().GetCharacter(npcId);
            // If the id is not known, nothing is pushed, and Lua gets nil.
            if (character == null)
            {
                return 0;
            }

            // The Character component itself goes to Lua, not its GameObject;
            // GetCharacterGameObject below returns the GameObject instead.
            translator.PushByType(L, character);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetCharacterGameObject(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            long npcId;
            translator.GetByType<long>(L, 1, out npcId);

            Character character = Singleton<CharacterManager>.Instance().GetCharacter(npcId);
            if (character == null)
            {
                return 0;
            }

            // Pushes the GameObject the found Character is attached to.
            translator.PushByType<GameObject>(L, character.gameObject);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ClearCharacter(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            long npcId;
            translator.GetByType<long>(L, 1, out npcId);

            // Both manager calls run for the same id, ClearCharacter first and then
            // DeleteCharacter.
            Singleton<CharacterManager>.Instance().ClearCharacter(npcId);
            Singleton<CharacterManager>.Instance().DeleteCharacter(npcId);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetCharacterStoppedRotation(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            long npcId;
            translator.GetByType<long>(L, 1, out npcId);

            Character character = Singleton<CharacterManager>.Instance().GetCharacter(npcId);
            if (character == null)
            {
                return 0;
            }
            // Turns the character to face its final forward direction. The vector is normalized
            // first so it can be compared with zero.
            Vector3 dir = character.GetFinalForward();
            dir = dir.normalized;
            // Quaternion.LookRotation with a zero vector has no direction to face, so a zero
            // result leaves the rotation as it was.
            if (dir != Vector3.zero)
            {
                character.transform.rotation = Quaternion.LookRotation(dir);
            }

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetCharacterVisible(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            int npcId;
            translator.GetByType<int>(L, 1, out npcId);

            bool visible;
            translator.GetByType<bool>(L, 2, out visible);

            Singleton<CharacterManager>.Instance().SetCharacterVisible(npcId, visible);

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetCharacterPosByMoveProgress(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            float progress;
            // Argument 1 is the move progress; argument 2 is a sequence table of area ids, copied
            // into a list the same way as in SetCharacterAttributes.
            translator.GetByType<float>(L, 1, out progress);

            LuaTable luaTableArea;
            translator.GetByType<LuaTable>(L, 2, out luaTableArea);
            List<int> areaArray = new List<int>();
            int intParam;
            for (var i = 1; i <= luaTableArea.Values.Count; ++i)
            {
                luaTableArea.Get(i, out intParam);
                areaArray.Add(intParam);
            }
            luaTableArea.Dispose();

            Vector3 pos = Singleton<PathManager>.Instance().GetPosByProgress(progress, areaArray);
            // INVAILED_POINT is PathManager's marker for no position. When it is returned, nothing
            // is pushed, and Lua gets nil.
            if (pos != PathManager.INVAILED_POINT)
            {
                translator.PushByType<Vector3>(L, pos);
                return 1;
            }

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateCityUI(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            int cityId;
            translator.GetByType<int>(L, 1, out cityId);

            float posX;
            translator.GetByType<float>(L, 2, out posX);

            float posZ;
            translator.GetByType<float>(L, 3, out posZ);

            GameObject cityGameObject;
            translator.GetByType<GameObject>(L, 4, out cityGameObject);

            // An item id of 0 means no item was created; any other id is what Lua later passes to
            // SetCityVisible and CityChanged.
            long itemId = CityUIManager.Instance().CreateItem(cityGameObject, new Vector3(posX, 0, posZ));
            if(itemId == 0)
            {
                return 0;
            }

            UIScript uiScript = CityUIManager.Instance().GetItem(itemId).GetComponent<UIScript>();

            // The UI item learns its city through param1, which is set before Refresh so the first
            // refresh already uses the city id.
            uiScript.param1 = cityId;
            
            uiScript.Refresh();

            translator.PushByType<long>(L, itemId);

            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateCityAttackFlag(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            int cityId;
            translator.GetByType<int>(L, 1, out cityId);

            float posX;
            translator.GetByType<float>(L, 2, out posX);

            float posy;
            translator.GetByType<float>(L, 3, out posy);

            float posZ;
            translator.GetByType<float>(L, 4, out posZ);

            GameObject cityGameObject;
            translator.GetByType<GameObject>(L, 5, out cityGameObject);

            // Unlike CreateCityUI, this keeps the y coordinate given by Lua. A nonzero id is what
            // DeleteCityAttackFlag expects later.
            long itemId = CityUIManager.Instance().CreateAttackItem(cityGameObject, new Vector3(posX, posy, posZ));
            if (itemId == 0)
            {
                return 0;
            }

            translator.PushByType<long>(L, itemId);

            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int DeleteCityAttackFlag(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            long uiid;
            translator.GetByType<long>(L, 1, out uiid);

            CityUIManager.Instance().DeleteAttackFlagItem(uiid);

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetCityVisible(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            // Positions: 1 city number, 2 the city GameObject, 3 the UI item id, 4 the visibility
            // flag.
            int cityNum;
            translator.GetByType<int>(L, 1, out cityNum);

            GameObject cityGameObject;
            translator.GetByType<GameObject>(L, 2, out cityGameObject);

            long uiId;
            translator.GetByType<long>(L, 3, out uiId);

            bool visible;
            translator.GetByType<bool>(L, 4, out visible);

            // The GameObject must carry a City component. The same flag is applied to the city and
            // to its UI item.
            City city = cityGameObject.GetComponent<City>();
            city.SetVisible(visible);

            CityUIManager.Instance().SetItemVisible(uiId, visible);

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CityChanged(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            long UIId;
            translator.GetByType<long>(L, 1, out UIId);

            // Refreshes the single UI item with this id; the id comes from CreateCityUI.
            CityUIManager.Instance().Refresh(UIId);

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CrossServerBattleExit(IntPtr L)
        {
            // Takes no arguments and clears UI items, then characters, then paths.
            CityUIManager.Instance().Clear();
            Singleton<CharacterManager>.Instance().Clear();
            Singleton<PathManager>.Instance().Clear();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetCameraViewPos(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            FixedRotCameraCtrl cameraCtrl;
            // Argument 1 is the controller returned by AddCrossServerBattleCameraCtrl.
            translator.GetByType<FixedRotCameraCtrl>(L, 1, out cameraCtrl);

            // If no controller was passed, nothing is pushed and Lua gets nil.
            if (cameraCtrl == null)
            {
                return 0;
            }

            translator.PushByType<Vector3>(L, cameraCtrl.GetViewPos());
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddCrossServerBattleCameraCtrl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            // Any exception from reading arguments or setting up the component is caught and
            // passed to throwError, so Lua receives an error instead of the exception leaving the
            // callback.
            try
            {
                GameObject gameObject;
                translator.GetByType<GameObject>(L, 1, out gameObject);

                float initialRotateDegreeY;
                // Positions: 1 the target GameObject, 2 the initial Y rotation in degrees, 3 and 4
                // the minimum and maximum distance.
                translator.GetByType<float>(L, 2, out initialRotateDegreeY);

                float distanceMin;
                translator.GetByType<float>(L, 3, out distanceMin);

                float distanceMax;
                translator.GetByType<float>(L, 4, out distanceMax);

                if (gameObject != null)
                {
                    // AddComponent adds a new controller on each call. It is set up in this order:
                    // distance range, reset to the initial angle, multi-touch move. It is then
                    // pushed so Lua can keep it for GetCameraViewPos.
                    FixedRotCameraCtrl cameraCtrl = gameObject.AddComponent<FixedRotCameraCtrl>();
                    cameraCtrl.SetDistanceRange(distanceMin, distanceMax);
                    cameraCtrl.ResetCamera(initialRotateDegreeY);
                    cameraCtrl.EnableMultiTouchMove();

                    translator.PushByType<FixedRotCameraCtrl>(L, cameraCtrl);
                    return 1;
                }

                // A null GameObject adds nothing and returns no value.
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Adds 21 of the callbacks to the Lua state L through LuaStatic.addMember; only these are
        /// reachable from Lua, so a new callback must also be added here.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, GetFrustumIntersectPlaneBox);

            LuaStatic.addMember(L, BuildNavMesh);
            LuaStatic.addMember(L, BuildPath);

            LuaStatic.addMember(L, SetCharacterAttributes);
            LuaStatic.addMember(L, ResetCharacterSpeed);
            LuaStatic.addMember(L, ClearCharacter);
            LuaStatic.addMember(L, SetCharacterStoppedRotation);
            LuaStatic.addMember(L, SetCharacterVisible);

            LuaStatic.addMember(L, CreateCharacter);
            LuaStatic.addMember(L, GetCharacter);
            LuaStatic.addMember(L, GetCharacterGameObject);
            LuaStatic.addMember(L, CreateCharacterPool);

            LuaStatic.addMember(L, GetCharacterPosByMoveProgress);

            LuaStatic.addMember(L, CreateCityUI);
            LuaStatic.addMember(L, CreateCityAttackFlag);
            LuaStatic.addMember(L, DeleteCityAttackFlag);
            LuaStatic.addMember(L, SetCityVisible);

            LuaStatic.addMember(L, CityChanged);

            LuaStatic.addMember(L, CrossServerBattleExit);

            LuaStatic.addMember(L, AddCrossServerBattleCameraCtrl);
            LuaStatic.addMember(L, GetCameraViewPos);
        }
    }
}
