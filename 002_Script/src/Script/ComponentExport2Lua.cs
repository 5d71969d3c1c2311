/*
 * Gives Lua scripts static functions for working with the Unity scene and the NGUI interface:
 * finding, creating and changing objects, colliders and navigation agents, camera control, picking
 * under the pointer, and UI tuning. Every function follows the Lua C-function contract. It gets
 * the ObjectTranslator for the state L, reads arguments by 1-based stack index with GetByType, and
 * pushes its results. It then returns how many values it pushed, and returning 0 means the Lua
 * caller gets nothing. Most bodies run inside a try block whose catch passes the exception to the
 * translator's throwError, either directly or through reportException. Reg must run on a Lua state
 * before scripts can call any of these functions, and the functions keep no state of their own
 * beyond Unity singletons such as Camera.main and Game.Instance() and the static LOD and
 * destroy-collector switches.
 */
using System;
using System.Collections;
using AnimationOrTween;
using FastMobilePostProcessing;
using LuaInterface;
using UnityEngine;

namespace Script
{
    /// <summary>
    /// Has no fields. Each public method stands alone and reaches the scene only through its
    /// arguments and global singletons.
    /// </summary>
    internal static class ComponentExport2Lua
    {
        /// <summary>
        /// Returns the main camera as a userdata. Returns no values when Camera.main is null, which
        /// Unity reports when no enabled camera carries the MainCamera tag. The attribute marks the
        /// static method as a native callback so it can be handed to Lua on ahead-of-time compiled
        /// platforms.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetMainCamera(IntPtr L)
        {
            Camera mainCamera = Camera.main;
            if (mainCamera == null)
            {
                return 0;
            }

            // Pushing one value and returning 1 tells Lua that the call produced exactly one
            // result.
            ObjectTranslator objTranslator = ObjectTranslator.FromState(L);
            objTranslator.PushByType(L, mainCamera);
            return 1;
        }

        /// <summary>
        /// Returns the main camera's world position as three separate numbers x, y and z rather
        /// than one vector userdata. Returns nothing if there is no main camera.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetMainCameraPos(IntPtr L)
        {
            Camera mainCamera = Camera.main;
            if (mainCamera == null)
            {
                return 0;
            }

            Vector3 pos = mainCamera.transform.position;
            LuaDLL.lua_pushnumber(L, pos.x);
            LuaDLL.lua_pushnumber(L, pos.y);
            LuaDLL.lua_pushnumber(L, pos.z);
            return 3;
        }

        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetMainCameraFocalPos(IntPtr L)
        {
            Camera mainCamera = Camera.main;
            if (mainCamera == null)
            {
                LuaDLL.lua_pushnumber(L, 0);
                LuaDLL.lua_pushnumber(L, 0);
                LuaDLL.lua_pushnumber(L, 0);
                return 3;
            }

            // UnityTools.CalFocalPos derives the focal point from the camera. The result is
            // checked component by component before it reaches Lua.
            Vector3 pos = UnityTools.CalFocalPos(mainCamera);
            // Any NaN or infinite component replaces the whole point with the origin, so Lua gets
            // three finite numbers on this path. For example, (NaN, 0, 5) becomes (0, 0, 0), not
            // (0, 0, 5).
            if (float.IsNaN(pos.x) || pos.x == float.NegativeInfinity || pos.x == float.PositiveInfinity
                || float.IsNaN(pos.y) || pos.y == float.NegativeInfinity || pos.y == float.PositiveInfinity
                || float.IsNaN(pos.z) || pos.z == float.NegativeInfinity || pos.z == float.PositiveInfinity)
            {
                pos = Vector3.zero;
            }
            LuaDLL.lua_pushnumber(L, pos.x);
            LuaDLL.lua_pushnumber(L, pos.y);
            LuaDLL.lua_pushnumber(L, pos.z);
            return 3;
        }

        /// <summary>
        /// Arguments: 1 is the FixedRotCameraCtrl, 2 is an angle as a float, and 3 and 4 are two
        /// integer clip areas, all passed to PanCameraToPos. The main camera is only checked for
        /// existence; the move acts on the controller passed in. Returns no values on success and
        /// on either logged failure.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetFixedRotCameraFocalPos(IntPtr L)
        {
            ObjectTranslator objTranslator = ObjectTranslator.FromState(L);
            Camera mainCamera = Camera.main;
            if (mainCamera == null)
            {
                Debug.Log("SetMainCameraFocalPos Can not find MainCamera");
                return 0;
            }
            FixedRotCameraCtrl cameraCtrl;
            // If the first stack slot does not convert to a FixedRotCameraCtrl, the controller
            // stays null and the call stops after logging an error.
            objTranslator.GetByType(L, 1, out cameraCtrl);
            if (cameraCtrl == null)
            {
                Debug.LogError("SetMainCameraFocalPos fail, FixedRotCameraCtrl is Null");
                return 0;
            }
            float newAngle;
            objTranslator.GetByType(L, 2, out newAngle);
            int clipArea;
            objTranslator.GetByType(L, 3, out clipArea);
            int clipHeightArea;
            objTranslator.GetByType(L, 4, out clipHeightArea);
            cameraCtrl.PanCameraToPos(newAngle, clipArea, clipHeightArea);
            return 0;
        }

        /// <summary>
        /// Takes the same arguments and runs the same checks as SetFixedRotCameraFocalPos, but
        /// passes them to PanCameraTarget instead of PanCameraToPos. Its log messages use the same
        /// SetMainCameraFocalPos wording, so the two functions cannot be told apart in the log.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int PanFixedRotCameraFocalPos(IntPtr L)
        {
            ObjectTranslator objTranslator = ObjectTranslator.FromState(L);
            Camera mainCamera = Camera.main;
            if (mainCamera == null)
            {
                Debug.Log("SetMainCameraFocalPos Can not find MainCamera");
                return 0;
            }
            FixedRotCameraCtrl cameraCtrl;
            objTranslator.GetByType(L, 1, out cameraCtrl);
            if (cameraCtrl == null)
            {
                Debug.LogError("SetMainCameraFocalPos fail, FixedRotCameraCtrl is Null");
                return 0;
            }
            float newAngle;
            objTranslator.GetByType(L, 2, out newAngle);
            int clipArea;
            objTranslator.GetByType(L, 3, out clipArea);
            int clipHeightArea;
            objTranslator.GetByType(L, 4, out clipHeightArea);
            cameraCtrl.PanCameraTarget(newAngle, clipArea, clipHeightArea);
            return 0;
        }

        /// <summary>
        /// Passes clamp bounds to the controller in the order minX, maxX, minZ, maxZ, so the bounds
        /// limit only the X and Z axes. The body has no try block and no null check, so an
        /// exception here is not routed through throwError.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetClampArea(IntPtr L)
        {
            ObjectTranslator objTranslator = ObjectTranslator.FromState(L);
            FixedRotCameraCtrl cameraCtrl;
            objTranslator.GetByType(L, 1, out cameraCtrl);
            float minX;
            objTranslator.GetByType(L, 2, out minX);
            float maxX;
            objTranslator.GetByType(L, 3, out maxX);
            float minZ;
            objTranslator.GetByType(L, 4, out minZ);
            float maxZ;
            objTranslator.GetByType(L, 5, out maxZ);
            cameraCtrl.SetClampArea(minX, maxX, minZ, maxZ);
            return 0;
        }

        /// <summary>
        /// Takes two booleans. Argument 1 enables or disables the Camera component and argument 2
        /// the EventCamera component on the same object. Each flag is applied only when its
        /// component exists, and argument 2 is read only when an EventCamera is present.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetMainCameraEnable(IntPtr L)
        {
            ObjectTranslator objTranslator = ObjectTranslator.FromState(L);
            // Camera.main skips disabled cameras, but FindWithTag still finds the object after its
            // camera has been switched off. That lets a later call turn the camera back on.
            GameObject camera = GameObject.FindWithTag("MainCamera");
            if (camera != null)
            {
                Camera component = camera.GetComponent<Camera>();
                if (component != null)
                {
                    bool cameraState;
                    objTranslator.GetByType(L, 1, out cameraState);
                    component.enabled = cameraState;
                }
                EventCamera event_component = camera.GetComponent<EventCamera>();
                if (event_component != null)
                {
                    bool state;
                    objTranslator.GetByType(L, 2, out state);
                    event_component.enabled = state;
                }
            }
            return 0;
        }

