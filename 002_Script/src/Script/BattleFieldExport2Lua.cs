/*
 * Exposes battle, camera, arrow and UI helpers to Lua as raw Lua C functions. Each function reads
 * positional arguments off the Lua stack through an ObjectTranslator, calls into the game, and
 * returns how many values it pushed back. Most functions fetch the current Battlefield from
 * Game.Instance() on each call; when there is none they return 0 with nothing pushed, so Lua sees
 * nil or no effect. Batch variants walk the arguments up to lua_gettop in fixed-size groups, one
 * group per warrior, widget or entry. A few functions write static configuration (unit-type data,
 * camera presets, arrow UVs and textures, flags) and do not depend on a battlefield, and Reg hands
 * every function to LuaStatic.addMember with the given Lua state.
 */
#define USE_EVENTHANDLER
using System;
using UnityEngine;
using LuaInterface;
using Protocol;
using Geometries;

namespace Script
{   
    /// <summary>
    /// Holds no fields of its own; each call resolves the battlefield again, so the functions act
    /// on whichever Battlefield Game.Instance() returns at that moment and keep nothing between
    /// calls.
    /// </summary>
    internal static class BattleFieldExport2Lua
    {
        /// <summary>
        /// Sets one warrior's group action. Lua passes the warrior's global ID in slot 1 and the
        /// action as an integer in slot 2. The integer is cast to WarriorGroupAction without a
        /// range check, since a C# enum cast accepts any int. Returns 0 because nothing is pushed
        /// back.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWarriorAction(IntPtr L)
        {                                  
            Battlefield battlefield = Game.Instance().GetBattlefield();
            // Without a battlefield the function does nothing and reports zero results, which a
            // Lua caller reads as nil; the same guard opens most functions below.
            if (battlefield == null)
            {
                return 0;                  
            }                              
            // The translator is fetched only after the battlefield check, so a call made with no
            // battlefield never reads its arguments.
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            int WarriorGlobalID = 0;
            ot.GetByType<int>(L, 1, out WarriorGlobalID);
            WarriorGroupAction nAct = (WarriorGroupAction)ot.getAsType<int>(L, 2);
            battlefield.SetWarriorAction(WarriorGlobalID, nAct);     
            return 0;                      
        }                                  

        /// <summary>
        /// 设置一批士兵的行为
        /// </summary>
        /// <param name="WarriorGlobalID"></param>
        /// <param name="nAct"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWarriorsAction(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            
            // Arguments come in (global ID, action) pairs, so the loop starts at slot 1 and steps
            // by 2. For example, with arguments 101, 3, 102, 5, lua_gettop gives 4 and i takes 1
            // and 3: warrior 101 gets action 3 and warrior 102 gets action 5. With zero arguments
            // the loop body never runs.
            int nParam = LuaDLL.lua_gettop(L);
            int nGlobalID = 0;
            WarriorGroupAction nAct = WarriorGroupAction.GA_IDLE;
            for (int i = 1; i < nParam + 1; i += 2)
            {
                ot.GetByType<int>(L, i, out nGlobalID);
                nAct = (WarriorGroupAction)ot.getAsType<int>(L, i + 1);
                battlefield.SetWarriorAction(nGlobalID, nAct);
            }
            return 0;
        }

        /// <summary>
        /// 设置一批士兵播放行为时的音频
        /// </summary>
        /// <param name="WarriorGlobalID"></param>
        /// <param name="nAct"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWarriorsActionAudio(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);

