/*
 * Builds the global Lua table cs and fills it. NewTable creates the table, each export class's Reg
 * adds its functions to it, and the final pop removes it from the stack once every registration is
 * done.
 */
using System;
using LuaInterface;

namespace Script
{
    static class LogicExport2Lua
    {
		
		public static void Reg(IntPtr L)
		{
            LuaStatic.NewTable(L,"cs");		
			
			ComponentExport2Lua.Reg(L);
            BattleFieldExport2Lua.Reg(L);
            GeometryExport2Lua.Reg(L);	
            TiledExport2Lua.Reg(L);		
			GameLogicExport2Lua.Reg(L);		
            FriendCircleExport2Lua.Reg(L);
            QualitySettingExport2Lua.Reg(L);
			UIExport2Lua.Reg(L);
			SoundExport2Lua.Reg(L);
			AnimationExport2Lua.Reg(L);
			EffectExport2Lua.Reg(L);
			SDKExport2Lua.Reg(L);
            ObjectPoolExport2Lua.Reg(L);
            CrossServerBattleExport2Lua.Reg(L);

            LuaDLL.lua_pop(L, 1);
		}
    }
}
