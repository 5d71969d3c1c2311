/*
 * Sizes the arrow pool when it wakes: the cap becomes 600 in multiplayer battles and 400
 * otherwise, and half of it is preallocated.
 */
using UnityEngine;
using Geometries;

/// <summary>
/// 战场专用箭头管理池
/// </summary>
public class BattlefieldArrowPool : ArrowManager
{
	public static int MaxArrowCount = 400;
	
	void Awake()
	{
		if(Game.Instance().GetBattlefield().IsMultiPlayer())
		{
			MaxArrowCount = 600;
		}
		else
		{
			MaxArrowCount = 400;
		}
		InitPool(MaxArrowCount / 2);
	}
}
