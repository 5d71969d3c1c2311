/*
 * Gives Lua read and write access to device and rendering settings. Quality getters and setters go
 * through QualityManager, which holds the current level that SetResolution reads back, so a script
 * sets the level first and then applies the resolution. The other entries read SystemInfo and
 * Screen, or write Screen.sleepTimeout and Application.targetFrameRate directly. The setters catch
 * exceptions and pass them to throwError, so failures surface as Lua errors.
 */
using System;
using LuaInterface;
using UnityEngine;
using VALSANEX;
using VALSANEX.Logic;
using Common;

namespace Script
{
	static class QualitySettingExport2Lua
	{
        static private LuaCSFunction GetCurrentQualityLevel_s = null;
        static private LuaCSFunction SetQualityLevel_s = null;
        static private LuaCSFunction SetResolution_s = null;
        static private LuaCSFunction GetSystemInfoStr_s = null;
        static private LuaCSFunction GetGPUName_s = null;
        static private LuaCSFunction GetMainSystemInfo_s = null;
        static private LuaCSFunction GetPlatform_s = null;
        static private LuaCSFunction GetSleepTimeOut_s = null;
        static private LuaCSFunction SetSleepTimeOut_s = null;
        static private LuaCSFunction SetTargetFramerate_s = null;
        static private LuaCSFunction SetQualitySetterLevel_s = null;
        static private LuaCSFunction SetProjectQualitySettingLevel_s = null;

        /// <summary>
        /// Pushes the single string built by SystemInfoPrinter.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetSystemInfoStr(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            o.PushByType<string>(L, SystemInfoPrinter.PrintSystemInfo());
            return 1;
        }

        /// <summary>
        /// Pushes the device name straight through LuaDLL, with no ObjectTranslator involved.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetGPUName(IntPtr L)
        {
            LuaDLL.lua_pushstring(L, SystemInfo.graphicsDeviceName);
            return 1;
        }

        /// <summary>
        /// Returns four integers in this order: graphics memory in MB, processor count, processor
        /// frequency in MHz and system memory in MB. Lua reads them as multiple results, for
        /// example local vram, cores, mhz, ram = GetMainSystemInfo().
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetMainSystemInfo(IntPtr L)
        {
            LuaDLL.lua_pushinteger(L, SystemInfo.graphicsMemorySize);
            LuaDLL.lua_pushinteger(L, SystemInfo.processorCount);
            LuaDLL.lua_pushinteger(L, SystemInfo.processorFrequency);
            LuaDLL.lua_pushinteger(L, SystemInfo.systemMemorySize);
            return 4;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetCurrentQualityLevel(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            // The level enum is cast to int, so Lua sees a plain number.
            o.PushByType<int>(L, (int)QualityManager.Instance().GetQualityLevel());
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetQualityLevel(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            try
            {
                int level;
                o.GetByType<int>(L, 1, out level);
                // The cast does not check the range. An int with no matching QualityLevel member
                // is still passed on as an enum value.
                QualityManager.Instance().SetQualityLevel((QualityLevel)level);
                return 0;
            }
            catch (Exception e)
            {
                // throwError reports the exception to the Lua caller. The return after it keeps
                // the method's int signature complete.
                o.throwError(L, e);
                return 0;
            }
        }
       
        /// <summary>
        /// Takes no Lua arguments. It re-applies the resolution for whatever level QualityManager
        /// currently holds, so it reflects a preceding SetQualityLevel call.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetResolution(IntPtr L)
        {
            QualityLevel lv = QualityManager.Instance().GetQualityLevel();
            QualityManager.SetResolution(lv);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetPlatform(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            // The pushed string is a constant and is not read from the device.
            o.PushByType<string>(L, "Android");
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetSleepTimeOut(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            // Unity uses negative values here for special modes, for example -1 for never sleep
            // and -2 for the system setting.
            o.PushByType<int>(L, Screen.sleepTimeout);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetSleepTimeOut(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            try
            {
                int timeout;
                o.GetByType<int>(L, 1, out timeout);
				Screen.sleepTimeout = timeout;
                return 0;
            }
            catch (Exception e)
            {
                o.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetTargetFramerate(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            try
            {
                int value;
                o.GetByType<int>(L, 1, out value);
                // In Unity, a value of -1 means the platform's default frame rate.
                Application.targetFrameRate = value;
                return 0;
            }
            catch (Exception e)
            {
                o.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Uses the same int-to-QualityLevel conversion as SetQualityLevel, but sends the level to
        /// the static SetQualitySetterLevel instead of the manager instance.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetQualitySetterLevel(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            try
            {
                int iLevel;
                o.GetByType<int>(L, 1, out iLevel);
                QualityLevel level = (QualityLevel)iLevel;
                QualityManager.SetQualitySetterLevel(level);
                return 0;
            }
            catch (Exception e)
            {
                o.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Passes the converted level to the static SetProjectQualitySettingLevel. No value is
        /// returned to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetProjectQualitySettingLevel(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            try
            {
                int iLevel;
                o.GetByType<int>(L, 1, out iLevel);
                QualityLevel level = (QualityLevel)iLevel;
                QualityManager.SetProjectQualitySettingLevel(level);
                return 0;
            }
            catch (Exception e)
            {
                o.throwError(L, e);
                return 0;
            }
        }
		/// <summary>
		/// Adds the twelve settings functions to the table on top of the Lua stack.
		/// </summary>
		public static void Reg(IntPtr L)
		{
            LuaStatic.addMember(L, GetCurrentQualityLevel);
			LuaStatic.addMember(L, SetQualityLevel);
            LuaStatic.addMember(L, SetResolution);
            LuaStatic.addMember(L, SetQualitySetterLevel);
            LuaStatic.addMember(L, SetProjectQualitySettingLevel);
            LuaStatic.addMember(L, GetSystemInfoStr);
            LuaStatic.addMember(L, GetGPUName);
            LuaStatic.addMember(L, GetMainSystemInfo);
            LuaStatic.addMember(L, GetPlatform);
            LuaStatic.addMember(L, GetSleepTimeOut);
            LuaStatic.addMember(L, SetSleepTimeOut);
            LuaStatic.addMember(L, SetTargetFramerate);
		}
	}
}
