/*
 * Forwards Lua calls to the SDK object returned by Game.Instance().GetSdk(), and opens web views
 * through Platform. The CallSdkMethod family shares one calling shape: a method name at position
 * 1, followed by any number of arguments that are collected into an object array. The variants
 * differ only in which result type they push back. Every entry catches exceptions and routes them
 * through reportException.
 */
using System;
using LuaInterface;
using UnityEngine;
using VALSANEX;
using VALSANEX.Logic;
using Common;

namespace Script
{
    static class SDKExport2Lua
    {
        static private LuaCSFunction IsSDKLogined_s = null;
        static private LuaCSFunction LoadWebview_s = null;
        static private LuaCSFunction CallSdkMethod_s = null;
        static private LuaCSFunction CallSdkMethodReturnInt_s = null;
        static private LuaCSFunction CallSdkMethodReturnBool_s = null;
        static private LuaCSFunction CallSdkMethodReturnString_s = null;

        /// <summary>
        /// Hands the exception to throwError so it is reported to Lua. Its 0 result lets each catch
        /// block end with a single return.
        /// </summary>
        static int reportException(ObjectTranslator trans, IntPtr L, Exception e)
        {
            trans.throwError(L, e);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int IsSDKLogined(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);

            try
            {
                // Pushes the SDK data's login flag as a Lua boolean.
                o.push(L, Game.Instance().GetSdk().Data.IsSdkLogined);
                return 1;  // 返回一个参数在堆栈里
            }
            catch (Exception e)
            {
                return reportException(o, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LoadWebview(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);

            try
            {
                string cacheDir = null;
                o.GetByType<string>(L, 1, out cacheDir);
                string extra = null;
                o.GetByType<string>(L, 2, out extra);

                // Both strings are required. If either one is nil, the call does nothing and still
                // returns no values.
                if (cacheDir != null && extra != null)
                {
                    Platform.LoadWebView(cacheDir, extra);
                }
                return 0; // 返回0个参数在堆栈里
            }
            catch (Exception e)
            {
                return reportException(o, L, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CallSdkMethod(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);

            try
            {
                // string.Empty is only a starting value, because GetByType assigns the out
                // parameter.
                string methodName = string.Empty;
                o.GetByType<string>(L, 1, out methodName);

                // popValues collects every value above position 1, meaning the arguments after the
                // method name, and trims the stack back to that position. For example,
                // CallSdkMethod("m", 6, "x") gives args {6, "x"}.
                object[] args = o.popValues(L, 1);

                // This variant returns nothing to Lua.
                Game.Instance().GetSdk().CallSdkMethod(methodName, args);

                return 0;
            }
            catch (Exception e)
            {
                return reportException(o, L, e);
            }
        }


        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CallSdkMethodReturnInt(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);

            try
            {
                string methodName = string.Empty;
                o.GetByType<string>(L, 1, out methodName);

                object[] args = o.popValues(L, 1);

                // The int result is pushed back as a single Lua number.
                int ret = Game.Instance().GetSdk().CallSdkMethodReturnInt(methodName, args);
                o.push(L, ret);
                return 1;
            }
            catch (Exception e)
            {
                return reportException(o, L, e);
            }
        }


        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CallSdkMethodReturnBool(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);

            try
            {
                string methodName = string.Empty;
                o.GetByType<string>(L, 1, out methodName);

                object[] args = o.popValues(L, 1);

                // The bool result is pushed back as a single Lua boolean.
                bool ret = Game.Instance().GetSdk().CallSdkMethodReturnBool(methodName, args);
                o.push(L, ret);
                return 1;
            }
            catch (Exception e)
            {
                return reportException(o, L, e);
            }
        }


        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CallSdkMethodReturnString(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);

            try
            {
                string methodName = string.Empty;
                o.GetByType<string>(L, 1, out methodName);

                object[] args = o.popValues(L, 1);

                // The string result is pushed as the single return value.
                string ret = Game.Instance().GetSdk().CallSdkMethodReturnString(methodName, args);
                o.push(L, ret);
                return 1;
            }
            catch (Exception e)
            {
                return reportException(o, L, e);
            }
        }

        /// <summary>
        /// Adds the six SDK functions to the table on top of the Lua stack.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, IsSDKLogined);
            LuaStatic.addMember(L, LoadWebview);
            LuaStatic.addMember(L, CallSdkMethod);
            LuaStatic.addMember(L, CallSdkMethodReturnInt);
            LuaStatic.addMember(L, CallSdkMethodReturnBool);
            LuaStatic.addMember(L, CallSdkMethodReturnString);
        }
    }
}