        /// <summary>
        /// Turns depth of field on the main camera's FastMobileBloomDOF on or off from one boolean.
        /// Nothing happens when there is no main camera or no such component.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetMainCameraDOF(IntPtr L)
        {
            ObjectTranslator objTranslator = ObjectTranslator.FromState(L);
            try
            {
                Camera mainCamera = Camera.main;
                if (mainCamera == null)
                {
                    return 0;
                }
                FastMobileBloomDOF bloomDOang = Camera.main.GetComponent<FastMobileBloomDOF>();
                if (bloomDOang != null)
                {
                    bool enableState;
                    objTranslator.GetByType(L, 1, out enableState);
                    bloomDOang.EnableDOF = enableState;
                    // Every call also resets aperture, focal size and focal length to these fixed
                    // values, whether it enables or disables. Any tuning done elsewhere on the
                    // component is overwritten.
                    bloomDOang.DOFAperture = 1.2f;
                    bloomDOang.DOFFocalSize = 0.2f;
                    bloomDOang.DOFFocalLength = 0;
                    // The whole component follows the same flag, so turning depth of field off
                    // also disables the FastMobileBloomDOF component itself.
                    bloomDOang.enabled = enableState;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(objTranslator, L, e);
            }
        }

        /// <summary>
        /// Shared catch handler. It passes the exception to the translator's throwError and returns
        /// 0, so each catch block can end with a single return reportException(...) statement.
        /// </summary>
        private static int reportException(ObjectTranslator trans, IntPtr L, Exception e)
        {
            trans.throwError(L, e);
            return 0;
        }

        /// <summary>
        /// Arguments: 1 is the parent GameObject, 2 the child name, and optionally 3 a component
        /// type name. Finds the child with UnityTools.FindChild and returns either the child or its
        /// named component. Returns no values when FindChild finds nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int Find(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                string childName;
                translator.GetByType(L, 2, out childName);
                string componentName = null;
                // lua_gettop gives the number of arguments, so the third one is read only when Lua
                // passed it. Otherwise componentName stays null and the GameObject itself is
                // returned.
                if (LuaDLL.lua_gettop(L) > 2)
                {
                    translator.GetByType(L, 3, out componentName);
                }
                GameObject child = UnityTools.FindChild(gameObject, childName);
                if (child == null)
                {
                    return 0;
                }
                if (componentName != null)
                {
                    // GetComponent with a string finds the component by type name. When the child
                    // lacks that component, the pushed value is the null result, not the
                    // GameObject.
                    translator.PushByType(L, child.GetComponent(componentName));
                }
                else
                {
                    translator.PushByType(L, child);
                }
                return 1;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Arguments: 1 is the child and 2 the new parent. Reparents the child and then resets its
        /// local position, rotation and scale, so it sits at the parent's origin with the parent's
        /// orientation and scale.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetParent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject child;
                translator.GetByType(L, 1, out child);
                GameObject parent;
                translator.GetByType(L, 2, out parent);
                Transform tChild = child.transform;
                // Assigning Transform.parent keeps the world transform, which is why the three
                // local values are overwritten right after it.
                tChild.parent = parent.transform;
                tChild.localPosition = Vector3.zero;
                tChild.localRotation = Quaternion.identity;
                tChild.localScale = Vector3.one;
                // Only the child's own layer is copied from the parent. Its descendants keep their
                // layers, unlike with SetLayerRecursively.
                child.layer = parent.layer;
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Sets the local scale from three numbers. The object is not checked, so a null object
        /// raises an exception that the catch passes to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetScale(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                float sx;
                float sy;
                float sz;
                translator.GetByType(L, 1, out gameObject);
                translator.GetByType(L, 2, out sx);
                translator.GetByType(L, 3, out sy);
                translator.GetByType(L, 4, out sz);
                gameObject.transform.localScale = new Vector3(sx, sy, sz);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Multiplies the current local scale by one factor, so calls compound. Rate 2 applied
        /// twice to (1, 1, 1) gives (4, 4, 4), and rate 0 collapses every axis. A null object is
        /// ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetScaleByRate(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                float rate;
                translator.GetByType(L, 1, out gameObject);
                translator.GetByType(L, 2, out rate);
                if (gameObject != null)
                {
                    gameObject.transform.localScale = gameObject.transform.localScale*rate;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Arguments: 1 is the object, 2 the radius, 3 the height, and 4 to 6 the center. Always
        /// adds a new CapsuleCollider, even when one exists, and returns it; a null object gives no
        /// values. The given sizes are divided by the object's x scale before use.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int AddCapsuleCollider(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                if (gameObject == null)
                {
                    return 0;
                }
                float radius;
                float height;
                float cx;
                float cy;
                float cz;
                translator.GetByType(L, 2, out radius);
                translator.GetByType(L, 3, out height);
                translator.GetByType(L, 4, out cx);
                translator.GetByType(L, 5, out cy);
                translator.GetByType(L, 6, out cz);

                CapsuleCollider cc = gameObject.AddComponent<CapsuleCollider>();
                // Collider values live in the object's local space, so each is divided by the x
                // scale. With localScale.x of 2, radius 1 becomes 0.5, height 4 becomes 2, and
                // center (0, 2, 0) becomes (0, 1, 0). Only the x axis is used, so y and z scales
                // do not affect the result, and an x scale of 0 gives an infinite factor.
                float scale = 1/gameObject.transform.localScale.x;
                cc.radius = radius*scale;
                cc.height = height*scale;
                cc.center = scale*new Vector3(cx, cy, cz);
                translator.PushByType(L, cc);
                return 1;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Adds a capsule-shaped NavMeshObstacle and returns it, or returns nothing for a null
        /// object. Arguments 3 to 6 set carving, carving only when stationary, the move threshold
        /// and the time to stationary.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int AddNavMeshObstacle(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                if (gameObject == null)
                {
                    return 0;
                }
                float radius;
                bool carve;
                bool stationary;
                float moveThreshold;
                float moveTime;
                translator.GetByType(L, 2, out radius);
                translator.GetByType(L, 3, out carve);
                translator.GetByType(L, 4, out stationary);
                translator.GetByType(L, 5, out moveThreshold);
                translator.GetByType(L, 6, out moveTime);

                UnityEngine.AI.NavMeshObstacle cc = gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
                // Only the radius is divided by the x scale, as in AddCapsuleCollider. The carving
                // flags, threshold and time are used unchanged.
                float scale = 1/gameObject.transform.localScale.x;
                cc.shape = UnityEngine.AI.NavMeshObstacleShape.Capsule;
                cc.radius = radius*scale;
                cc.carving = carve;
                cc.carveOnlyStationary = stationary;
                cc.carvingMoveThreshold = moveThreshold;
                cc.carvingTimeToStationary = moveTime;
                translator.PushByType(L, cc);
                return 1;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Arguments: 1 is the object, 2 the width, 3 the height, 4 the depth, and 5 to 7 the
        /// center. Unlike AddCapsuleCollider, the given size and center are used as local values
        /// with no scale division. The new collider is not returned to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int AddBoxCollider(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                float width;
                float height;
                float depth;
                float cx;
                float cy;
                float cz;
                translator.GetByType(L, 2, out width);
                translator.GetByType(L, 3, out height);
                translator.GetByType(L, 4, out depth);
                translator.GetByType(L, 5, out cx);
                translator.GetByType(L, 6, out cy);
                translator.GetByType(L, 7, out cz);

                if (gameObject == null)
                {
                    return 0;
                }
                // A height of zero or less selects a default box one world unit tall and half a
                // unit wide and deep, converted by the x scale. With localScale.x of 2 the size
                // becomes (0.25, 0.5, 0.25). In that case the passed width and depth are ignored,
                // but the center is still used.
                if (height <= 0)
                {
                    height = 1/gameObject.transform.localScale.x;
                    width = 0.5f/gameObject.transform.localScale.x;
                    depth = width;
                }
                if (gameObject != null)
                {
                    BoxCollider bc = gameObject.AddComponent<BoxCollider>();
                    bc.size = new Vector3(width, height, depth);
                    bc.center = new Vector3(cx, cy, cz);
                }

                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Replaces the size of an existing BoxCollider with local-space values, and ignores a null
        /// collider. SetBoxColliderCenter takes the same four arguments for the center.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetBoxColliderSize(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                BoxCollider bc;
                float x;
                float y;
                float z;

                translator.GetByType(L, 1, out bc);
                translator.GetByType(L, 2, out x);
                translator.GetByType(L, 3, out y);
                translator.GetByType(L, 4, out z);
                if (bc != null)
                {
                    bc.size = new Vector3(x, y, z);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Moves the center of an existing BoxCollider in its local space, and ignores a null
        /// collider.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetBoxColliderCenter(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                BoxCollider bc;
                float x;
                float y;
                float z;

                translator.GetByType(L, 1, out bc);
                translator.GetByType(L, 2, out x);
                translator.GetByType(L, 3, out y);
                translator.GetByType(L, 4, out z);
                if (bc != null)
                {
                    bc.center = new Vector3(x, y, z);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Renames the object. A null object is ignored and no value is returned either way.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetGameObjectName(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                string name;
                translator.GetByType(L, 1, out gameObject);
                translator.GetByType(L, 2, out name);
                if (gameObject == null)
                {
                    return 0;
                }
                if (gameObject != null)
                {
                    gameObject.name = name;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Sets the rotation relative to the parent from Euler angles in degrees, in the order
        /// pitch (x), yaw (y), roll (z).
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetRotation(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                float pitch;
                float yaw;
                float roll;
                translator.GetByType(L, 1, out gameObject);
                translator.GetByType(L, 2, out pitch);
                translator.GetByType(L, 3, out yaw);
                translator.GetByType(L, 4, out roll);

                gameObject.transform.localEulerAngles = new Vector3(pitch, yaw, roll);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Takes the same Euler inputs as SetRotation, but assigns the world rotation, so the
        /// parent's rotation does not add to the result.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetGlobalRotation(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                float pitch;
                float yaw;
                float roll;
                translator.GetByType(L, 1, out gameObject);
                translator.GetByType(L, 2, out pitch);
                translator.GetByType(L, 3, out yaw);
                translator.GetByType(L, 4, out roll);

                gameObject.transform.rotation = Quaternion.Euler(pitch, yaw, roll);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Turns off clipping on an NGUI panel so its widgets also draw outside the panel bounds.
        /// SetPanelClipSoftClip switches it back to soft clipping.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetPanelClipNone(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIPanel panel;
                translator.GetByType(L, 1, out panel);
                panel.clipping = UIDrawCall.Clipping.None;
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Selects soft clipping. The clip region already set on the panel is kept.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetPanelClipSoftClip(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIPanel panel;
                translator.GetByType(L, 1, out panel);
                panel.clipping = UIDrawCall.Clipping.SoftClip;
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Sets the position relative to the parent. GetLocalPosition reads it back, and
        /// SetGlobalPosition is the world-space counterpart.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetPosition(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                float x;
                float y;
                float z;
                translator.GetByType(L, 1, out gameObject);
                translator.GetByType(L, 2, out x);
                translator.GetByType(L, 3, out y);
                translator.GetByType(L, 4, out z);

                gameObject.transform.localPosition = new Vector3(x, y, z);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Returns the local position as three numbers x, y and z. The object is not checked, so
        /// null goes to the catch.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetLocalPosition(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                LuaDLL.lua_pushnumber(L, gameObject.transform.localPosition.x);
                LuaDLL.lua_pushnumber(L, gameObject.transform.localPosition.y);
                LuaDLL.lua_pushnumber(L, gameObject.transform.localPosition.z);
                return 3;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Sets the world position, so the result does not depend on where the parent is.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetGlobalPosition(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                float x;
                float y;
                float z;
                translator.GetByType(L, 1, out gameObject);
                translator.GetByType(L, 2, out x);
                translator.GetByType(L, 3, out y);
                translator.GetByType(L, 4, out z);

                gameObject.transform.position = new Vector3(x, y, z);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Arguments: 1 is the object to move, 2 a reference object, 3 a factor, and optionally 4
        /// and 5 local x and y nudges. The moved object's world position becomes the reference's
        /// world position times the factor, and then the nudges are added to its local x and y.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetTargetPosition(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject child;
                GameObject parent;
                float factor;
                float offsetX = 0;
                float offsetY = 0;
                translator.GetByType(L, 1, out child);
                translator.GetByType(L, 2, out parent);
                translator.GetByType(L, 3, out factor);
                // Optional arguments are read only when the stack holds them, so a call with three
                // arguments leaves both nudges at 0.
                if (LuaDLL.lua_gettop(L) > 3)
                {
                    translator.GetByType(L, 4, out offsetX);
                }
                if (LuaDLL.lua_gettop(L) > 4)
                {
                    translator.GetByType(L, 5, out offsetY);
                }
                // The factor scales every component. A reference at (10, 4, 0) with factor 0.5
                // gives (5, 2, 0), and factor 1 copies the position.
                child.transform.position = parent.transform.position*factor;
                // The local position is rewritten only when a nudge is nonzero. With offsetX 3 and
                // offsetY -1, a local position of (5, 2, 0) becomes (8, 1, 0); z never changes.
                if (offsetX != 0 || offsetY != 0)
                {
                    child.transform.localPosition = new Vector3(child.transform.localPosition.x + offsetX,
                                                                child.transform.localPosition.y + offsetY,
                                                                child.transform.localPosition.z);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Adds arguments 2 and 3 to the object's local x and y, leaving z unchanged. Unlike
        /// SetTargetPosition, both offsets are required and always applied.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetLocalPosOffset(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject child;
                float offsetX = 0;
                float offsetY = 0;
                translator.GetByType(L, 1, out child);
                translator.GetByType(L, 2, out offsetX);
                translator.GetByType(L, 3, out offsetY);
                child.transform.localPosition = new Vector3(child.transform.localPosition.x + offsetX,
                                                            child.transform.localPosition.y + offsetY,
                                                            child.transform.localPosition.z);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Arguments: 1 is the tracked object, 2 the camera that sees it, 3 the object to move, and
        /// 4 a factor. Projects the tracked object to screen space through the given camera, then
        /// converts that screen point back to world space with the game's UiCamera and places
        /// argument 3 there. The body has no try block.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetTargetPositionByCamera(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            GameObject child;
            GameObject parent;
            Camera inCamera;
            float offset;
            translator.GetByType(L, 1, out child);
            translator.GetByType(L, 2, out inCamera);
            translator.GetByType(L, 3, out parent);
            translator.GetByType(L, 4, out offset);
            // WorldToScreenPoint gives pixel x and y plus the distance in front of the camera as
            // z. ScreenToWorldPoint on the UI camera uses that z as its depth.
            var worldPos = inCamera.WorldToScreenPoint(child.transform.position);
            var targetPos = Game.Instance().UiCamera.ScreenToWorldPoint(worldPos);
            // z is set to 0 after the conversion, so the point lies on the z = 0 plane before the
            // factor scales it. A factor of 1 keeps the converted point as it is.
            targetPos.z = 0;
            parent.transform.position = targetPos*offset;
            return 0;
        }

        /// <summary>
        /// Arguments: 1 is the object, 2 to 4 the position, and 5 to 7 a facing direction. Both are
        /// applied in world space: the object is moved, then rotated so its forward axis points
        /// along the direction with world up as up. A null object is ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetLocalPosAndDir(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                float posX;
                float posY;
                float posZ;
                float dirX;
                float dirY;
                float dirZ;
                translator.GetByType(L, 1, out gameObject);
                translator.GetByType(L, 2, out posX);
                translator.GetByType(L, 3, out posY);
                translator.GetByType(L, 4, out posZ);
                translator.GetByType(L, 5, out dirX);
                translator.GetByType(L, 6, out dirY);
                translator.GetByType(L, 7, out dirZ);
                if (gameObject != null)
                {
                    gameObject.transform.position = new Vector3(posX, posY, posZ);
                    gameObject.transform.rotation = Quaternion.LookRotation(new Vector3(dirX, dirY, dirZ));
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Writes width and height into the local x and y scale. The Vector2 converts to a Vector3
        /// with z of 0, so the z scale is set to 0 too.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetSize(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                float width;
                float height;
                translator.GetByType(L, 1, out gameObject);
                translator.GetByType(L, 2, out width);
                translator.GetByType(L, 3, out height);
                gameObject.transform.localScale = new Vector2(width, height);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Moves the object to the given index among its parent's children. SetFirstSiblingIndex
        /// and SetLastSiblingIndex below move it to either end.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetSiblingIndex(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                int index;
                translator.GetByType(L, 2, out index);
                gameObject.transform.SetSiblingIndex(index);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetFirstSiblingIndex(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                gameObject.transform.SetAsFirstSibling();
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetLastSiblingIndex(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                gameObject.transform.SetAsLastSibling();
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Returns activeInHierarchy, which is false when the object or any ancestor is inactive.
        /// Returns no values, which Lua reads as nil, for a null object. IsActive is the activeSelf
        /// counterpart.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int IsActiveInHierichy(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                if (go == null)
                {
                    return 0;
                }
                LuaDLL.lua_pushboolean(L, go.activeInHierarchy);
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
            return 1;
        }

        /// <summary>
        /// Enables or disables only the first Collider that GetComponent finds on the object
        /// itself. Other colliders and children are left alone.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetColliderActive(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                bool state;
                translator.GetByType(L, 2, out state);
                Collider c = gameObject.GetComponent<Collider>();
                if (c != null)
                {
                    c.enabled = state;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Disables every CP_BtnCtrl and every Collider on the object and its descendants, so the
        /// subtree stops reacting to input. GetComponentsInChildren without the includeInactive
        /// flag skips inactive objects, so components under inactive children stay enabled. It
        /// takes no state argument and only ever disables.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetColliderInactive(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                CP_BtnCtrl[] bts = gameObject.GetComponentsInChildren<CP_BtnCtrl>();
                if (bts != null)
                {
                    for (int i = 0; i < bts.Length; i++)
                    {
                        bts[i].enabled = false;
                    }
                }
                Collider[] cs = gameObject.GetComponentsInChildren<Collider>();
                if (cs != null)
                {
                    for (int i = 0; i < cs.Length; i++)
                    {
                        cs[i].enabled = false;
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
        /// Passes the state to CP_BtnCtrl.SetActive on the object itself. Objects without that
        /// component are ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetButtonActive(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                bool state;
                translator.GetByType(L, 2, out state);
                CP_BtnCtrl bt = gameObject.GetComponent<CP_BtnCtrl>();
                if (bt != null)
                {
                    bt.SetActive(state);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Assigns a tag string. Unity throws when the tag is not defined in the project's tag
        /// list, and the catch passes that exception to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetTag(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                string tag;
                translator.GetByType(L, 2, out tag);
                gameObject.tag = tag;
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Has the same effect as SetRotation: sets the local Euler angles x, y and z in degrees.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetLocalEulerAngle(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                float x;
                float y;
                float z;
                translator.GetByType(L, 1, out gameObject);
                translator.GetByType(L, 2, out x);
                translator.GetByType(L, 3, out y);
                translator.GetByType(L, 4, out z);

                gameObject.transform.localEulerAngles = new Vector3(x, y, z);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Takes only the object and passes its current layer to UnityTools.SetLayerRecursively as
        /// the layer to apply. To move a whole tree to a new layer, call SetLayer first and then
        /// this.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetLayerRecursively(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                UnityTools.SetLayerRecursively(gameObject, gameObject.layer);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Sets the layer of this object only, as an index from 0 to 31, which Unity enforces.
        /// Descendants keep their layers.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetLayer(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                int layer;
                translator.GetByType(L, 2, out layer);
                gameObject.layer = layer;
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Accepts any UnityEngine.Object, not only GameObjects, and hands it to
        /// DestroyObjectCollecter.Add instead of destroying it here. Null and already destroyed
        /// objects fail the Unity null comparison and are skipped. Returns nothing and has no try
        /// block.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int DestroyObject(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            UnityEngine.Object gameObj;
            translator.GetByType(L, 1, out gameObj);
            if (gameObj != null)
            {
                DestroyObjectCollecter.Add(gameObj);
            }
            return 0;
        }

        /// <summary>
        /// Searches the object's hierarchy by name through UnityTools.FindRecursive. On success it
        /// always returns one value, the result, even when that is null.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int FindRecursive(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                string name;
                translator.GetByType(L, 2, out name);
                GameObject child = UnityTools.FindRecursive(gameObject, name);
                translator.PushByType(L, child);
                return 1;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Batch lookup. Argument 1 is the parent, followed by pairs of child name and component
        /// name. Returns one value per pair in argument order: nil for a missing child, the child
        /// when the component name is empty, and otherwise the named component. For example, (root,
        /// "Icon", "UISprite", "Bg", "") returns Icon's UISprite and the Bg GameObject.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int FindObjects(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int n = LuaDLL.lua_gettop(L);
                // Each pair pushes one value, so the stack needs room for (n - 1) / 2 more slots;
                // with n = 5 that is 2. When Lua cannot grow the stack, the call logs an error and
                // returns no results.
                if (!LuaDLL.lua_checkstack(L, (n - 1)/2))
                {
                    Debug.LogError("FindObjects Lua stack overflow!!");
                    return 0;
                }
                int r = 0;
                GameObject parent;
                translator.GetByType(L, 1, out parent);
                for (int i = 2; i < n + 1; i += 2)
                {
                    string objectName;
                    translator.GetByType(L, i, out objectName);
                    // FindChild is tried first and FindRecursive only when it returns null, so a
                    // FindChild match wins over one that FindRecursive would find.
                    GameObject childObject = UnityTools.FindChild(parent, objectName);
                    if (childObject == null)
                    {
                        childObject = UnityTools.FindRecursive(parent, objectName);
                    }
                    if (childObject == null)
                    {
                        // Pushing nil keeps results aligned with their pairs, so a missing child
                        // does not shift later results to earlier positions.
                        translator.push(L, null);
                    }
                    else
                    {
                        string componentName;
                        translator.GetByType(L, i + 1, out componentName);
                        if (componentName.Length == 0)
                        {
                            translator.PushByType(L, childObject);
                        }
                        else
                        {
                            translator.PushByType(L, childObject.GetComponent(componentName));
                        }
                    }
                    // r counts one result per pair whichever branch ran, which matches the number
                    // of values pushed.
                    ++r;
                }
                return r;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Returns the main camera's EventCamera component. Returns no values when the camera or
        /// the component is missing.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetCameraEvent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                Camera mainCamera = Camera.main;
                if (mainCamera != null)
                {
                    EventCamera com = mainCamera.GetComponent<EventCamera>();
                    if (com != null)
                    {
                        translator.PushByType(L, com);
                        return 1;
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
        /// Calls SetActive only when activeSelf differs from the requested state, so repeated calls
        /// with the same value do nothing. A null object is ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetActive(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                translator.GetByType(L, 1, out gameObject);
                bool state;
                translator.GetByType(L, 2, out state);
                if (gameObject != null)
                {
                    if (gameObject.activeSelf != state)
                    {
                        gameObject.SetActive(state);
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
        /// Returns activeSelf, the object's own flag, which can be true while an inactive ancestor
        /// hides the object. Returns no values for a null object.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int IsActive(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                if (go == null)
                {
                    return 0;
                }
                LuaDLL.lua_pushboolean(L, go.activeSelf);
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
            return 1;
        }

        /// <summary>
        /// Returns false exactly when the world position equals UnityTools.S_INVALID_POS, the
        /// marker that SetInvalidPosition writes. Unity's Vector3 equality is approximate, so
        /// positions very close to the marker also count as invalid.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int IsPositionValid(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                LuaDLL.lua_pushboolean(L, go.transform.position != UnityTools.S_INVALID_POS);
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
            return 1;
        }

        /// <summary>
        /// Moves the object to the S_INVALID_POS marker, so IsPositionValid reports false until the
        /// object is placed somewhere else.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetInvalidPosition(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                go.transform.position = UnityTools.S_INVALID_POS;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        /// <summary>
        /// Unity overloads == for its objects, so this is true both for a nil argument and for an
        /// object destroyed while Lua still holds a reference to it.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int IsDestroyed(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                LuaDLL.lua_pushboolean(L, go == null);
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
            return 1;
        }

        /// <summary>
        /// Returns the world position as three numbers, or no values for a null object.
        /// GetLocalPosition is the parent-relative variant.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetPosition(IntPtr L)
        {
            {
                ObjectTranslator translator = ObjectTranslator.FromState(L);

                try
                {
                    GameObject go;
                    translator.GetByType(L, 1, out go);
                    if (go != null)
                    {
                        LuaDLL.lua_pushnumber(L, go.transform.position.x);
                        LuaDLL.lua_pushnumber(L, go.transform.position.y);
                        LuaDLL.lua_pushnumber(L, go.transform.position.z);
                        return 3;
                    }
                    return 0;
                }
                catch (Exception e)
                {
                    translator.throwError(L, e);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns the local Euler angles in degrees as three numbers, or nothing for a null
        /// object. Unity reports each angle in the 0 to 360 range, so an angle set as -90 is read
        /// back as 270.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetLocalEulerAngles(IntPtr L)
        {
            {
                ObjectTranslator translator = ObjectTranslator.FromState(L);

                try
                {
                    GameObject go;
                    translator.GetByType(L, 1, out go);
                    if (go != null)
                    {
                        LuaDLL.lua_pushnumber(L, go.transform.localEulerAngles.x);
                        LuaDLL.lua_pushnumber(L, go.transform.localEulerAngles.y);
                        LuaDLL.lua_pushnumber(L, go.transform.localEulerAngles.z);
                        return 3;
                    }
                    return 0;
                }
                catch (Exception e)
                {
                    translator.throwError(L, e);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Wraps GameObject.Find, which matches a name or a slash-separated path and finds only
        /// active objects. The result is pushed even when nothing was found.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GameObject_Find(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            try
            {
                string goName;
                translator.GetByType(L, 1, out goName);
                var ret = GameObject.Find(goName);
                translator.PushByType(L, ret);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Returns a Lua table of the direct children in sibling order, built by pushList2Table.
        /// Grandchildren are not included, and a null object gives no values.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetChildrenGameObject(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                if (go != null)
                {
                    var childrenArray = new ArrayList();
                    Transform tChild;
                    int i = 0;
                    for (; i < go.transform.childCount; i++)
                    {
                        tChild = go.transform.GetChild(i);
                        // Unity's bool conversion of the transform skips any child that has
                        // already been destroyed.
                        if (tChild)
                        {
                            childrenArray.Add(tChild.gameObject);
                        }
                    }
                    translator.pushList2Table(L, childrenArray);
                    return 1;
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
        /// Creates an empty, active object with the given name at the scene root and returns it.
        /// The transform is set explicitly to the origin, identity rotation and unit scale.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int CreateGameObject(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string name;
                translator.GetByType(L, 1, out name);
                var newGo = new GameObject(name);
                Transform t = newGo.transform;
                t.position = Vector3.zero;
                t.rotation = Quaternion.identity;
                t.localScale = Vector3.one;
                translator.PushByType(L, newGo);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Arguments: 1 is the object, 2 the radius, 3 the speed, 4 the base offset, 5 the
        /// acceleration, 6 the angular speed, and 7 auto repath. Reuses the object's NavMeshAgent
        /// or adds one, then writes every setting. It returns no values, even on success.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int AddNavMeshAgent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObject;
                float _radius;
                float _speed;
                float _baseOffset;
                float _acceleration;
                float _angularSpeed;
                bool _autoRepath;
                translator.GetByType(L, 1, out gameObject);
                translator.GetByType(L, 2, out _radius);
                translator.GetByType(L, 3, out _speed);
                translator.GetByType(L, 4, out _baseOffset);
                translator.GetByType(L, 5, out _acceleration);
                translator.GetByType(L, 6, out _angularSpeed);
                translator.GetByType(L, 7, out _autoRepath);

                UnityEngine.AI.NavMeshAgent navmeshAgent = gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
                if (navmeshAgent == null)
                {
                    navmeshAgent = gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
                }
                if (navmeshAgent == null)
                {
                    return 0;
                }
                navmeshAgent.radius = _radius;
                navmeshAgent.speed = _speed;
                navmeshAgent.baseOffset = _baseOffset;
                navmeshAgent.acceleration = _acceleration;
                navmeshAgent.angularSpeed = _angularSpeed;
                navmeshAgent.autoRepath = _autoRepath;
                // Obstacle avoidance is always set to none for agents set up here, overwriting any
                // earlier value.
                navmeshAgent.obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.NoObstacleAvoidance;

                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Enables or disables the object's NavMeshAgent. Objects without one are ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetNavMeshAgentEnabled(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                bool state;
                translator.GetByType(L, 2, out state);
                UnityEngine.AI.NavMeshAgent navmesh = go.GetComponent<UnityEngine.AI.NavMeshAgent>();
                if (navmesh != null)
                {
                    navmesh.enabled = state;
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
        /// Adds a new CameraCtrl on every call, sets its enabled state through SetEnable, and
        /// returns it. SetCameraCtrlEnable takes this returned controller. A null object gives no
        /// values.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int AddCameraCtrl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                bool bEnable;
                translator.GetByType(L, 2, out bEnable);
                if (go != null)
                {
                    CameraCtrl ctrl = go.AddComponent<CameraCtrl>();
                    ctrl.SetEnable(bEnable);
                    translator.PushByType(L, ctrl);
                    return 1;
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
        /// Toggles a controller obtained from AddCameraCtrl through its SetEnable. A null
        /// controller is ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetCameraCtrlEnable(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                CameraCtrl cameraCtrl;
                translator.GetByType(L, 1, out cameraCtrl);
                bool bEnable;
                translator.GetByType(L, 2, out bEnable);
                if (cameraCtrl != null)
                {
                    cameraCtrl.SetEnable(bEnable);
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
        /// Arguments: 1 to 3 are red, green and blue in the 0 to 1 range, 4 the start distance, and
        /// 5 the end distance. Sets the global fog colour with alpha 1 and the start and end
        /// distances, which Unity uses in linear fog mode. It does not turn fog on or change its
        /// mode.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetFogInfo(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                float r;
                translator.GetByType(L, 1, out r);
                float g;
                translator.GetByType(L, 2, out g);
                float b;
                translator.GetByType(L, 3, out b);
                float start;
                translator.GetByType(L, 4, out start);
                float end;
                translator.GetByType(L, 5, out end);
                RenderSettings.fogStartDistance = start;
                RenderSettings.fogEndDistance = end;
                RenderSettings.fogColor = new Color(r, g, b);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Adds a new FixedRotCameraCtrl, starts it with ResetCamera using the clip area read as a
        /// float, and returns it. The returned controller is the first argument of
        /// SetFixedRotCameraFocalPos, PanFixedRotCameraFocalPos, SetClampArea and the two functions
        /// below.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int AddFixedRotCameraCtrl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                float clipArea;
                translator.GetByType(L, 2, out clipArea);
                if (go != null)
                {
                    FixedRotCameraCtrl ctrl = go.AddComponent<FixedRotCameraCtrl>();
                    ctrl.ResetCamera(clipArea);
                    translator.PushByType(L, ctrl);
                    return 1;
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
        /// Passes the flag to the controller's SetEnable. IsFixedRotCameraCtrlEnable reads it back,
        /// and a null controller is ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetFixedRotCameraCtrlEnable(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                FixedRotCameraCtrl cameraCtrl;
                translator.GetByType(L, 1, out cameraCtrl);
                bool bEnable;
                translator.GetByType(L, 2, out bEnable);
                if (cameraCtrl != null)
                {
                    cameraCtrl.SetEnable(bEnable);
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
        /// Returns the controller's IsEnabled result as a boolean, or no values for a null
        /// controller.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int IsFixedRotCameraCtrlEnable(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                FixedRotCameraCtrl cameraCtrl;
                translator.GetByType(L, 1, out cameraCtrl);
                if (cameraCtrl != null)
                {
                    bool state = cameraCtrl.IsEnabled();
                    translator.PushByType(L, state);
                    return 1;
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
        /// Adds a trigger BoxCollider and a Rigidbody that is kinematic and ignores gravity. Being
        /// kinematic keeps physics from moving the object, and being a trigger keeps the box from
        /// pushing other bodies, so the object only takes part in raycasts and trigger contacts.
        /// Each call adds another box. When a Rigidbody already exists, Unity refuses a second one
        /// and AddComponent returns null, which the check below skips.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int AddColliderAndRigidbody(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                // Add raycastable collider
                BoxCollider colider = go.AddComponent<BoxCollider>();
                if (colider != null)
                {
                    colider.isTrigger = true;
                    colider.enabled = true;
                }

                // Add rigidbody
                Rigidbody rigidbody = go.AddComponent<Rigidbody>();
                if (rigidbody != null)
                {
                    rigidbody.useGravity = false;
                    rigidbody.isKinematic = true;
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
        /// Returns three numbers, the x, y and z of the point
        /// UnityTools.GetRandomPositionAroundTarget picks from the object's transform and the
        /// radius.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int GetRandomPositionAroundTarget(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject obj;
                translator.GetByType(L, 1, out obj);
                float radius;
                translator.GetByType(L, 2, out radius);
                Vector3 dest = UnityTools.GetRandomPositionAroundTarget(obj.transform, radius);
                translator.PushByType(L, dest.x);
                translator.PushByType(L, dest.y);
                translator.PushByType(L, dest.z);
                return 3;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Arguments: hour, minute, second, and an optional clip name that defaults to dance1.
        /// Writes the same time and clip into every AnimationOnTime entry of every AnimationQueuer
        /// that FindObjectsOfType returns. That call covers active objects in loaded scenes only.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetDanceParam(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int hour;
                translator.GetByType(L, 1, out hour);
                int minute;
                translator.GetByType(L, 2, out minute);
                int second;
                translator.GetByType(L, 3, out second);
                string clipName;
                if (LuaDLL.lua_gettop(L) >= 4)
                {
                    translator.GetByType(L, 4, out clipName);
                }
                else
                {
                    clipName = "dance1";
                }
                AnimationQueuer[] queuers = UnityEngine.Object.FindObjectsOfType(typeof (AnimationQueuer)) as AnimationQueuer[];
                for (int i = 0, iLen = queuers.Length; i < iLen; ++i)
                {
                    AnimationOnTime[] animations = queuers[i].timerAnimations;
                    // Queuers without timed animations are skipped. Every entry of the others is
                    // overwritten, so per-entry times set elsewhere are replaced by the single
                    // value.
                    if (animations == null || animations.Length <= 0)
                    {
                        continue;
                    }
                    for (int j = 0, jLen = animations.Length; j < jLen; ++j)
                    {
                        animations[j].hour = hour;
                        animations[j].minutes = minute;
                        animations[j].seconds = second;
                        animations[j].clipName = clipName;
                    }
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
        /// Passes the transforms of arguments 1 and 2 to UnityTools.AdjustSrcOrientationToTargart.
        /// Both objects are required, and a null one goes to the catch.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int AdjustSrcOrientationToTargart(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject src;
                translator.GetByType(L, 1, out src);
                GameObject target;
                translator.GetByType(L, 2, out target);
                UnityTools.AdjustSrcOrientationToTargart(src.transform, target.transform);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Clears isStopped so the agent moves along its path again; NavAgentStop sets the flag.
        /// Objects without an agent are ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int NavAgentResume(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject npcGameObject;
                translator.GetByType(L, 1, out npcGameObject);
                UnityEngine.AI.NavMeshAgent agent = npcGameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
                if (agent == null)
                {
                    return 0;
                }
                agent.isStopped = false;
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Sets isStopped so the agent halts while keeping its destination, which NavAgentResume
        /// then continues toward.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int NavAgentStop(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject npcGameObject;
                translator.GetByType(L, 1, out npcGameObject);
                UnityEngine.AI.NavMeshAgent agent = npcGameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
                if (agent == null)
                {
                    return 0;
                }
                agent.isStopped = true;
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Returns the agent's destination as three numbers, or no values when the object has no
        /// agent.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int GetNavMeshAgentDest(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject npcGameObject;
                translator.GetByType(L, 1, out npcGameObject);
                UnityEngine.AI.NavMeshAgent agent = npcGameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
                if (agent == null)
                {
                    return 0;
                }
                translator.PushByType(L, agent.destination.x);
                translator.PushByType(L, agent.destination.y);
                translator.PushByType(L, agent.destination.z);
                return 3;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Sets the agent's destination from three numbers, after which the agent plans a path to
        /// it. Objects without an agent are ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetNavMeshAgentDest(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject npcGameObject;
                translator.GetByType(L, 1, out npcGameObject);
                float x;
                float y;
                float z;
                translator.GetByType(L, 2, out x);
                translator.GetByType(L, 3, out y);
                translator.GetByType(L, 4, out z);
                UnityEngine.AI.NavMeshAgent agent = npcGameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
                if (agent == null)
                {
                    return 0;
                }
                agent.destination = new Vector3(x, y, z);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Arguments: the object and a distance. Returns four values: whether the object is
        /// strictly closer than the distance to its agent's destination, then its world x, y and z,
        /// so Lua gets the position in the same call. Returns no values when there is no agent.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int IsCloseToNavDst(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject npcGameObject;
                translator.GetByType(L, 1, out npcGameObject);
                float dis;
                translator.GetByType(L, 2, out dis);
                UnityEngine.AI.NavMeshAgent agent = npcGameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
                if (agent == null)
                {
                    return 0;
                }
                Vector3 dest = agent.destination;
                Vector3 pos = npcGameObject.transform.position;
                // Comparing squared lengths avoids a square root, and the height difference counts
                // too. For an object at (0, 0, 0) with destination (3, 0, 4), disSqr is 25. With
                // distance 5 the test 25 < 25 is false, and with 5.1 it is true.
                float disSqr = (dest - pos).sqrMagnitude;
                bool isClose = false;
                if (disSqr < dis*dis)
                {
                    isClose = true;
                }
                translator.PushByType(L, isClose);
                translator.PushByType(L, pos.x);
                translator.PushByType(L, pos.y);
                translator.PushByType(L, pos.z);
                return 4;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Picks what lies under the pointer and returns five values: a state, an NPC id, and the
        /// picked point's x, y and z. State 1 means an NPC was hit, state 2 means ground, and state
        /// 0 means nothing was picked. Argument 1, cameraHeight, is used only by the final plane
        /// pick.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int GetPickInfo(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                Vector3 point = Vector3.zero;
                GameObject go;
                int state = 0;
                int npcId = 0;
                float cameraHeight;
                translator.GetByType(L, 1, out cameraHeight);
                // The checks run in priority order, so an NPC wins over the ground behind it, and
                // the navigation-mesh pick wins over the plane pick.
                if (UnityTools.GetPickByNpc(out point, out go))
                {
                    state = 1;
                    // The NPC id comes from the hit object or its ancestors, and DynamicNPC is
                    // preferred over DungeonNPC. A hit object without a parent keeps id 0, as does
                    // an NPC hit without either component.
                    if (go.transform.parent != null)
                    {
                        DynamicNPC dynamic = go.GetComponentInParent<DynamicNPC>();
                        if (dynamic != null)
                        {
                            npcId = dynamic.id;
                        }
                        else
                        {
                            DungeonNPC dungeon = go.GetComponentInParent<DungeonNPC>();
                            if (dungeon != null)
                            {
                                npcId = dungeon.id;
                            }
                        }
                    }
                }
                else if (UnityTools.GetPickByNavMesh(out point, EnumDefines.ELayer.CityTerrainPick))
                {
                    // This ground pick is restricted to the CityTerrainPick layer passed to
                    // GetPickByNavMesh.
                    state = 2;
                }
                else if (UnityTools.GetPickByPlane(out point, cameraHeight))
                {
                    // The plane pick is the last resort and also reports state 2, so Lua cannot
                    // tell it apart from a navigation-mesh hit.
                    state = 2;
                }
                translator.PushByType(L, state);
                translator.PushByType(L, npcId);
                translator.PushByType(L, point.x);
                translator.PushByType(L, point.y);
                translator.PushByType(L, point.z);
                return 5;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Returns the object UnityTools.GetPickedGameObject picks for the layer argument, or no
        /// values when nothing is picked.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int GetHitGameObject(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                int layer;
                translator.GetByType(L, 1, out layer);
                if (UnityTools.GetPickedGameObject(layer, out go))
                {
                    translator.PushByType(L, go);
                    return 1;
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
        /// Returns the fief camera's mode as an integer enum value. Returns no values when
        /// Game.Instance() has no fief camera control.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int GetFiefCameraMode(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                FiefCameraControl control = Game.Instance().GetFiefCameraCtrl();
                if (control != null)
                {
                    int mode = (int) control.GetCameraMode();
                    translator.PushByType(L, mode);
                    return 1;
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
        /// Arguments: target x, y and z, an immediate flag, and a multiplier. Returns the time the
        /// control reports for switching to close mode. MoveFiefCamera uses the same argument
        /// layout.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int ActiveFiefCloseMode(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                FiefCameraControl control = Game.Instance().GetFiefCameraCtrl();
                if (control != null)
                {
                    float x;
                    float y;
                    float z;
                    translator.GetByType(L, 1, out x);
                    translator.GetByType(L, 2, out y);
                    translator.GetByType(L, 3, out z);
                    bool immediate;
                    translator.GetByType(L, 4, out immediate);
                    float multiple;
                    translator.GetByType(L, 5, out multiple);
                    float time = control.ActiveCloseMode(new Vector3(x, y, z), immediate, multiple);
                    translator.PushByType(L, time);
                    return 1;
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
        /// Switches the fief camera to distant mode, which takes no arguments, and returns the time
        /// the control reports.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int ActiveFiefDistantMode(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                FiefCameraControl control = Game.Instance().GetFiefCameraCtrl();
                if (control != null)
                {
                    float time = control.ActiveDistantMode();
                    translator.PushByType(L, time);
                    return 1;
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
        /// Takes a two-dimensional x, y input, unlike the three-axis close and move calls, and
        /// returns the time the control reports.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int ActiveFiefMovingMode(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                FiefCameraControl control = Game.Instance().GetFiefCameraCtrl();
                if (control != null)
                {
                    float x;
                    float y;
                    translator.GetByType(L, 1, out x);
                    translator.GetByType(L, 2, out y);
                    float time = control.ActiveMovingMode(new Vector2(x, y));
                    translator.PushByType(L, time);
                    return 1;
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
        /// Takes the same arguments as ActiveFiefCloseMode but passes them to MoveCamera, and
        /// returns the time the control reports.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int MoveFiefCamera(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                FiefCameraControl control = Game.Instance().GetFiefCameraCtrl();
                if (control != null)
                {
                    float x;
                    float y;
                    float z;
                    translator.GetByType(L, 1, out x);
                    translator.GetByType(L, 2, out y);
                    translator.GetByType(L, 3, out z);
                    bool immediate;
                    translator.GetByType(L, 4, out immediate);
                    float multiple;
                    translator.GetByType(L, 5, out multiple);
                    float time = control.MoveCamera(new Vector3(x, y, z), immediate, multiple);
                    translator.PushByType(L, time);
                    return 1;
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
        /// Starts or stops the fief camera shake. The flag is read before the control check, and
        /// nothing is returned either way.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int ShakeFiefCamera(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                FiefCameraControl control = Game.Instance().GetFiefCameraCtrl();
                bool state;
                translator.GetByType(L, 1, out state);
                if (control != null)
                {
                    control.ShakeCamera(state);
                    return 0;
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
        /// Sets or clears a building's highlight through the fief camera control. A missing control
        /// or a null object is ignored silently.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetBuildingHighlight(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                FiefCameraControl control = Game.Instance().GetFiefCameraCtrl();
                if (control != null)
                {
                    GameObject go;
                    translator.GetByType(L, 1, out go);
                    bool state;
                    translator.GetByType(L, 2, out state);
                    if (go != null)
                    {
                        control.SetBuildingHighlight(go, state);
                    }
                    return 0;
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
        /// Unlike the other fief functions, this one does not use the camera control. It finds
        /// FiefKingdomControl on the given object and passes the integer to SetKingdom, ignoring a
        /// missing object or component.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetFiefKingdom(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                int explkingdom;
                translator.GetByType(L, 2, out explkingdom);
                if (go == null)
                {
                    return 0;
                }
                var control = go.GetComponent<FiefKingdomControl>();
                if (control == null)
                {
                    return 0;
                }
                control.SetKingdom(explkingdom);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Passes an integer selector to the fief control's SetWallMaterial. Nothing happens
        /// without a control.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetFiefWall(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                FiefCameraControl control = Game.Instance().GetFiefCameraCtrl();
                if (control != null)
                {
                    int wallMaterial;
                    translator.GetByType(L, 1, out wallMaterial);
                    control.SetWallMaterial(wallMaterial);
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
        /// Resolves a type name through UnityTools.GetTypeByName and returns the Type object. The
        /// body has no try block.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int GetComponentType(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            string componentName;
            translator.GetByType(L, 1, out componentName);
            Type type = UnityTools.GetTypeByName(componentName);
            translator.PushByType(L, type);
            return 1;
        }

        /// <summary>
        /// Returns true when GetComponent with the type name finds a component on the object
        /// itself; children are not searched. The body has no try block.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int HasComponent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            GameObject go;
            translator.GetByType(L, 1, out go);
            string componentName;
            translator.GetByType(L, 2, out componentName);
            Component component = go.GetComponent(componentName);
            translator.PushByType(L, component != null);
            return 1;
        }

        /// <summary>
        /// Adds a component whose type is resolved by name with the same lookup as
        /// GetComponentType, and returns the new component.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int AddComponent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            GameObject go;
            translator.GetByType(L, 1, out go);
            string componentName;
            translator.GetByType(L, 2, out componentName);
            Type type = UnityTools.GetTypeByName(componentName);
            Component component = go.AddComponent(type);
            translator.PushByType(L, component);
            return 1;
        }

        /// <summary>
        /// Returns the named component on the object itself. Returns no values when the object is
        /// null or lacks the component.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int GetComponent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            GameObject go;
            translator.GetByType(L, 1, out go);
            if (go == null)
            {
                return 0;
            }
            string componentName;
            translator.GetByType(L, 2, out componentName);
            Component component = go.GetComponent(componentName);
            if (component != null)
            {
                translator.PushByType(L, component);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns every matching component on the object and its active descendants as separate
        /// return values, not as a table, so three matches give Lua three values. A null object
        /// gives none.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int GetComponentsInChildren(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                if (go == null)
                {
                    return 0;
                }
                string componentTypeName;
                translator.GetByType(L, 2, out componentTypeName);
                // Type.GetType needs an assembly-qualified name for types outside the executing
                // assembly and mscorlib. Unlike the UnityTools lookup in GetComponentType, a name
                // that does not resolve returns no values.
                Type componentType = Type.GetType(componentTypeName);
                if (componentType != null)
                {
                    Component[] componentArray = go.GetComponentsInChildren(componentType);
                    for (int i = 0; i < componentArray.Length; ++i)
                    {
                        translator.PushByType(L, componentArray[i]);
                    }
                    return componentArray.Length;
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
        /// Calls Play on the object's UIFiefResourceAnimation. Null objects and objects without
        /// that component are ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int PlayFiefResourceAnimation(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                if (go == null)
                {
                    return 0;
                }
                UIFiefResourceAnimation ani = go.GetComponent<UIFiefResourceAnimation>();
                if (ani == null)
                {
                    return 0;
                }
                ani.Play();
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Moves nothing. It returns the agent's isOnNavMesh flag, and true when the object is null
        /// or has no agent, so only an agent that is off the mesh yields false.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int AdjustNavmeshAgentPostion(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                if (go != null)
                {
                    UnityEngine.AI.NavMeshAgent navMeshAgent = go.GetComponent<UnityEngine.AI.NavMeshAgent>();
                    if (navMeshAgent != null)
                    {
                        translator.PushByType(L, navMeshAgent.isOnNavMesh);
                        return 1;
                    }
                }
                translator.PushByType(L, true);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Casts a ray from the main camera through the mouse position. Returns the hit object and
        /// the hit point as a Vector3, or no values on a miss.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetScreenRayHit(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            int layer;
            translator.GetByType(L, 1, out layer);
            Camera mainCamera = Camera.main;
            if (mainCamera == null)
            {
                return 0;
            }
            Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Layer 0 means no filter: the ray uses the Physics.Raycast defaults, unlimited length
            // and the default raycast layers. Any other value selects that single layer with a
            // 100000-unit range, so 8 becomes mask 256, and the Default layer alone cannot be
            // chosen this way.
            if (layer == 0)
            {
                if (Physics.Raycast(ray, out hit))
                {
                    translator.PushByType(L, hit.transform.gameObject);
                    translator.PushByType(L, hit.point);
                    return 2;
                }
            }
            else
            {
                layer = 1 << layer;
                if (Physics.Raycast(ray, out hit, 100000f, layer))
                {
                    translator.PushByType(L, hit.transform.gameObject);
                    translator.PushByType(L, hit.point);
                    return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the first touch, or the mouse position when there is no touch, scaled so the
        /// screen height spans -1 to 1 with the centre at 0. On a 1920 by 1080 screen, a click at
        /// (960, 540) gives (0, 0) and one at (1920, 1080) gives about (1.78, 1). Both axes are
        /// divided by the height, so x keeps the aspect ratio.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetHitPosition(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            Vector3 clickPos;
            if (Input.touchCount >= 1)
            {
                clickPos = Input.GetTouch(0).position;
            }
            else
            {
                clickPos = Input.mousePosition;
            }
            translator.PushByType(L, (clickPos.x*2 - Screen.width)/Screen.height);
            translator.PushByType(L, (clickPos.y*2 - Screen.height)/Screen.height);
            return 2;
        }

        /// <summary>
        /// Works like GetScreenRayHit, including the layer 0 rule, but casts through the game's
        /// UiCamera. Returns no values when that camera is missing.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetScreenRayHitByUICamera(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            int layer;
            translator.GetByType(L, 1, out layer);
            Camera inCamera = Game.Instance().UiCamera;
            if (inCamera == null)
            {
                return 0;
            }
            Ray ray = inCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (layer == 0)
            {
                if (Physics.Raycast(ray, out hit))
                {
                    translator.PushByType(L, hit.transform.gameObject);
                    translator.PushByType(L, hit.point);
                    return 2;
                }
            }
            else
            {
                layer = 1 << layer;
                if (Physics.Raycast(ray, out hit, 100000f, layer))
                {
                    translator.PushByType(L, hit.transform.gameObject);
                    translator.PushByType(L, hit.point);
                    return 2;
                }
            }
            return 0;
        }

        //根据射线和第几个层计算点击点
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetWorldPosByMouse(IntPtr L)
        {
            // Arguments: a camera and a layer index. Unlike GetScreenRayHit, layer 0 is not
            // special here: it becomes mask 1, the Default layer only. Returns the hit point as
            // one Vector3, or no values when there is no camera or no hit.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            Camera inCamera;
            translator.GetByType(L, 1, out inCamera);
            int layer;
            translator.GetByType(L, 2, out layer);
            if (inCamera != null)
            {
                Vector3 position = Input.mousePosition;
                position.z = 0f;
                Ray ray = inCamera.ScreenPointToRay(position);
                layer = 1 << layer;
                RaycastHit hitInfo;
                if (Physics.Raycast(ray, out hitInfo, 100000f, layer))
                {
                    translator.PushByType(L, hitInfo.point);
                    return 1;
                }
            }
            return 0;
        }

        //根据射线和层号获取响应的层次内的物体
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetHitGameObjectByMouse(IntPtr L)
        {
            // Casts through the UiCamera on one layer and returns the first hit object whose
            // UITexture is opaque at the hit point, so clicks on transparent texels fall through
            // to later hits. RaycastAll does not sort its hits by distance, so when opaque
            // textures overlap, the result depends on array order.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            Camera inCamera = Game.Instance().UiCamera;
            int layer;
            translator.GetByType(L, 1, out layer);
            if (inCamera != null)
            {
                Vector3 position = Input.mousePosition;
                position.z = 0f;
                Ray ray = inCamera.ScreenPointToRay(position);
                layer = 1 << layer;
                RaycastHit[] results = Physics.RaycastAll(ray, 100000f, layer);
                if (results.Length == 0)
                {
                    return 0;
                }
                for (int i = 0; i < results.Length; i++)
                {
                    GameObject hitGameObject = results[i].collider.gameObject;
                    UITexture hitTx = hitGameObject.GetComponent<UITexture>();
                    if (hitTx == null)
                    {
                        continue;
                    }
                    // Both the hit point and the widget's own position are brought into the hit
                    // transform's local space. There the texture's left and bottom edges lie at
                    // that position minus half the width and height.
                    Vector3 hitPointInTextureSpace = results[i].transform.InverseTransformPoint(results[i].point);
                    Vector3 hitTxPostion = results[i].transform.InverseTransformPoint(hitGameObject.transform.position);
                    int width = hitTx.width;
                    int height = hitTx.height;
                    // The factors measure the hit from those edges as a fraction of the size. With
                    // width 100, position 0 and hit x 25, xFactor is (25 + 50) / 100 = 0.75.
                    float xFactor = (hitPointInTextureSpace.x - (hitTxPostion.x - width/2f))/width;
                    float yFactor = (hitPointInTextureSpace.y - (hitTxPostion.y - height/2f))/height;
                    // Hits more than one full texture size from the left or bottom edge, on either
                    // side, are skipped before any pixel is read.
                    if (Mathf.Abs(xFactor) > 1 || Mathf.Abs(yFactor) > 1)
                    {
                        continue;
                    }
                    Texture2D tex2D = hitTx.mainTexture as Texture2D;
                    // A main texture that is not a Texture2D ends the whole search with no result,
                    // instead of moving on to the next hit.
                    if (tex2D == null)
                    {
                        return 0;
                    }
                    // GetPixelBilinear needs a texture that the CPU can read. A sampled alpha
                    // above 0.1 counts as a solid hit.
                    if (tex2D.GetPixelBilinear(xFactor, yFactor).a > 0.1)
                    {
                        translator.PushByType(L, hitGameObject);
                        return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Rotates by the given Euler angles in degrees on top of the current rotation, in the
        /// object's own space, so repeated calls add up. The body has no try block.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int Rotate(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            GameObject rendererObj;
            translator.GetByType(L, 1, out rendererObj);
            float x;
            float y;
            float z;
            translator.GetByType(L, 2, out x);
            translator.GetByType(L, 3, out y);
            translator.GetByType(L, 4, out z);

            rendererObj.transform.Rotate(new Vector3(x, y, z));
            return 0;
        }

        /// <summary>
        /// Takes a Transform and a local x, y, z, turns that local point into a world point with
        /// the transform's position, rotation and scale, and returns it as one Vector3.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int GetWorldPosFromLocal(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            Transform t;
            translator.GetByType(L, 1, out t);
            float x;
            float y;
            float z;
            translator.GetByType(L, 2, out x);
            translator.GetByType(L, 3, out y);
            translator.GetByType(L, 4, out z);
            Vector3 pos = t.TransformPoint(new Vector3(x, y, z));
            translator.PushByType(L, pos);
            return 1;
        }

        /// <summary>
        /// Subscribes a Lua function to an NGUI toggle; on each change it is called with the
        /// toggle's current value. Each call adds another delegate, so registering the same
        /// function twice calls it twice.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int AddToggleOnChangedEvent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction callBack;
                UIToggle tg;
                translator.GetByType(L, 1, out tg);
                translator.GetByType(L, 2, out callBack);
                // The lambda captures both the toggle and the Lua function, so they stay
                // referenced as long as the delegate remains in onChange.
                EventDelegate.Callback evtCallBack = () =>
                    {
                        callBack.Call(tg.value);
                    };
                tg.onChange.Add(new EventDelegate(evtCallBack));
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Clears the toggle's whole onChange list. That removes every delegate added by
        /// AddToggleOnChangedEvent along with any others on the toggle.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int RemoveToggleOnChangedEvent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIToggle tg;
                translator.GetByType(L, 1, out tg);
                tg.onChange.Clear();
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Assigns the toggle's value directly from a boolean. A null toggle goes to the catch.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetToggleStatus(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIToggle tg;
                translator.GetByType(L, 1, out tg);
                bool state;
                translator.GetByType(L, 2, out state);
                tg.value = state;
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Sets the UIRoot's manual width and height. A null root is logged and otherwise ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetUIRootContent(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIRoot ui;
                translator.GetByType(L, 1, out ui);
                int manualWidth;
                translator.GetByType(L, 2, out manualWidth);
                int manualHeight;
                translator.GetByType(L, 3, out manualHeight);
                if (ui != null)
                {
                    ui.manualWidth = manualWidth;
                    ui.manualHeight = manualHeight;
                }
                else
                {
                    Debug.LogError("uiroot is null");
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Pushes each of the panel's world corners as a separate Vector3 and returns how many it
        /// pushed. Logs an error and returns nothing when the object or its UIPanel is missing.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int GetPanelWorldCorners(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                if (go != null)
                {
                    UIPanel panel = go.GetComponent<UIPanel>();
                    if (panel != null)
                    {
                        var array = panel.worldCorners;
                        for (int i = 0; i < array.Length; ++i)
                        {
                            translator.PushByType(L, array[i]);
                        }
                        return array.Length;
                    }
                    Debug.LogError("GetPanelWorldCorners" + go + " has no panel");
                }
                else
                {
                    Debug.LogError("GetPanelWorldCorners go=null!");
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Sets whether the scroll view refuses to drag when its content fits. A missing object or
        /// scroll view component is logged.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetScrollViewDisableDragIfFits(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                bool newState;
                translator.GetByType(L, 2, out newState);
                if (go != null)
                {
                    UIScrollView scrv = go.GetComponent<UIScrollView>();
                    if (scrv)
                    {
                        scrv.disableDragIfFits = newState;
                    }
                    else
                    {
                        Debug.LogError("SetScrollViewDisableDragIfFits:" + go + " has not scrollview");
                    }
                }
                else
                {
                    Debug.LogError("SetScrollViewDisableDragIfFits go=null!");
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Returns Time.realtimeSinceStartup, the seconds since startup, which keep counting when
        /// Time.timeScale is 0.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int GetRealTime(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            translator.PushByType(L, Time.realtimeSinceStartup);
            return 1;
        }

        /// <summary>
        /// Writes a string to a file under Application.persistentDataPath, creating the file or
        /// replacing its contents. The folder must already exist, and because there is no try block
        /// an IO error is not routed through throwError.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int WriteFile(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            string paths;
            translator.GetByType(L, 1, out paths);
            string context;
            translator.GetByType(L, 2, out context);
            string fileURL = System.IO.Path.Combine(Application.persistentDataPath, paths);
            System.IO.File.WriteAllText(fileURL, context);
            return 0;
        }

        /// <summary>
        /// Loads a texture synchronously through ResourceMgr.SyncLoadTexture and sets it as the
        /// main texture of the object's Renderer. A failed load is logged and leaves the material
        /// unchanged.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetTextureOnMesh(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                string texturepath;
                translator.GetByType(L, 2, out texturepath);
                if (go != null)
                {
                    Renderer mesh = go.GetComponent<Renderer>();
                    Texture texture = VALSANEX.ResourceMgr.SyncLoadTexture(texturepath, true);
                    if (texture == null)
                    {
                        Debug.LogError(string.Format("Can't fine texture {0}", texturepath));
                    }
                    else
                    {
                        // Renderer.material gives this renderer its own material instance, so
                        // other objects that share the original material are unaffected.
                        mesh.material.mainTexture = texture;
                    }
                }
                else
                {
                    Debug.LogError("Can't find game object in SetTextureOnMesh");
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Keeps the object alive across scene loads. Unity applies this only to root objects, and
        /// the body has no try block.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int DontDestroyOnLoad(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            GameObject go;
            translator.GetByType(L, 1, out go);
            GameObject.DontDestroyOnLoad(go);
            return 0;
        }
        
        /// <summary>
        /// Sets an NGUI widget's pivot from a Pivot enum value passed by Lua. A null widget is
        /// ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetWidgetPivot(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIWidget widget;
                translator.GetByType(L, 1, out widget);
                UIWidget.Pivot pivot;
                translator.GetByType(L, 2, out pivot);
                if (widget != null)
                {
                    widget.pivot = pivot;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Sets the content pivot the scroll view aligns its content to. A null scroll view is
        /// ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetScrollViewPivot(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIScrollView svView;
                translator.GetByType(L, 1, out svView);
                UIWidget.Pivot pivot;
                translator.GetByType(L, 2, out pivot);
                if (svView != null)
                {
                    svView.contentPivot = pivot;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Sets the scroll view's allowed drag direction from a Movement enum value. A null scroll
        /// view is ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetScrollViewMovement(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIScrollView svView;
                translator.GetByType(L, 1, out svView);
                UIScrollView.Movement movement;
                translator.GetByType(L, 2, out movement);
                if (svView != null)
                {
                    svView.movement = movement;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Sets how the label handles text that does not fit, from an Overflow enum value. A null
        /// label is ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetLabelOverflow(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UILabel labComp;
                translator.GetByType(L, 1, out labComp);
                UILabel.Overflow overflow;
                translator.GetByType(L, 2, out overflow);
                if (labComp != null)
                {
                    labComp.overflowMethod = overflow;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Pushes the width, height and depth of the combined bounds of all widgets under the
        /// transform, measured in that transform's local space. The boolean chooses whether
        /// inactive widgets count.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int GetWidgetRelativeBoundSize(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                Transform trans;
                translator.GetByType(L, 1, out trans);
                bool considerInactive;
                translator.GetByType(L, 2, out considerInactive);
                if (trans != null)
                {
                    Bounds b = NGUIMath.CalculateRelativeWidgetBounds(trans, considerInactive);
                    LuaDLL.lua_pushnumber(L, b.size.x);
                    LuaDLL.lua_pushnumber(L, b.size.y);
                    LuaDLL.lua_pushnumber(L, b.size.z);
                    return 3;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Sets the active state of the direct children through
        /// T_GameObjectHelper.SetDirectChildrenActive. The object's own state is left as it is.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int SetChildrenActive(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                bool state;
                translator.GetByType(L, 2, out state);
                if (go != null && go.transform != null)
                {
                    T_GameObjectHelper.SetDirectChildrenActive(go.transform, state);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Adds a new LODCtrl on each call and sets its showDist. SetLOD is the global switch for
        /// these controllers.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int AddLODCtrl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                float showDist;
                translator.GetByType(L, 2, out showDist);
                var ctrl = go.AddComponent<LODCtrl>();
                ctrl.showDist = showDist;
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Adds a CharacterLODCtrl with showDist, a birth position built from x and z with y fixed
        /// at 0, and the hideInBornPos flag. SetCharacterLOD is the global switch.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaCSFunction))]
        public static int AddCharacterLODCtrl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType(L, 1, out go);
                float showDist;
                translator.GetByType(L, 2, out showDist);
                float bornPosX;
                translator.GetByType(L, 3, out bornPosX);
                float bornPosZ;
                translator.GetByType(L, 4, out bornPosZ);
                bool hideInBornPos;
                translator.GetByType(L, 5, out hideInBornPos);
                var ctrl = go.AddComponent<CharacterLODCtrl>();
                ctrl.showDist = showDist;
                ctrl.bornPos = new Vector3(bornPosX, 0.0f, bornPosZ);
                ctrl.hideInBornPos = hideInBornPos;
                return 0;
            }
            catch (Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Calls the static LODCtrl.EnableLOD or DisableLOD, which affect all these controllers
        /// rather than one object.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetLOD(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            try
            {
                bool on;
                translator.GetByType(L, 1, out on);

                if (on)
                {
                    LODCtrl.EnableLOD();
                }
                else
                {
                    LODCtrl.DisableLOD();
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
        /// Is the same global switch for CharacterLODCtrl, and it works independently of SetLOD.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetCharacterLOD(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            try
            {
                bool on;
                translator.GetByType(L, 1, out on);
                if (on)
                {
                    CharacterLODCtrl.EnableLOD();
                }
                else
                {
                    CharacterLODCtrl.DisableLOD();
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
        /// Sets the static DestroyObjectCollecter.Usable flag, which DestroyObject's collector
        /// reads. GetByType overwrites the initial true.
        /// </summary>
        [MonoPInvokeCallback(typeof (LuaFunction))]
        public static int SetDestroyObjectCollecterUsable(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            try
            {
                bool usable = true;
                translator.GetByType(L, 1, out usable);
                DestroyObjectCollecter.Usable = usable;
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Registers each exported function on the Lua state through LuaStatic.addMember. Lua
        /// reaches these methods only through this registration, so a new export needs its own line
        /// here, and Reg must run before scripts call any of them.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, GetMainCamera);
            LuaStatic.addMember(L, GetMainCameraPos);
            LuaStatic.addMember(L, GetMainCameraFocalPos);
            LuaStatic.addMember(L, PanFixedRotCameraFocalPos);
            LuaStatic.addMember(L, SetMainCameraEnable);
            LuaStatic.addMember(L, SetMainCameraDOF);
            LuaStatic.addMember(L, AddCameraCtrl);
            LuaStatic.addMember(L, SetCameraCtrlEnable);
            LuaStatic.addMember(L, SetFogInfo);
            LuaStatic.addMember(L, AddLODCtrl);
            LuaStatic.addMember(L, SetLOD);
            LuaStatic.addMember(L, AddCharacterLODCtrl);
            LuaStatic.addMember(L, SetCharacterLOD);
            LuaStatic.addMember(L, AddFixedRotCameraCtrl);
            LuaStatic.addMember(L, SetFixedRotCameraCtrlEnable);
            LuaStatic.addMember(L, IsFixedRotCameraCtrlEnable);
            LuaStatic.addMember(L, SetFixedRotCameraFocalPos);
            LuaStatic.addMember(L, SetClampArea);
            LuaStatic.addMember(L, GetCameraEvent);
            LuaStatic.addMember(L, IsActive);
            LuaStatic.addMember(L, IsActiveInHierichy);
            LuaStatic.addMember(L, IsDestroyed);
            LuaStatic.addMember(L, DestroyObject);
            LuaStatic.addMember(L, Find);
            LuaStatic.addMember(L, FindRecursive);
            LuaStatic.addMember(L, FindObjects);
            LuaStatic.addMember(L, GameObject_Find);
            LuaStatic.addMember(L, GetChildrenGameObject);
            LuaStatic.addMember(L, AddBoxCollider);
            LuaStatic.addMember(L, SetBoxColliderSize);
            LuaStatic.addMember(L, SetBoxColliderCenter);
            LuaStatic.addMember(L, AddColliderAndRigidbody);
            LuaStatic.addMember(L, AddCapsuleCollider);
            LuaStatic.addMember(L, CreateGameObject);
            LuaStatic.addMember(L, SetGameObjectName);
            LuaStatic.addMember(L, SetRotation);
            LuaStatic.addMember(L, SetGlobalRotation);
            LuaStatic.addMember(L, SetActive);
            LuaStatic.addMember(L, SetPosition);
            LuaStatic.addMember(L, SetPanelClipNone);
            LuaStatic.addMember(L, SetPanelClipSoftClip);
            LuaStatic.addMember(L, GetLocalPosition);
            LuaStatic.addMember(L, SetGlobalPosition);
            LuaStatic.addMember(L, SetTargetPosition);
            LuaStatic.addMember(L, SetLocalPosOffset);
            LuaStatic.addMember(L, SetTargetPositionByCamera);
            LuaStatic.addMember(L, IsPositionValid);
            LuaStatic.addMember(L, SetInvalidPosition);
            LuaStatic.addMember(L, SetScale);
            LuaStatic.addMember(L, SetScaleByRate);
            LuaStatic.addMember(L, SetSize);
            LuaStatic.addMember(L, SetSiblingIndex);
            LuaStatic.addMember(L, SetFirstSiblingIndex);
            LuaStatic.addMember(L, SetLastSiblingIndex);
            LuaStatic.addMember(L, SetColliderActive);
            LuaStatic.addMember(L, SetColliderInactive);
            LuaStatic.addMember(L, SetButtonActive);
            LuaStatic.addMember(L, SetTag);
            LuaStatic.addMember(L, SetLayerRecursively);
            LuaStatic.addMember(L, SetLayer);
            LuaStatic.addMember(L, SetLocalEulerAngle);
            LuaStatic.addMember(L, SetLocalPosAndDir);
            LuaStatic.addMember(L, SetParent);
            LuaStatic.addMember(L, GetPosition);
            LuaStatic.addMember(L, GetLocalEulerAngles);
            LuaStatic.addMember(L, GetPickInfo);
            LuaStatic.addMember(L, GetHitGameObject);
            LuaStatic.addMember(L, GetFiefCameraMode);
            LuaStatic.addMember(L, ActiveFiefDistantMode);
            LuaStatic.addMember(L, ActiveFiefCloseMode);
            LuaStatic.addMember(L, ActiveFiefMovingMode);
            LuaStatic.addMember(L, MoveFiefCamera);
            LuaStatic.addMember(L, ShakeFiefCamera);
            LuaStatic.addMember(L, SetBuildingHighlight);
            LuaStatic.addMember(L, SetFiefKingdom);
            LuaStatic.addMember(L, SetFiefWall);
            LuaStatic.addMember(L, HasComponent);
            LuaStatic.addMember(L, AddComponent);
            LuaStatic.addMember(L, GetComponent);
            LuaStatic.addMember(L, GetComponentType);
            LuaStatic.addMember(L, GetComponentsInChildren);
            LuaStatic.addMember(L, PlayFiefResourceAnimation);
            LuaStatic.addMember(L, GetRealTime);
            LuaStatic.addMember(L, WriteFile);
            LuaStatic.addMember(L, SetNavMeshAgentEnabled);
            LuaStatic.addMember(L, AddNavMeshObstacle);
            LuaStatic.addMember(L, AddNavMeshAgent);
            LuaStatic.addMember(L, AdjustNavmeshAgentPostion);
            LuaStatic.addMember(L, NavAgentResume);
            LuaStatic.addMember(L, NavAgentStop);
            LuaStatic.addMember(L, GetNavMeshAgentDest);
            LuaStatic.addMember(L, IsCloseToNavDst);
            LuaStatic.addMember(L, SetNavMeshAgentDest);
            LuaStatic.addMember(L, AdjustSrcOrientationToTargart);
            LuaStatic.addMember(L, GetRandomPositionAroundTarget);
            LuaStatic.addMember(L, SetDanceParam);
            LuaStatic.addMember(L, GetScreenRayHit);
            LuaStatic.addMember(L, GetHitPosition);
            LuaStatic.addMember(L, GetScreenRayHitByUICamera);
            LuaStatic.addMember(L, GetWorldPosByMouse);
            LuaStatic.addMember(L, GetHitGameObjectByMouse);
            LuaStatic.addMember(L, Rotate);
            LuaStatic.addMember(L, GetWorldPosFromLocal);
            LuaStatic.addMember(L, AddToggleOnChangedEvent);
            LuaStatic.addMember(L, RemoveToggleOnChangedEvent);
            LuaStatic.addMember(L, SetToggleStatus);
            LuaStatic.addMember(L, SetUIRootContent);
            LuaStatic.addMember(L, GetPanelWorldCorners);
            LuaStatic.addMember(L, SetScrollViewDisableDragIfFits);
            LuaStatic.addMember(L, SetTextureOnMesh);
            LuaStatic.addMember(L, SetWidgetPivot);
            LuaStatic.addMember(L, SetScrollViewPivot);
            LuaStatic.addMember(L, SetScrollViewMovement);
            LuaStatic.addMember(L, SetLabelOverflow);
            LuaStatic.addMember(L, GetWidgetRelativeBoundSize);
            LuaStatic.addMember(L, SetChildrenActive);
            LuaStatic.addMember(L, DontDestroyOnLoad);
            LuaStatic.addMember(L, SetDestroyObjectCollecterUsable);
        }
    }
}
