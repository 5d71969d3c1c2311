/*
 * Checks that each ELayer value equals the index Unity gives the layer of the same name, logging
 * one error per mismatch. The check runs once, on the first Instance call, because the constructor
 * is private and Instance caches the object.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

class EnumDefines
{
    //Layer
    public enum ELayer
    {
        Default = 0,       //Unity System Layer
        TransparentFX = 1,   //Unity System Layer
        Water = 4,       //Unity System Layer       
        NewUI = 8,
        CityTerrainPick = 9,
        Terrain = 10,
        NPC = 12,
        Reflect = 13,
        Refract = 14,
        RemotePlayer = 15,
        Soldier = 16,
        UI_3D = 18,
        UI_Top = 19,
        Pub = 20,
        fief_building = 22,
        Hiden = 23,
        UI_Front = 24,
        CW_Touch = 25,
    }
	
    private EnumDefines()
    {
		Array layer= Enum.GetValues(typeof(ELayer));

		foreach (ELayer item in layer)
		{
			// LayerMask.NameToLayer returns -1 for a name with no layer, so a member whose name,
			// as spelled, is not a project layer also logs.
			if( (int)item != LayerMask.NameToLayer(string.Format("{0}", item.ToString())) )
				Debug.LogError(string.Format("Layer.{0} is not consistent with the layer defined in Unity",item.ToString()));
		}
    }
	
    private static EnumDefines testEnum = null;
	
    public static void Instance()
    { 		
        if (testEnum == null)
            testEnum = new EnumDefines(); 
    }
}
