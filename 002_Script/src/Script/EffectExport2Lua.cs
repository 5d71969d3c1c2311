/*
 * Exposes a set of static Lua-callable entry points that let scripts drive visual effects:
 * particle emission, textures and materials, camera overlays and fades, fake and planar shadows,
 * click effects, projectile objects, chain effects, fog and ambient light, and scene material
 * switching. Every entry point follows the same Lua C-function pattern: it gets the
 * ObjectTranslator for the state, reads positional arguments with GetByType starting at index 1,
 * and returns how many values it pushed back. A return of 0 means Lua receives nothing, which
 * reads as nil on the script side. Most entry points catch exceptions and turn them into Lua
 * errors through the translator. Reg must be called on a Lua state before scripts can reach any of
 * these functions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using VALSANEX;

namespace Script
{
    static class EffectExport2Lua
    {
        /// <summary>
        /// Returns 0 so that a catch block can raise the Lua error and produce the C-function
        /// result in a single `return reportException(...)` statement.
        /// </summary>
        private static int reportException(ObjectTranslator trans, IntPtr L, Exception e){
            trans.throwError(L, e);
            return 0;
        }
        /// <summary>
        /// The MonoPInvokeCallback attribute lets native Lua code call this static method as a
        /// callback on ahead-of-time compiled platforms, so the method must stay static and keep
        /// the `int (IntPtr)` signature.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetMaterialTexture(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            GameObject obj;
            trans.GetByType(L, 1, out obj);
            int index;
            trans.GetByType(L, 2, out index);

            // The index is only range-checked against the renderer's materials array. An
            // out-of-range or negative index returns early with nothing pushed and no texture
            // loaded. The texture itself is applied to the material at that index below.
            MeshRenderer mr = obj.GetComponent<MeshRenderer>();
            if (mr.materials == null || index < 0 || index >= mr.materials.Length)
            {
                return 0;
            }

            string texName;
            trans.GetByType(L, 3, out texName);

            // Argument 4 is an optional cache flag for the texture load. It defaults to true when
            // the caller passes three arguments.
            bool isCached = true;
            if (LuaDLL.lua_gettop(L) >= 4)
            {
                trans.GetByType(L, 4, out isCached);
            }
            else
            {
                isCached = true;
            }

            // An optional fifth argument names the shader property to receive the texture. Without
            // it, the texture replaces the material's main texture.
            if (LuaDLL.lua_gettop(L) >= 5)
            {
                string propertyName;
                trans.GetByType(L, 5, out propertyName);
                mr.materials[index].SetTexture(propertyName, ResourceMgr.SyncLoadTexture(texName,isCached));
            }
            else
            {
                mr.materials[index].mainTexture = ResourceMgr.SyncLoadTexture(texName, isCached);
            }
            return 0;
        }
        /// <summary>
        /// Turns emission on or off for every ParticleSystem on the object and its children.
        /// Systems that are already alive keep their current particles. A null object makes the
        /// call a no-op.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetParticleEmittionsActive(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            GameObject obj;
            trans.GetByType(L, 1, out obj);
            bool bIsOn;
            trans.GetByType(L, 2, out bIsOn);

            if (obj != null)
            {
                var particles = obj.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem p in particles)
                {
                    // Emission is a module accessor, so it has to be held in a local before its
                    // enabled flag can be assigned. Setting the flag on that local writes through
                    // to the particle system.
                    var emittion = p.emission;
                    emittion.enabled = bIsOn;
                }
            } 
            return 0;

        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddFakeShadow(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                GameObject obj;
                trans.GetByType(L, 1, out obj);
                float fRadius;
                trans.GetByType(L, 2, out fRadius);
                int iType;
                trans.GetByType(L, 3, out iType);
                int iQuality;
                trans.GetByType(L, 4, out iQuality);

                // An existing FakeShadow is reused, so repeated calls only update its settings and
                // never stack components.
                FakeShadow shadow = obj.GetComponent<FakeShadow>();

                if (shadow == null)
                {
                    shadow = obj.AddComponent<FakeShadow>();
                }

                // This covers the case where AddComponent yields no component, and leaves the
                // object unchanged.
                if (shadow == null)
                {
                    return 0;
                }
                // The integer type and quality arguments are cast directly to their enums, so the
                // Lua side must pass the enum's underlying numeric values.
                shadow.m_eShadowType = (ShadowPool.SHADOWTYPE)iType;
                shadow.SetRadius(fRadius);
                shadow.qualityLevel = (QualityLevel)iQuality;            
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }
            
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int CreatePlanarShadowManager(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                float fX;
                trans.GetByType(L, 1, out fX);
                float fY;
                trans.GetByType(L, 2, out fY);
                float fZ;
                trans.GetByType(L, 3, out fZ);

                // Keeps a single scene object named PlanarShadowManager. The first call creates
                // it, and later calls reuse it and only update the shadow direction.
                // GameObject.Find only sees active objects, so an inactive manager is not found
                // and a new one is created.
                GameObject findObj = GameObject.Find("PlanarShadowManager");
                PlanarShadows planarShadows = null;
                if (findObj == null)
                {
                    findObj = new GameObject("PlanarShadowManager");
                    planarShadows = findObj.AddComponent<PlanarShadows>();
                }
                else
                {
                    planarShadows = findObj.GetComponent<PlanarShadows>();
                }
                // An object with that name may exist without the component, so the component is
                // added here in that case too.
                if (planarShadows == null)
                {
                    planarShadows = findObj.AddComponent<PlanarShadows>();
                }
                // Arguments 1 to 3 form the shadow direction vector, for example (0, -1, 0.5) for
                // light falling mostly downward and slightly forward.
                planarShadows.ShadowDir = new Vector3(fX, fY, fZ);
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddPlanarShadow(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                GameObject obj;
                trans.GetByType(L, 1, out obj);
                float offset;
                trans.GetByType(L, 2, out offset);
                Color color;
                trans.GetByType(L, 3, out color);
                int iQuality;
                trans.GetByType(L, 4, out iQuality);
                
                // The shadow is enabled with a fixed high quality, then the caller's quality value
                // overwrites it below. The other settings are applied only if a shadow object
                // comes back.
                PlanarShadow shadow = PlanarShadows.EnableShadowOnGameObject(obj, true, QualityLevel.High);

                if (shadow != null)
                {
                    shadow.ShadowColor = color;
                    // The offset argument is stored as the shadow's vertical offset field.
                    shadow.SHADOW_ATTITUDE_OFFSET = offset;
                    shadow.qualityLevel = (QualityLevel)iQuality;
                }
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int RemovePlanarShadow(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                GameObject obj;
                trans.GetByType(L, 1, out obj);

                // Passing false to the same entry used by AddPlanarShadow switches the object's
                // planar shadow off.
                PlanarShadows.EnableShadowOnGameObject(obj, false, QualityLevel.High);
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }

            return 0;
        }


        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetMainCameraOverlay(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);

            try
            {
                bool bIsOn;
                trans.GetByType(L, 1, out bIsOn);

                // Without a main camera or a ScreenOverlay on it, the call silently does nothing.
                if (Camera.main != null)
                {
                    ScreenOverlay overlay = Camera.main.GetComponent<ScreenOverlay>();

                    if (overlay != null)
                    {
                        overlay.enabled = bIsOn;
                    }
                }
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int ShowScreenOverlay(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);

            try
            {
                float fTime;
                trans.GetByType(L, 1, out fTime);

                // The ramp runs as a coroutine on the Game instance, so it advances once per frame
                // after this call has already returned to Lua. Its lifetime is tied to that
                // object.
                Game.Instance().StartCoroutine(ShowScreenOverlayFX(fTime));
                
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }

            return 0;
        }

        /// <summary>
        /// The argument is used as the target intensity, not as a duration. The overlay is not
        /// enabled here, so the ramp is only visible if SetMainCameraOverlay turned the overlay on
        /// beforehand.
        /// </summary>
        private static IEnumerator ShowScreenOverlayFX(float fTime)
        {           
            ScreenOverlay overlay = Camera.main.GetComponent<ScreenOverlay>();

            if (overlay != null)
            {
                // Each frame moves intensity 5% of the remaining gap toward the target, so the gap
                // shrinks by a factor of 0.95 per frame. Starting at 0 with a target of 1, the gap
                // falls from 1 below 0.01 after about 90 frames. If intensity already sits within
                // 0.01 of the target or above it, the loop is skipped and the overlay is disabled
                // at once.
                while (overlay.intensity < fTime - 0.01f)
                {
                    overlay.intensity = Mathf.Lerp(overlay.intensity, fTime, 0.05f);
                    yield return null;
                }

                // When the ramp finishes, the overlay is switched off rather than held at full
                // intensity.
                overlay.enabled = false;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int CreateClickEffect(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                string effectName;
                trans.GetByType(L, 1, out effectName);

                // Creates a click effect object from the effect name and hands it to Lua as a
                // userdata. This is the only value the function returns.
                DefaultClickEffect effect = new DefaultClickEffect(effectName);
                trans.PushByType<DefaultClickEffect>(L, effect);
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// A new RespireMaterial component is added on every call without looking for an existing
        /// one, so repeated calls on one widget add more components. The created component is
        /// returned to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddRespireMaterial(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            UITexture com;
            trans.GetByType(L, 1, out com);
            int dep;
            trans.GetByType(L, 2, out dep);
            Material mat;
            trans.GetByType(L, 3, out mat);
            int dechType;
            trans.GetByType(L, 4, out dechType);

            RespireMaterial respire = com.gameObject.AddComponent<RespireMaterial>();
            com.depth = dep;
            com.material = mat;
            // The integer argument is cast straight to RespireType, so Lua must pass that enum's
            // numeric values.
            respire.type = (RespireMaterial.RespireType)dechType;
            trans.PushByType(L, respire);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetCameraFadeIn(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {            
                bool b;
                trans.GetByType(L, 1, out b);

                // This only sets a static flag on CameraCtrl. Any effect depends on code that
                // reads that flag later, and the setting stays in force for all cameras until it
                // is changed again.
                CameraCtrl.S_CAMERA_FADE_IN = b;
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddFadeEffect(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);

            // The static m_bInEffect flag allows one fade at a time. While a fade runs, the call
            // adds nothing and returns false to Lua, so scripts can tell whether their fade
            // started.
            if (Camera.main != null && FadeEffectControl.m_bInEffect == false)
            {
                FadeEffectControl fadeComp = Camera.main.gameObject.AddComponent<FadeEffectControl>();
                // The fields are filled right after AddComponent in the same call, so they are in
                // place before the component's Start runs. The order on the Lua stack is duration,
                // from, to, then the ease type.
                translator.GetByType<float>(L, 1, out fadeComp.m_fDuring);
                translator.GetByType<float>(L, 2, out fadeComp.m_fFrom);
                translator.GetByType<float>(L, 3, out fadeComp.m_fTo);
                translator.GetByType<MathUtils.EaseType>(L, 4, out fadeComp.easeType);
                translator.PushByType<bool>(L, true);
                return 1;
            }

            translator.PushByType<bool>(L, false);
            return 1;            
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddBattleBullet(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                string objName;
                trans.GetByType(L, 1, out objName);
                bool isTracking;
                trans.GetByType(L, 2, out isTracking);
                int srcGlobalId;
                trans.GetByType(L, 3, out srcGlobalId);
                int dstGlobalId;
                trans.GetByType(L, 4, out dstGlobalId);

                // Source and target are looked up by battlefield global id. If either is missing,
                // an error is logged and nothing is returned, before the remaining arguments are
                // read or any object is created.
                Warrior src = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(srcGlobalId);
                Warrior dst = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(dstGlobalId);

                if (src == null || dst == null)
                {
                    Debug.LogError("Battlefield bullet Src or Dst is Invalid");
                    return 0;
                }

                float speed;
                trans.GetByType(L, 5, out speed);
                float heightScale;
                trans.GetByType(L, 6, out heightScale);
                string spawnEffectName;
                trans.GetByType(L, 7, out spawnEffectName);
                string flyingBulletName;
                trans.GetByType(L, 8, out flyingBulletName);
                string hitEffectName;
                trans.GetByType(L, 9, out hitEffectName);
                bool alwaysFaceTarget;
                trans.GetByType(L, 10, out alwaysFaceTarget);
                int hitAudioType;
                trans.GetByType(L, 11, out hitAudioType);

                GameObject obj = new GameObject(objName);
                Bullet bullet = obj.AddComponent<Bullet>();

                // A tracking bullet follows the target commander's transform while it flies. A
                // non-tracking bullet flies to the target's position captured at this moment, so
                // it lands there even if the target moves.
                if(isTracking)
                {
                    bullet.SetTrackingBullet(src.GetPos(),
                            dst.GetCommander().GetGameObject().transform,
                            speed, heightScale,
                            spawnEffectName, flyingBulletName, hitEffectName,
                            alwaysFaceTarget, hitAudioType, true);
                }
                else
                {
                    bullet.SetBullet(src.GetPos(),
                            dst.GetPos(),
                            speed, heightScale, 
                            spawnEffectName, flyingBulletName, hitEffectName,
                            alwaysFaceTarget, hitAudioType, true);
                }
                
                // The new bullet GameObject is returned so Lua can keep or destroy it. The name
                // comes from argument 1.
                trans.PushByType<GameObject>(L, obj);
                return 1;
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddBattleBulletP2P(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                string objName;
                trans.GetByType(L, 1, out objName);
                float srcX;
                trans.GetByType(L, 2, out srcX);
                float srcZ;
                trans.GetByType(L, 3, out srcZ);
                float dstX;
                trans.GetByType(L, 4, out dstX);
                float dstZ;
                trans.GetByType(L, 5, out dstZ);
                float speed;
                trans.GetByType(L, 6, out speed);
                float heightScale;
                trans.GetByType(L, 7, out heightScale);
                string spawnEffectName;
                trans.GetByType(L, 8, out spawnEffectName);
                string flyingBulletName;
                trans.GetByType(L, 9, out flyingBulletName);
                string hitEffectName;
                trans.GetByType(L, 10, out hitEffectName);
                bool alwaysFaceTarget;
                trans.GetByType(L, 11, out alwaysFaceTarget);
                int hitAudioType;
                trans.GetByType(L, 12, out hitAudioType);

                GameObject obj = new GameObject(objName);
                Bullet bullet = obj.AddComponent<Bullet>();
                // Point-to-point variant on the ground plane: Lua passes x and z for each end, and
                // y is fixed at 0. For example, (1, 2) to (5, 2) flies from (1, 0, 2) to (5, 0,
                // 2). Argument order after the points matches AddBattleBullet, shifted by the
                // coordinate count.
                bullet.SetBullet(new Vector3(srcX, 0, srcZ),
                    new Vector3(dstX, 0, dstZ), 
                    speed, heightScale, 
                    spawnEffectName, flyingBulletName, hitEffectName,
                    alwaysFaceTarget, hitAudioType, true);
                
                trans.PushByType<GameObject>(L, obj);
                return 1;
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddBullet(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                string objName;
                trans.GetByType(L, 1, out objName);
                float srcX;
                trans.GetByType(L, 2, out srcX);
                float srcY;
                trans.GetByType(L, 3, out srcY);
                float srcZ;
                trans.GetByType(L, 4, out srcZ);
                float dstX;
                trans.GetByType(L, 5, out dstX);
                float dstY;
                trans.GetByType(L, 6, out dstY);
                float dstZ;
                trans.GetByType(L, 7, out dstZ);
                float speed;
                trans.GetByType(L, 8, out speed);
                float heightScale;
                trans.GetByType(L, 9, out heightScale);
                string spawnEffectName;
                trans.GetByType(L, 10, out spawnEffectName);
                string flyingBulletName;
                trans.GetByType(L, 11, out flyingBulletName);
                string hitEffectName;
                trans.GetByType(L, 12, out hitEffectName);
                bool alwaysFaceTarget;
                trans.GetByType(L, 13, out alwaysFaceTarget);
                int hitAudioType;
                trans.GetByType(L, 14, out hitAudioType);

                GameObject obj = new GameObject(objName);
                Bullet bullet = obj.AddComponent<Bullet>();
                // Full 3D variant: each end takes three coordinates, so the trailing arguments
                // start at index 8 instead of 6.
                bullet.SetBullet(new Vector3(srcX, srcY, srcZ),
                    new Vector3(dstX, dstY, dstZ),
                    speed, heightScale, 
                    spawnEffectName, flyingBulletName, hitEffectName,
                    alwaysFaceTarget,
                    hitAudioType, true);
                
                trans.PushByType<GameObject>(L, obj);
                return 1;
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LoadMaterial(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                string strPath;
                trans.GetByType(L, 1, out strPath);
                bool isCached = true;
                // The cache flag is read only when exactly two arguments are passed. Any other
                // count, including three or more, falls back to caching.
                if (LuaDLL.lua_gettop(L) == 2)
                {
                    trans.GetByType(L, 2, out isCached);
                }
                else
                {
                    isCached = true;
                }
                // A failed load returns nothing to Lua, so the script receives nil without an
                // error or a log.
                Material mat = ResourceMgr.SyncLoadMaterial(strPath, isCached);
                if(mat != null)
                {
                    trans.PushByType<Material>(L, mat);
                    return 1;
                }
                else
                {
                    return 0;
                }
                
            }
            catch (Exception e)
            {
                return reportException(trans, L, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LoadTexture(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            string strPath;
            trans.GetByType(L, 1, out strPath);
            // Always loads with caching on. On failure, the miss is logged and Lua receives
            // nothing, which reads as nil.
            Texture texture = ResourceMgr.SyncLoadTexture(strPath, true);
            if(texture != null)
            {
                trans.PushByType<Texture>(L, texture);
                return 1;
            }
            else 
            {
                UnityEngine.Debug.LogError("Fail to load prefab:" + strPath);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetRadicalBlurCenter(IntPtr L)
        {
            // Works only when the main camera has the bloom/DOF component. Otherwise the argument
            // is never read and nothing changes.
            if (Camera.main == null)
            {
                return 0;
            }
            FastMobilePostProcessing.FastMobileBloomDOF bloom = Camera.main.GetComponent<FastMobilePostProcessing.FastMobileBloomDOF>();
            if(bloom != null)
            {
                ObjectTranslator trans = ObjectTranslator.FromState(L);
                int aim;
                trans.GetByType(L, 1, out aim);

                // Argument 1 selects a warrior commander. Its world position is converted to a
                // viewport position, and that position's x and y become the radial blur center.
                Vector3 wPosition = Game.Instance().GetBattlefield().GetWarriorCommander(aim).transform.position;
                Vector3 vPosition = UnityTools.GetViewportPosition(wPosition);

                bloom.RadialBlurCenterX = vPosition.x;
                bloom.RadialBlurCenterY = vPosition.y;
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetChainCalculateFunction(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                string chainName = null;
                trans.GetByType(L, 1, out chainName);
                LuaFunction func = null;
                trans.GetByType(L, 2, out func);
                // The recalculate function is registered only when both the chain name and the Lua
                // function are present. A missing argument is silently ignored.
                if (chainName != null && func != null)
                {
                    Game.Instance().GetBattlefield().GetChainManager().SetRecalculateFunc(chainName, func);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(trans, L, e);
            }
        }

        /// <summary>
        /// Arguments 1 to 10 are read positionally: id, effect path, life, width, speed, source
        /// bias, target bias, height, target height and curvature. An 11th argument is optional and
        /// decides whether positions are absolute, defaulting to false.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddChain(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                int id;
                trans.GetByType(L, 1, out id);

                string effectPath = string.Empty;
                trans.GetByType(L, 2, out effectPath);

                float life = 0.5f;
                trans.GetByType(L, 3, out life);

                float width = 1;
                trans.GetByType(L, 4, out width);

                float speed = 15;
                trans.GetByType(L, 5, out speed);

                float scrBias = 0;
                trans.GetByType(L, 6, out scrBias);

                float attBias = 2;
                trans.GetByType(L, 7, out attBias);

                float height = 0.1f;
                trans.GetByType(L, 8, out height);

                float attHeihgt = 0;
                trans.GetByType(L, 9, out attHeihgt);

                float curvature = 0;
                trans.GetByType(L, 10, out curvature);


                bool useAbsolutePos = false;

                if(LuaDLL.lua_gettop(L) > 10)
                {
                    trans.GetByType(L, 11, out useAbsolutePos);
                }

                // The chain manager picks a free chain for this id with these settings. Its path
                // is supplied separately through SetChainTarget.
                Game.Instance().GetBattlefield().GetChainManager().get_free_chain(id, effectPath, life, width, scrBias, attBias, height, attHeihgt, curvature, useAbsolutePos);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(trans, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetChainTarget(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                // The argument count sets how many target ids follow, so a chain can have any
                // number of targets.
                int param_count = LuaDLL.lua_gettop(L);
                int id;
                trans.GetByType(L, 1, out id);

                int chain_type;
                trans.GetByType(L, 2, out chain_type);

                // Type 1 starts at a warrior id and links to ids from argument 4 onward. For
                // example, (7, 1, 10, 11, 12) gives chain 7 with source 10 and targets [11, 12].
                if (chain_type == 1)
                {
                    int src;
                    trans.GetByType(L, 3, out src);
                    List<int> ids = new List<int>();
                    for (int i = 4; i <= param_count; ++i)
                    {
                        int tempId;
                        trans.GetByType(L, i, out tempId);
                        ids.Add(tempId);
                    }

                    Game.Instance().GetBattlefield().GetChainManager().SetPath(id, src, ids);
                }
                else if (chain_type == 2)
                {
                    float srcX;
                    trans.GetByType(L, 3, out srcX);
                    float srcY;
                    trans.GetByType(L, 4, out srcY);
                    List<int> ids = new List<int>();
                    for (int i = 5; i <= param_count; ++i)
                    {
                        int tempId;
                        trans.GetByType(L, i, out tempId);
                        ids.Add(tempId);
                    }

                    Game.Instance().GetBattlefield().GetChainManager().SetPath(id, srcX, srcY, ids);
                }
                else if (chain_type == 3)
                {
                    float srcx;
                    trans.GetByType(L, 3, out srcx);
                    float srcy;
                    trans.GetByType(L, 4, out srcy);
                    float dstx;
                    trans.GetByType(L, 5, out dstx);
                    float dsty;
                    trans.GetByType(L, 6, out dsty);

                    Game.Instance().GetBattlefield().GetChainManager().SetPath(id, srcx, srcy, dstx, dsty);
                }
                else
                {
                    // Any other type logs an error and leaves the chain's path untouched.
                    UnityEngine.Debug.LogError("SetChainTarget error chain_type:" + chain_type);
                }

                return 0;
            }
            catch (Exception e)
            {
                return reportException(trans, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ClearChain(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                int id;
                trans.GetByType(L, 1, out id);
                // Clears the chain registered under this id through the chain manager.
                Game.Instance().GetBattlefield().GetChainManager().ClearChain(id);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(trans, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetFogDistance(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                float begin;
                trans.GetByType(L, 1, out begin);
                float end;
                trans.GetByType(L, 2, out end);
                
                // These are global render settings. In Unity they shape fog when fog is in linear
                // mode, and they stay in force until changed.
                RenderSettings.fogStartDistance = begin;
                RenderSettings.fogEndDistance = end;

                return 0;
            }
            catch (Exception e)
            {
                return reportException(trans, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SwitchSceneMaterial(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                int day_or_night;
                trans.GetByType(L, 1, out day_or_night);

                // Looks for the scene object named InitObject. If it or its MaterialSwitcher is
                // missing, the call does nothing. The integer argument is passed through unchanged
                // to choose the day or night materials.
                GameObject initObject = GameObject.Find("InitObject");
                if(initObject != null)
                {
                    MaterialSwitcher m_switcher = initObject.GetComponent<MaterialSwitcher>();
                    if(m_switcher != null)
                    {
                        m_switcher.SwitchMaterial(day_or_night);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(trans, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetAmbientLight(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                int r;
                trans.GetByType(L, 1, out r);
                int g;
                trans.GetByType(L, 2, out g);
                int b;
                trans.GetByType(L, 3, out b);
                
                // Lua passes 0 to 255 channel values, which are divided by 255. For example, (255,
                // 128, 0) becomes (1.0, about 0.502, 0.0) with alpha 1. Values are not clamped
                // here.
                RenderSettings.ambientLight = new Color(r / 255.0f, g / 255.0f, b / 255.0f);

                return 0;
            }
            catch (Exception e)
            {
                return reportException(trans, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetFog(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                bool fog;
                trans.GetByType(L, 1, out fog);

                // Switches global scene fog on or off without touching its distances or colour.
                RenderSettings.fog = fog;

                return 0;
            }
            catch (Exception e)
            {
                return reportException(trans, L, e);
            }
        }

        /// <summary>
        /// Registers each exported function on the given Lua state through LuaStatic.addMember. A
        /// function left out of this list is unreachable from scripts, and that includes the
        /// private helpers.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, SetParticleEmittionsActive);
            LuaStatic.addMember(L, SetMaterialTexture);
            LuaStatic.addMember(L, ShowScreenOverlay);
            LuaStatic.addMember(L, SetMainCameraOverlay);
            LuaStatic.addMember(L, AddRespireMaterial);
            LuaStatic.addMember(L, CreateClickEffect);
            LuaStatic.addMember(L, AddFakeShadow);
            LuaStatic.addMember(L, CreatePlanarShadowManager);
            LuaStatic.addMember(L, RemovePlanarShadow);
            LuaStatic.addMember(L, AddPlanarShadow);
            LuaStatic.addMember(L, SetCameraFadeIn);
            LuaStatic.addMember(L, AddFadeEffect);
            LuaStatic.addMember(L, AddBullet);
            LuaStatic.addMember(L, AddBattleBullet);
            LuaStatic.addMember(L, AddBattleBulletP2P);
            LuaStatic.addMember(L, LoadMaterial);
            LuaStatic.addMember(L, LoadTexture);
            LuaStatic.addMember(L, SetRadicalBlurCenter);
            LuaStatic.addMember(L, AddChain);
            LuaStatic.addMember(L, SetChainTarget);
            LuaStatic.addMember(L, ClearChain);
            LuaStatic.addMember(L, SetChainCalculateFunction);
            LuaStatic.addMember(L, SetFogDistance);
            LuaStatic.addMember(L, SwitchSceneMaterial);
            LuaStatic.addMember(L, SetAmbientLight);
            LuaStatic.addMember(L, SetFog);
        }
    }
}