            // Same pairwise walk as SetWarriorsAction, but the second element of each pair is a
            // string naming the action audio. With 6 arguments the loop visits slots 1, 3 and 5
            // and sets audio for three warriors.
            int nParam = LuaDLL.lua_gettop(L);
            int nGlobalID = 0;
            string actionName = string.Empty;
            for (int i = 1; i < nParam + 1; i += 2)
            {
                ot.GetByType<int>(L, i, out nGlobalID);
                ot.GetByType<string>(L, i + 1, out actionName);
                battlefield.SetWarriorActionAudio(nGlobalID, actionName);
            }
            return 0;
        }

        /// <summary>
        /// 关闭所有士兵的播放行为时的音频
        /// </summary>
        /// <param name="WarriorGlobalID"></param>
        /// <param name="nAct"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CloseAllWarriorActionAudio(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }

            // Takes no arguments and never reads the Lua stack, so any values passed are ignored.
            // It acts on the battlefield's whole warriors collection rather than on individual
            // IDs.
            battlefield.GetWarriors().CloseAllWarriorActionAudio();
            return 0;
        }

        /// <summary>
        /// 设置全员播放行为时的音频的混音
        /// </summary>
        /// <param name="WarriorGlobalID"></param>
        /// <param name="nAct"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetAllWarriorActionAudioVolume(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Slot 1 is the only argument and is read as a float; the same volume goes to every
            // warrior's action audio through the warriors collection.
            float volume = ot.getAsType<float>(L, 1);
            battlefield.GetWarriors().SetAllWarriorActionAudioVolume(volume);
            return 0;
        }

        /// <summary>
        /// 指挥官单个跑位
        /// </summary>
        /// <param name="WarriorGlobalID"></param>
        /// <param name="nAct"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWarriorGoTo(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            int nGlobalID = 0;
            ot.GetByType<int>(L, 1, out nGlobalID);
            // The target is built on the ground plane: slot 2 becomes x, slot 3 becomes z and y is
            // fixed at 0. A call with 7, 10.5, -3, 0.2 sends warrior 7 toward (10.5, 0, -3) with
            // 0.2 as the delta.
            Vector3 vTargetPos = new Vector3(ot.getAsType<float>(L, 2), 0, ot.getAsType<float>(L, 3));
            float fDelta = 0.0f;
            ot.GetByType<float>(L, 4, out fDelta);
            // An unknown global ID yields null here, and the call then does nothing without
            // reporting anything to Lua.
            Warrior warrior = (Warrior)battlefield.GetWarriors().GetWarriorByGlobalID(nGlobalID);
            if (warrior != null)
            {
                warrior.CommanderGoto(vTargetPos, fDelta);
            }
            return 0;
        }

        /// <summary>
        /// 指挥官全体跑位
        /// </summary>
        /// <param name="WarriorGlobalID"></param>
        /// <param name="nAct"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWarriorsGoTo(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);

            // Each warrior takes four slots: global ID, x, z and delta, so 8 arguments make i run
            // 1 and 5. v3Pos keeps y at 0 from Vector3.zero because only x and z are ever written.
            // Vector3 is a struct, so each CommanderGoto call receives its own copy even though
            // the local is reused across iterations.
            int nParam = LuaDLL.lua_gettop(L);
            int nGlobalID = 0;
            Vector3 v3Pos = Vector3.zero;
            float fDelta = 0.0f;
            for (int i = 1; i < nParam + 1; i += 4)
            {
                ot.GetByType<int>(L, i, out nGlobalID);
                v3Pos.x = ot.getAsType<float>(L, i + 1);
                v3Pos.z = ot.getAsType<float>(L, i + 2);
                ot.GetByType<float>(L, i + 3, out fDelta);

                Warrior warrior = (Warrior)battlefield.GetWarriors().GetWarriorByGlobalID(nGlobalID);
                if (warrior != null)
                {
                    warrior.CommanderGoto(v3Pos, fDelta);
                }
            }
            return 0;
        }

        /// <summary>
        /// 再来个不需要兵种类型s的。
        /// </summary>
        /// <param name="SrcGlobalID"></param>
        /// <param name="TargetGlobalID"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetHand2HandTarget(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Slot 1 is the source warrior ID and slot 2 the target ID, both read inline and
            // forwarded in that order.
            battlefield.SetHand2HandTarget(ot.getAsType<int>(L, 1), ot.getAsType<int>(L, 2));
            return 0;
        }

        /// <summary>
        /// 设置一批近战士兵目标不需要对应的动作，那是lua代码里的事儿
        /// </summary>
        /// <param name="SrcGlobalID"></param>
        /// <param name="TargetGlobalID"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetHand2HandTargets(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);


            // Pairs of (source, target) IDs, so 6 arguments give three source warriors one target
            // each. C# evaluates arguments left to right, so slot i is read as the source before
            // slot i + 1 is read as the target.
            int nParam = LuaDLL.lua_gettop(L);
            for (int i = 1; i < nParam + 1; i += 2)
            {
                battlefield.SetHand2HandTarget(ot.getAsType<int>(L, i), ot.getAsType<int>(L, i + 1));
            }
            return 0;
        }
        
        /// <summary>
        /// 设置远程战士兵目标不需要对应的动作，那是lua代码里的事儿
        /// </summary>
        /// <param name="SrcGlobalID"></param>
        /// <param name="TargetGlobalID"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetShotTarget(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Same two-slot shape as SetHand2HandTarget, routed to the battlefield's SetShotTarget
            // instead.
            battlefield.SetShotTarget(ot.getAsType<int>(L, 1), ot.getAsType<int>(L, 2));
            return 0;
        }

        /// <summary>
        /// 设置一批远程战士兵目标不需要对应的动作，那是lua代码里的事儿
        /// </summary>
        /// <param name="SrcGlobalID"></param>
        /// <param name="TargetGlobalID"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetShotTargets(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);

            int nParam = LuaDLL.lua_gettop(L);
            // Pairwise like SetHand2HandTargets: 4 arguments make two SetShotTarget calls, with
            // slots (1, 2) and (3, 4).
            for (int i = 1; i < nParam + 1; i += 2)
            {
                battlefield.SetShotTarget(ot.getAsType<int>(L, i), ot.getAsType<int>(L, i + 1));
            }
            return 0;
        }

        /// <summary>
        /// 设置士兵血值
        /// </summary>
        /// <param name="WarriorGlobalID"></param>
        /// <param name="nCurHP"></param>
        /// <param name="nMaxHP"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWarriorsHP(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);

            // Triples of (global ID, current HP, max HP), with both HP values read as floats.
            // Arguments 4, 80, 100, 9, 0, 100 set warrior 4 to 80 of 100 and warrior 9 to 0 of
            // 100. A missing warrior is skipped without affecting the rest of the batch.
            int nParam = LuaDLL.lua_gettop(L);
            int nGlobalID = 0;
            float nCurHP = 0;
            float nMaxHP = 0;
            for (int i = 1; i < nParam + 1; i += 3)
            {
                ot.GetByType<int>(L, i, out nGlobalID);
                ot.GetByType<float>(L, i + 1, out nCurHP);
                ot.GetByType<float>(L, i + 2, out nMaxHP);

                Warrior warrior = (Warrior)battlefield.GetWarriors().GetWarriorByGlobalID(nGlobalID);
                if (warrior != null)
                {
                    warrior.SetHP(nCurHP, nMaxHP);
                }
            }
            return 0;
        }


        /// <summary>
        /// 设置目标单位为tuji
        /// </summary>
        /// <param name="nTuJiID"></param>
        /// <param name="nTuJiType"></param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetTuJi(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Two ints in slot order go straight to battlefield.SetTuJi; nothing is checked here
            // beyond the battlefield existing.
            battlefield.SetTuJi(ot.getAsType<int>(L, 1), ot.getAsType<int>(L, 2));
            return 0;
        }

        /// <summary>
        /// 设置一批目标单位为tuji
        /// </summary>
        /// <param name="nTuJiID"></param>
        /// <param name="nTuJiType"></param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetTuJis(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Pairs, so 4 arguments make two SetTuJi calls with slots (1, 2) and (3, 4).
            int nParam = LuaDLL.lua_gettop(L);
            for (int i = 1; i < nParam + 1; i += 2)
            {
                battlefield.SetTuJi(ot.getAsType<int>(L, i), ot.getAsType<int>(L, i + 1));
            }
            return 0;
        }


        /// <summary>
        /// 设置目标单位为yingji
        /// </summary>
        /// <param name="nTuJiID"></param>
        /// <param name="nTuJiType"></param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetYingJi(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Reads only slot 1, unlike SetTuJi, which takes a second int.
            battlefield.SetYingJi(ot.getAsType<int>(L, 1));
            return 0;
        }

        /// <summary>
        /// 设置一批目标单位为yingji
        /// </summary>
        /// <param name="nTuJiID"></param>
        /// <param name="nTuJiType"></param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetYingJis(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            int nParam = LuaDLL.lua_gettop(L);
            // The stride is 1, so every argument is a single ID: arguments 3, 8, 12 call SetYingJi
            // three times.
            for (int i = 1; i < nParam + 1; i++)
            {
                battlefield.SetYingJi(ot.getAsType<int>(L, i));
            }
            return 0;
        }

        /// <summary>
        /// 添加一个特效到士兵
        /// </summary>
        /// <param name="nGlobalID"></param>
        /// <param name="FxName"></param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddWarriorFx(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }

            ObjectTranslator ot = ObjectTranslator.FromState(L);
            
            // The sixth argument is optional: lua_gettop checks whether it was passed, and 0 is
            // used otherwise, so a five-argument call behaves like one ending in 0. Slots 1 to 5
            // are read as warrior ID, effect name, bool, float and bool. The float returned by
            // battlefield.AddWarriorFx is pushed back, so Lua receives one value.
            float fLength = battlefield.AddWarriorFx(ot.getAsType<int>(L, 1), ot.getAsType<string>(L, 2), ot.getAsType<bool>(L, 3), ot.getAsType<float>(L, 4),
                ot.getAsType<bool>(L, 5), LuaDLL.lua_gettop(L) > 5 ? ot.getAsType<int>(L, 6) : 0);
            ot.PushByType<float>(L, fLength);
            return 1;
        }

        /// <summary>
        /// 给相应阵营周围添加特效
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="FxName"></param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddCWFx(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Calls a different AddWarriorFx overload that starts with the effect name and takes
            // no warrior ID, reading string, float, bool, float and float from slots 1 to 5. It
            // pushes the returned float and reports one result.
            float fLength = battlefield.AddWarriorFx(ot.getAsType<string>(L, 1), ot.getAsType<float>(L, 2), ot.getAsType<bool>(L, 3), ot.getAsType<float>(L, 4), ot.getAsType<float>(L, 5));
            ot.PushByType<float>(L, fLength);
            return 1;
        }

        /// <summary>
        /// 移除一个特效到士兵
        /// </summary>
        /// <param name="nGlobalID"></param>
        /// <param name="FxName"></param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int RemoveWarriorFx(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Reads the warrior ID, effect name and a bool from slots 1 to 3 and pushes nothing,
            // unlike AddWarriorFx, which returns a length.
            battlefield.RemoveWarriorFx(ot.getAsType<int>(L, 1), ot.getAsType<string>(L, 2), ot.getAsType<bool>(L, 3));
            return 0;
        }

        /// <summary>
        /// 设置正在施法的技能信息
        /// </summary>
        /// <param name="isSingular"></param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetCastingSkillInfo(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }

            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Forwards an int, a bool and a float from slots 1 to 3 to battlefield.SetCastingInfo.
            battlefield.SetCastingInfo( ot.getAsType<int>(L, 1),ot.getAsType<bool>(L, 2), ot.getAsType<float>(L, 3));
            return 0;
        }


        /// <summary>
        /// Forwards four arguments, read as int, float, int, float, to battlefield.SetAssaultInfo.
        /// The Lua side names nothing, so the slot order must match that method's parameter order.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetAssaultInfo(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            battlefield.SetAssaultInfo(ot.getAsType<int>(L, 1), ot.getAsType<float>(L, 2), ot.getAsType<int>(L, 3), ot.getAsType<float>(L, 4));
            return 0;
        }


        /// <summary>
        /// 设置撤退信息
        /// </summary>
        /// <param name="nGlobalID"></param>
        /// <param name="fRetreatTime"></param>
        /// <param name="nSide"></param>
        /// <param name="fDelayTimer"></param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetBackInfo(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Slot 1 is read as an int and slots 2 to 4 as floats, all forwarded in order to
            // battlefield.SetBackInfo.
            battlefield.SetBackInfo(ot.getAsType<int>(L, 1), ot.getAsType<float>(L, 2), ot.getAsType<float>(L, 3), ot.getAsType<float>(L, 4));
            return 0;
        }

        /// <summary>
        /// 去色，我们的方法是用alpha shader调节色素亮度
        /// </summary>
        /// <param name="isActive"></param>
        /// <param name="color"></param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetColorAnim(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Slot 2 is read directly as a UnityEngine.Color, so Lua must pass a Color object
            // rather than separate channel numbers; slot 1 is the bool.
            battlefield.SetColorAnim(ot.getAsType<bool>(L, 1), ot.getAsType<Color>(L, 2));
            return 0;
        }

        /// <summary>
        /// 清除战场中的部队信息，断线重连后用
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ClearBattleInfo(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            // Takes no arguments; clearing is delegated entirely to battlefield.Clear.
            battlefield.Clear();
            return 0;
        }

        /// <summary>
        /// Four ints followed by two strings, in that order, go to battlefield.AddFormation; that
        /// method defines what they mean.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddFormation(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            battlefield.AddFormation(ot.getAsType<int>(L, 1), ot.getAsType<int>(L, 2), ot.getAsType<int>(L, 3), ot.getAsType<int>(L, 4), ot.getAsType<string>(L, 5), ot.getAsType<string>(L, 6));
            return 0;
        }

        /// <summary>
        /// Has no battlefield check, so unit-type data can be stored whether or not a battle
        /// exists. The data goes to the static BattleFormationManager.AddMilitypeInfo rather than
        /// to a battlefield instance.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddCSVMilitypeConfig(IntPtr L)
        {
            ObjectTranslator ot = ObjectTranslator.FromState(L);

            // Twelve arguments are read strictly by position: three path strings, three floats,
            // two bools, two weapon strings, an int and a final bool. Shifting any one slot on the
            // Lua side shifts every later value into the wrong parameter.
            string strCommanderPath;
            ot.GetByType<string>(L, 1, out strCommanderPath);

            string strUnitPath;
            ot.GetByType<string>(L, 2, out strUnitPath);

            string strFxPath;
            ot.GetByType<string>(L, 3, out strFxPath);

            float fModelScaleRatio;
            ot.GetByType<float>(L, 4, out fModelScaleRatio);

            float fSpeedMutiper;
            ot.GetByType<float>(L, 5, out fSpeedMutiper);

            float fMertiSpeedMutiper;
            ot.GetByType<float>(L, 6, out fMertiSpeedMutiper);

            bool bHasHorse;
            ot.GetByType<bool>(L, 7, out bHasHorse);

            bool bHasWeapon;
            ot.GetByType<bool>(L, 8, out bHasWeapon);

            string weapons1;
            ot.GetByType<string>(L, 9, out weapons1);

            string weapons2;
            ot.GetByType<string>(L, 10, out weapons2);

            int nCopyType;
           ot.GetByType<int>(L, 11, out nCopyType);
            bool bFly;
           ot.GetByType<bool>(L, 12, out bFly);

            BattleFormationManager.AddMilitypeInfo(
                strCommanderPath,
                strUnitPath,
                strFxPath,
                fModelScaleRatio,
                fSpeedMutiper,
                fMertiSpeedMutiper,
                bHasHorse,
                bHasWeapon,
                weapons1,
                weapons2,
                nCopyType, bFly );
            return 0;
        }



        /// <summary>
        /// 设置阵法
        /// </summary>
        /// <param name="nFormationID"></param>
        /// <param name="bUseExtendSkill"></param>
        /// <param name="ExtendSkillRange"></param>
        /// <param name="extendSkillFx"></param>
        /// <param name="nDuration"></param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetZhanfa(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Reads int, bool, int, string and float from slots 1 to 5; the doc comment's
            // nDuration arrives as the float in slot 5.
            battlefield.SetZhanfa(ot.getAsType<int>(L, 1), ot.getAsType<bool>(L, 2), ot.getAsType<int>(L, 3), ot.getAsType<string>(L, 4), ot.getAsType<float>(L, 5));
            return 0;
        }


        /// <summary>
        /// 获取指挥官
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetWarriorCommander(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Looks up the commander for the ID in slot 1 and pushes it as a generic object. A
            // null result returns zero values, so the Lua caller gets nil.
            object obj = battlefield.GetWarriorCommander(ot.getAsType<int>(L, 1));

            if (null == obj)
            {
                return 0;
            }
            ot.PushByType<object>(L, obj);
            return 1;
        }

        /// <summary>
        /// 设置byebye类型
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWarriorFadeType(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Two ints from slots 1 and 2 go to battlefield.SetWarriorFadeType in order.
            battlefield.SetWarriorFadeType(ot.getAsType<int>(L, 1), ot.getAsType<int>(L, 2));
            return 0;
        }

        /// <summary>
        /// 添加一只部队
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddWarrior(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // The call is wrapped so that an exception thrown while reading the 14 arguments or
            // adding the warrior goes to ot.throwError instead of propagating out of the callback.
            // Slot 2 becomes ESIDE and slot 8 becomes EMILITYPE by plain casts.
            try
            {
                battlefield.GetWarriors().AddWarrior(
                    ot.getAsType<int>(L, 1),
                    (ESIDE)ot.getAsType<int>(L, 2),
                    ot.getAsType<float>(L, 3),
                    ot.getAsType<float>(L, 4),
                    ot.getAsType<float>(L, 5),
                    ot.getAsType<float>(L, 6),
                    ot.getAsType<int>(L, 7),
                    (EMILITYPE)ot.getAsType<int>(L, 8),
                    ot.getAsType<int>(L, 9),
                    ot.getAsType<bool>(L, 10),
                    ot.getAsType<int>(L, 11),
                    ot.getAsType<bool>(L, 12),
                    ot.getAsType<string>(L, 13),
                    ot.getAsType<float>(L, 14));
            }
            catch (Exception ex)
            {
                ot.throwError(L, ex);
                return 0;
            }

            return 0;
        }

        /// <summary>
        /// 部队开始行军，开始战斗
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BeginFight(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Slot 1 is the only argument, an int handed to the warriors collection's BeginFight.
            battlefield.GetWarriors().BeginFight(ot.getAsType<int>(L, 1));
            return 0;
        }

        /// <summary>
        /// 暂停战斗
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BattlePause(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            // Pausing touches three things in turn: the battlefield flag, the warriors and the
            // arrow pool. BattleResume mirrors these three calls with false and Resume, so a
            // change here needs a matching change there.
            battlefield.SetPaused(true);
            battlefield.GetWarriors().Pause();
            battlefield.GetArrowPoolScript().Pause();
            return 0;
        }

        /// <summary>
        /// 恢复战斗
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BattleResume(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            battlefield.SetPaused(false);
            battlefield.GetWarriors().Resume();
            battlefield.GetArrowPoolScript().Resume();
            return 0;
        }

        /// <summary>
        /// 获取摄像机控制器
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetBattleCameraCtrl(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // A missing battlefield and a missing camera controller both return zero values, so
            // Lua sees nil in either case and has to check before use.
            BfCameraController camCtrl = battlefield.GetCameraCtrl();
            if (camCtrl == null)
            {
                return 0;
            }
            ot.PushByType<BfCameraController>(L, camCtrl);
            return 1;
        }

        /// <summary>
        /// 设置部队当前坐标和朝向
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWarriorPos(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Slot 1 selects the warrior. The four floats are read only if that warrior exists, so
            // an unknown ID makes the call a no-op.
            Warrior w = battlefield.GetWarriors().GetWarriorByGlobalID(ot.getAsType<int>(L, 1));
            if (w != null)
            {
                float fPosX, fPosZ;
                float fRotX, fRotZ;
                ot.GetByType<float>(L, 2, out fPosX);
                ot.GetByType<float>(L, 3, out fPosZ);
                ot.GetByType<float>(L, 4, out fRotX);
                ot.GetByType<float>(L, 5, out fRotZ);

                // Both vectors lie in the ground plane with y forced to 0: slots 2 and 3 give the
                // position's x and z, and slots 4 and 5 give the rotation vector's x and z.
                w.SetPositionAndRotation(new Vector3(fPosX, 0, fPosZ), new Vector3(fRotX, 0, fRotZ));
            }

            return 0;
        }

        /// <summary>
        /// 获得部队当前坐标
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetWarriorPos(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            Warrior w = battlefield.GetWarriors().GetWarriorByGlobalID(ot.getAsType<int>(L, 1));
            if (w != null)
            {
                // Only x and z are returned, as two separate numbers in that order; y is dropped.
                // An unknown ID pushes nothing, so both Lua results are nil.
                Vector3 pos = w.GetPos();
                ot.PushByType<float>(L, pos.x);
                ot.PushByType<float>(L, pos.z);

                return 2;
            }

            return 0;
        }

        /// <summary>
        /// 获得战场内所有部队当前坐标和朝向
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetAllWarriorPos(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            bool bOnlyCommander;
            float truePosX, truePosZ;
            ot.GetByType<bool>(L, 1, out bOnlyCommander);
            ot.GetByType<float>(L, 2, out truePosX);
            ot.GetByType<float>(L, 3, out truePosZ);
            // Slot 1 restricts the query to commanders when true, and slots 2 and 3 are passed
            // through as floats. The returned array is flattened onto the stack, one Lua value per
            // element, so the caller receives a variable number of results.
            object[] args = battlefield.GetWarriors().GetWarriorsPoses(bOnlyCommander, truePosX, truePosZ);
            // lua_checkstack tries to make room for args.Length more values and returns false if
            // it cannot. A C function is guaranteed only LUA_MINSTACK free slots, so a long array
            // could otherwise exceed the available stack.
            if (!LuaDLL.lua_checkstack(L, args.Length))
            {
                ot.throwError(L, new Exception("lua stack overflow"));
                return 0;
            }
            for (int i = 0; i < args.Length; i++)
            {
                ot.PushByType<object>(L, args[i]);
            }
            return args.Length;
        }

        /// <summary>
        /// 战场初始化
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int InitBattle(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Nine arguments in fixed order; slots 6 to 8 are floats with no inline label, and
            // slot 9 is cast to ESIDE.
            battlefield.InitBattle(
                ot.getAsType<bool>(L, 1),           //bIsPVE
                ot.getAsType<int>(L, 2),            //nMapID
                ot.getAsType<int>(L, 3),            //nBlockID
                ot.getAsType<bool>(L, 4),           //bIsJoinedBattle
                ot.getAsType<bool>(L, 5),           //bShowResult
                ot.getAsType<float>(L, 6),
                ot.getAsType<float>(L, 7),
                ot.getAsType<float>(L, 8),
                (ESIDE)ot.getAsType<int>(L, 9));     //eSelfBattleFieldSide
            return 0;
        }

        /// <summary>
        /// 在战斗开始播放战报之前，通知 Battlefield
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int OnBattleStarted(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();

            if (battlefield == null)
            {
                return 0;
            }

            // Takes no arguments and returns no results; it only notifies the battlefield.
            battlefield.OnBattleStarted();

            return 0;
        }

        /// <summary>
        /// 提前释放一定资源
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReleaseResourceBeforeResultUI(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();

            if (battlefield == null)
            {
                return 0;
            }

            // Differs from ReleaseResourceAfterResultUI only in which battlefield release method
            // it calls; neither reads arguments.
            battlefield.ReleaseResourceBeforeBattleResultUI();

            return 0;
        }

        /// <summary>
        /// 提前释放一定资源
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReleaseResourceAfterResultUI(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();

            if (battlefield == null)
            {
                return 0;
            }

            // The later of the two release steps; like its counterpart, it returns nothing when no
            // battlefield exists.
            battlefield.ReleaseResourceAfterBattleResultUI();

            return 0;
        }

        /// <summary>
        /// 是否已完成初始化
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int IsWarriorInitialized(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }

            ObjectTranslator ot = ObjectTranslator.FromState(L);
            // Pushes the warriors' IsInitialized flag. With no battlefield nothing is pushed, and
            // the resulting nil is falsy in Lua just like false.
            ot.PushByType<bool>(L, battlefield.GetWarriors().IsInitialized);
            return 1;
        }

        /// <summary>
        /// 绑定小球到部队
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BindCircleToWarrior(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            int nWarriorGlobalID;
            ot.GetByType<int>(L, 1, out nWarriorGlobalID);
            GameObject ball;
            ot.GetByType<GameObject>(L, 2, out ball);
            // The ball in slot 2 is set active before it is bound to the warrior in slot 1; it is
            // used without a null check.
            ball.SetActive(true);
            battlefield.BindCircleToWarrior(nWarriorGlobalID, ball);
            return 0;
        }

        /// <summary>
        /// 设置小球相关图片
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetBattleNumbers(IntPtr L)
        {
            // Needs no battlefield; it works only on UI objects passed in from Lua.
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            
            int nParam = LuaDLL.lua_gettop(L);
            // Each number widget takes nine slots: object, height, animator, trigger name, label,
            // text, and red, green and blue. Two widgets need 18 arguments, visited at i = 1 and i
            // = 10.
            for (int i = 1; i < nParam + 1; i += 9)
            {
                //设置小球位置
                GameObject numObject;
                ot.GetByType<GameObject>(L, i, out numObject);
                if (numObject == null)
                {
                    // A null object skips its whole group of nine slots, because continue goes
                    // straight to i += 9.
                    continue;
                }
                numObject.SetActive(true);
                // Only local y comes from slot i + 1; x and z are set to 0 relative to the parent.
                numObject.transform.localPosition = new Vector3(0, ot.getAsType<float>(L, i + 1), 0);

                //暴击和起死回生时特效播放
                Animator animator;
                ot.GetByType<Animator>(L, i + 2, out animator);
                string strTrigger;
                ot.GetByType<string>(L, i + 3, out strTrigger);
                // The trigger fires only on an initialized Animator. Otherwise the warning reads
                // the grandparent's name, so an object reaching that branch needs two levels of
                // parents.
                if (null != animator && animator.isInitialized)
                {
                    animator.SetTrigger(strTrigger);
                }
                else
                {
                    Debug.LogWarning("go:" + numObject.transform.parent.parent.name +
                        "|animator null:" + (animator == null) + "|trigger:" + strTrigger);
                }

                UILabel label;
                ot.GetByType<UILabel>(L, i + 4, out label);
                label.text = ot.getAsType<string>(L, i + 5);
                // The three-argument Color constructor sets alpha to 1, so label opacity cannot be
                // changed from Lua here.
                label.color = new Color(ot.getAsType<float>(L, i + 6), ot.getAsType<float>(L, i + 7), ot.getAsType<float>(L, i + 8));

            }
            return 0;
        }

        /// <summary>
        /// 设置血条填充量
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetBattleHPBars(IntPtr L)
        {
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            int nParam = LuaDLL.lua_gettop(L);
            // Pairs of (UISprite, fill amount); for example, a bar at half is set by passing the
            // sprite and 0.5.
            for (int i = 1; i < nParam + 1; i += 2)
            {
                ot.getAsType<UISprite>(L, i).fillAmount = ot.getAsType<float>(L, i + 1);  
            }
            return 0;
        }

        /// <summary>
        /// 在战场上以世界坐标显示UI，如：技能展示
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ShowSkillIndicator(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            int nWarriorID;
            ot.GetByType<int>(L, 1, out nWarriorID);
            Warrior w = (Warrior)battlefield.GetWarriors().GetWarriorByGlobalID(nWarriorID);
            if (w != null)
            {
                // The warrior's world position is mapped through UnityTools.GetUIPosition before
                // the indicator is placed, so the indicator is positioned in whatever space that
                // helper returns.
                Vector3 actorPos = UnityTools.GetUIPosition(w.GetPos());
                GameObject indicator;
                ot.GetByType<GameObject>(L, 2, out indicator);
                indicator.transform.position = actorPos;
                // Play with layer -1 and normalized time 0 starts the state named in slot 5 from
                // its beginning, even if that state is already playing.
                indicator.GetComponent<Animator>().Play(ot.getAsType<string>(L, 5), -1, 0);

                // Attaches the effect named in slot 3 to the same warrior, passing the float from
                // slot 4, fixed bools true and false, and a trailing 0. This matches the shape the
                // AddWarriorFx export reads from Lua, and the returned length is discarded.
                battlefield.AddWarriorFx(nWarriorID, ot.getAsType<string>(L, 3), true, ot.getAsType<float>(L, 4), false, 0);
            }
            return 0;
        }

        /// <summary>
        /// 判断本地sdk是否已经执行logout方法
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int HasLogout(IntPtr L)
        {
            // No battlefield is involved; the SDK's HasLogout result is pushed as a single bool.
            ObjectTranslator ot = ObjectTranslator.FromState(L);

            ot.PushByType<bool>(L, Game.Instance().GetSdk().HasLogout());

            return 1;
        }

        /// <summary>
        /// 设置组位置（组可以包含子组[Team]）
        /// 传入参数列表
        /// NGUI.GameObject target -  要设置的对象
        /// Float _x                -  对象的x坐标
        /// Float _y                -  对象的y坐标
        /// Float _z                -  对象的z坐标
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetGroupPosition(IntPtr L)
        {
            ObjectTranslator ot = ObjectTranslator.FromState(L);

            int nParam = LuaDLL.lua_gettop(L);
            // Counts from 0 and reads i + 1 to i + 4, which still visits slots in groups of four,
            // so eight arguments set two objects. The values are written to transform.position, so
            // they are world coordinates.
            for (int i = 0; i < nParam; i += 4)
            {
                GameObject target;
                ot.GetByType<GameObject>(L, i + 1, out target);
                float _x;
                ot.GetByType<float>(L, i + 2, out _x);
                float _y;
                ot.GetByType<float>(L, i + 3, out _y);
                float _z;
                ot.GetByType<float>(L, i + 4, out _z);
                target.transform.position = new Vector3(_x, _y, _z);
            }
            return 0;
        }

        /// <summary>
        /// 设置组UI位置（组可以包含子组[Team]）
        /// 传入参数列表
        /// NGUI.GameObject target -  要设置的对象
        /// Float _x                -  对象的x坐标
        /// Float _y                -  对象的y坐标
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetGroupUIPosition(IntPtr L)
        {
            ObjectTranslator ot = ObjectTranslator.FromState(L);

            int nParam = LuaDLL.lua_gettop(L);
            // Groups of three: object, x and y, written to localPosition with z fixed at 0, so
            // placement is relative to each object's parent.
            for (int i = 0; i < nParam; i += 3)
            {
                GameObject target;
                ot.GetByType<GameObject>(L, i + 1, out target);
                float _x;
                ot.GetByType<float>(L, i + 2, out _x);
                float _y;
                ot.GetByType<float>(L, i + 3, out _y);
                target.transform.localPosition = new Vector3(_x, _y, 0);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetUnitFSMEnabled(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }

            Battlefield bttlfield = Game.Instance().GetBattlefield();
            if (null != bttlfield)
            {
                ObjectTranslator ot = ObjectTranslator.FromState(L);
                bool bEnabled;
                ot.GetByType<bool>(L, 1, out bEnabled);
                // Slot 1 is written straight into the battlefield's public m_bUnitFSMEnabled
                // field; no method is called.
                bttlfield.m_bUnitFSMEnabled = bEnabled;
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetBattleWinner(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }

            ObjectTranslator ot = ObjectTranslator.FromState(L);

            // Pushes the int from battlefield.GetWinner as the single result.
            ot.PushByType<int>(L, battlefield.GetWinner());

            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int OnFrameEnd(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }

            // Takes no arguments and returns no results; it forwards to battlefield.OnFrameEnd.
            battlefield.OnFrameEnd();

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SendException(IntPtr L)
        {
            // Needs no battlefield. The slots are an int ID, a name string and a byte array, all
            // passed to Game.SendBattleException.
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            try
            {
                int id;
                ot.GetByType<int>(L, 1, out id);
                string expName;
                ot.GetByType<string>(L, 2, out expName);
                byte[] exp;
                ot.GetByType<byte[]>(L, 3, out exp);

                Game.Instance().SendBattleException(id, expName, exp);

                return 0;
            }
            catch (Exception ex)
            {
                ot.throwError(L, ex);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BattlePreloadFx(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }

            ObjectTranslator ot = ObjectTranslator.FromState(L);

            try
            {
                string fxName;
                ot.GetByType<string>(L, 1, out fxName);
                // Slot 1 is the effect name given to battlefield.PreloadFx; failures go to
                // ot.throwError like the other guarded calls.
                battlefield.PreloadFx(fxName);

                return 0;
            }
            catch (Exception ex)
            {
                ot.throwError(L, ex);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BattleFocusWarriors(IntPtr L)
        {
            Battlefield battlefield = Game.Instance().GetBattlefield();
            if (battlefield == null)
            {
                return 0;
            }

            ObjectTranslator ot = ObjectTranslator.FromState(L);

            try
            {
                int nParam = LuaDLL.lua_gettop(L);
                bool isFocus;
                // Slot 1 is a bool applied to every warrior named after it, and slots 2 to the top
                // are global IDs. So (true, 5, 9) sets focus on warriors 5 and 9, and IDs with no
                // warrior are skipped.
                ot.GetByType<bool>(L, 1, out isFocus);
                int nGlobalID;
                for (int i = 2; i < nParam + 1; i++)
                {
                    ot.GetByType<int>(L, i, out nGlobalID);
                    Warrior w = (Warrior)battlefield.GetWarriors().GetWarriorByGlobalID(nGlobalID);
                    if (null != w)
                    {
                        w.SetFocusTarget(isFocus);
                    }
                }
            }
            catch (Exception ex)
            {
                ot.throwError(L, ex);
                return 0;
            }

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int InitCameraConfig(IntPtr L)
        {
            ObjectTranslator ot = ObjectTranslator.FromState(L);

            try
            {
                int nParam = LuaDLL.lua_gettop(L);
                // param advances by one after each read, so the ID sits in slot 1 and 39 floats
                // follow in slots 2 to 40, in exactly the field order below. Inserting or
                // reordering a field here shifts every later slot.
                int param = 1;

                int nID;
                ot.GetByType<int>(L, param++, out nID);
                // The config is filled field by field through out arguments and then stored for
                // nID by the static BfCameraController.InitConfig, so no battlefield is required.
                BfCameraController.CameraConfig cfg = new BfCameraController.CameraConfig();
                ot.GetByType<float>(L, param++, out cfg.posInitBuzhen1.x);
                ot.GetByType<float>(L, param++, out cfg.posInitBuzhen1.y);
                ot.GetByType<float>(L, param++, out cfg.posInitBuzhen1.z);
                ot.GetByType<float>(L, param++, out cfg.rotInitBuzhen1.x);
                ot.GetByType<float>(L, param++, out cfg.rotInitBuzhen1.y);
                ot.GetByType<float>(L, param++, out cfg.rotInitBuzhen1.z);
                ot.GetByType<float>(L, param++, out cfg.posFinalBuzhen1.x);
                ot.GetByType<float>(L, param++, out cfg.posFinalBuzhen1.y);
                ot.GetByType<float>(L, param++, out cfg.posFinalBuzhen1.z);
                ot.GetByType<float>(L, param++, out cfg.rotFinalBuzhen1.x);
                ot.GetByType<float>(L, param++, out cfg.rotFinalBuzhen1.y);
                ot.GetByType<float>(L, param++, out cfg.rotFinalBuzhen1.z);
                ot.GetByType<float>(L, param++, out cfg.posInitBuzhen2.x);
                ot.GetByType<float>(L, param++, out cfg.posInitBuzhen2.y);
                ot.GetByType<float>(L, param++, out cfg.posInitBuzhen2.z);
                ot.GetByType<float>(L, param++, out cfg.rotInitBuzhen2.x);
                ot.GetByType<float>(L, param++, out cfg.rotInitBuzhen2.y);
                ot.GetByType<float>(L, param++, out cfg.rotInitBuzhen2.z);
                ot.GetByType<float>(L, param++, out cfg.posFinalBuzhen2.x);
                ot.GetByType<float>(L, param++, out cfg.posFinalBuzhen2.y);
                ot.GetByType<float>(L, param++, out cfg.posFinalBuzhen2.z);
                ot.GetByType<float>(L, param++, out cfg.rotFinalBuzhen2.x);
                ot.GetByType<float>(L, param++, out cfg.rotFinalBuzhen2.y);
                ot.GetByType<float>(L, param++, out cfg.rotFinalBuzhen2.z);
                ot.GetByType<float>(L, param++, out cfg.rotAngle.x);
                ot.GetByType<float>(L, param++, out cfg.rotAngle.y);
                ot.GetByType<float>(L, param++, out cfg.rotAngle.z);
                ot.GetByType<float>(L, param++, out cfg.xMaxInWorld);
                ot.GetByType<float>(L, param++, out cfg.zMaxInWorld);
                ot.GetByType<float>(L, param++, out cfg.xMaxBuzhen);
                ot.GetByType<float>(L, param++, out cfg.zMaxBuzhen);
                ot.GetByType<float>(L, param++, out cfg.durationBuzhen);
                ot.GetByType<float>(L, param++, out cfg.camHeight);
                ot.GetByType<float>(L, param++, out cfg.camFocusHeight);
                ot.GetByType<float>(L, param++, out cfg.buzhenOffsetPerTroopX);
                ot.GetByType<float>(L, param++, out cfg.buzhenOffsetPerTroopZ);
                ot.GetByType<float>(L, param++, out cfg.idleRot);
				ot.GetByType<float>(L, param++, out cfg.fovBuzhen);
				ot.GetByType<float>(L, param++, out cfg.fov);
                
                BfCameraController.InitConfig(nID, cfg);
                
                return 0;
            }
            catch (Exception ex)
            {
                ot.throwError(L, ex);
                return 0;
            }
        }

        /// <summary>
        /// 设置弓矢的UV映射，为了减少内存占用，使用多个美术图拼合使用
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int SetArrowUVs(IntPtr L)
        {
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            try
            {
                int nParam = LuaDLL.lua_gettop(L);
                // Nine slots per UV entry: an int index, three x/y points, then width and height.
                // 18 arguments add two entries, read at i = 1 and i = 10.
                for (int i = 1; i <= nParam; i += 9)
                {
                    int index;
                    float x0, y0, x1, y1, x2, y2, width, height;
                    ot.GetByType<int>(L, i, out index);
                    ot.GetByType<float>(L, i + 1, out x0);
                    ot.GetByType<float>(L, i + 2, out y0);
                    ot.GetByType<float>(L, i + 3, out x1);
                    ot.GetByType<float>(L, i + 4, out y1);
                    ot.GetByType<float>(L, i + 5, out x2);
                    ot.GetByType<float>(L, i + 6, out y2);
                    ot.GetByType<float>(L, i + 7, out width);
                    ot.GetByType<float>(L, i + 8, out height);
                    ArrowManager.AddUV(index, new Vector2(x0, y0), new Vector2(x1, y1), new Vector2(x2, y2), width, height);
                }


                return 0;
            }
            catch (Exception ex)
            {
                ot.throwError(L, ex);
                return 0;
            }
        }


        /// <summary>
        /// 设置弓矢的贴图
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int SetArrowTex(IntPtr L)
        {
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            try
            {
                string texname;
                ot.GetByType<string>(L, 1, out texname);
                string texname1;
                ot.GetByType<string>(L, 2, out texname1);
                int count;
                ot.GetByType<int>(L, 3, out count);
                // Two texture names and an int count from slots 1 to 3 go to the static
                // ArrowManager.SetArrowTex.
                Geometries.ArrowManager.SetArrowTex(texname,texname1,count);
                return 0;
            }
            catch (Exception ex)
            {
                ot.throwError(L, ex);
                return 0;
            }

        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int SetParticleControl(IntPtr L)
        {
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            try
            {
                bool bUsePartControl;
                ot.GetByType<bool>(L, 1, out bUsePartControl);
                // A static switch on ParticleControl; the value applies globally rather than to
                // the current battle.
                ParticleControl.UseControl = bUsePartControl;
                return 0;
            }
            catch (Exception ex)
            {
                ot.throwError(L, ex);
                return 0;
            }
        }


        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int SetRedundantData(IntPtr L)
        {
            ObjectTranslator ot = ObjectTranslator.FromState(L);
            try
            {
                string key;
                ot.GetByType<string>(L, 1, out key);
                int value;
                ot.GetByType<int>(L, 2, out value);
                // Only the key "CameraNewPos" has an effect, storing the int in
                // BfCameraControllerNew.UseNewPos. Any other key is read and ignored without an
                // error.
                switch (key)
                {
                    case "CameraNewPos":
                        BfCameraControllerNew.UseNewPos = value;
                        break;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ot.throwError(L, ex);
                return 0;
            }
        }



        /// <summary>
        /// Passes every function above to LuaStatic.addMember with the same state. The private
        /// functions at the end are included through method-group conversion even though they are
        /// not public.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            //pvp时coder调用
            LuaStatic.addMember(L, SetWarriorAction);
            // Most functions in this first block act on one warrior per call and have batch
            // counterparts in the next block; SetWarriorsHP already takes triples.
            LuaStatic.addMember(L, SetWarriorGoTo);
            LuaStatic.addMember(L, SetHand2HandTarget);
            LuaStatic.addMember(L, SetShotTarget);
            LuaStatic.addMember(L, SetWarriorsHP);
            LuaStatic.addMember(L, SetTuJi);
            LuaStatic.addMember(L, SetYingJi);

            //pve时coder调用
            LuaStatic.addMember(L, SetWarriorsAction);
            LuaStatic.addMember(L, SetWarriorsActionAudio);
            LuaStatic.addMember(L, CloseAllWarriorActionAudio);
            LuaStatic.addMember(L, SetAllWarriorActionAudioVolume);
            LuaStatic.addMember(L, SetWarriorsGoTo);
            LuaStatic.addMember(L, SetHand2HandTargets);
            LuaStatic.addMember(L, SetShotTargets);
            LuaStatic.addMember(L, SetTuJis);
            LuaStatic.addMember(L, SetYingJis);
            LuaStatic.addMember(L, SetBattleNumbers);
            LuaStatic.addMember(L, SetBattleHPBars);
            LuaStatic.addMember(L, AddWarriorFx);
            LuaStatic.addMember(L, AddCWFx);
            LuaStatic.addMember(L, RemoveWarriorFx);

            //战法
            LuaStatic.addMember(L, SetCastingSkillInfo);

            //由敌方的指挥官指挥的作战集团进入了我方攻击范围
            LuaStatic.addMember(L, SetAssaultInfo);

            //战法损失
            LuaStatic.addMember(L, SetBackInfo);

            //去色处理，达到不同情况下的灰化处理
            LuaStatic.addMember(L, SetColorAnim);

            //清除当前战斗信息
            LuaStatic.addMember(L, ClearBattleInfo);

            //战场布阵相关
            
            LuaStatic.addMember(L, AddFormation);
            LuaStatic.addMember(L, AddCSVMilitypeConfig);

            LuaStatic.addMember(L, SetZhanfa);
            LuaStatic.addMember(L, GetWarriorCommander);
            LuaStatic.addMember(L, SetWarriorFadeType);

            LuaStatic.addMember(L, AddWarrior);
            LuaStatic.addMember(L, BeginFight);
            LuaStatic.addMember(L, BattlePause);
            LuaStatic.addMember(L, BattleResume);
            LuaStatic.addMember(L, GetBattleCameraCtrl);
            LuaStatic.addMember(L, SetWarriorPos);
            LuaStatic.addMember(L, GetWarriorPos);
            LuaStatic.addMember(L, GetAllWarriorPos);
            LuaStatic.addMember(L, InitBattle);
            LuaStatic.addMember(L, OnBattleStarted);
            LuaStatic.addMember(L, IsWarriorInitialized);
            LuaStatic.addMember(L, BindCircleToWarrior);
            LuaStatic.addMember(L, ShowSkillIndicator);
            LuaStatic.addMember(L, HasLogout);
            LuaStatic.addMember(L, ReleaseResourceBeforeResultUI);
            LuaStatic.addMember(L, ReleaseResourceAfterResultUI);
            LuaStatic.addMember(L, SetGroupUIPosition);
            LuaStatic.addMember(L, SetGroupPosition);
            LuaStatic.addMember(L, SetUnitFSMEnabled);
            LuaStatic.addMember(L, GetBattleWinner);
            LuaStatic.addMember(L, OnFrameEnd);
            LuaStatic.addMember(L, SendException);

            LuaStatic.addMember(L, BattlePreloadFx);
            LuaStatic.addMember(L, BattleFocusWarriors);

            LuaStatic.addMember(L, InitCameraConfig);

            //设置弓矢的UV映射
            LuaStatic.addMember(L, SetArrowUVs);
            LuaStatic.addMember(L, SetArrowTex);
            LuaStatic.addMember(L, SetParticleControl);
            LuaStatic.addMember(L, SetRedundantData);
        }
    }
}
