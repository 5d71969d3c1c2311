/*
 * Exposes a pool manager to Lua. Scripts create a pool either from a resource path or from an
 * already loaded prefab, spawn objects from it by pool name, hand objects back with Despawn, and
 * delete the pool by name. Every function goes through the shared PoolManager.Instance(), so the
 * pool name string is the only handle Lua keeps between calls. A pool must be created under a name
 * before Spawn or Despawn use that name.
 */
using System;
using System.IO;
using LuaInterface;
using UnityEngine;
using VALSANEX;
using VALSANEX.Logic;
using Common;
using XEngine;
using Script;


public class ObjectPoolExport2Lua
{
	
	static private LuaCSFunction CreatePool_s = null;
    static private LuaCSFunction CreatePoolByTemplate_s = null;
	static private LuaCSFunction DeletePool_s = null;
    static private LuaCSFunction Spawn_s = null;
    static private LuaCSFunction Despawn_s = null;

    /// <summary>
    /// Lua arguments are name, path, root, keep flag, maximum size, and then a number whose
    /// non-zero value becomes the last Create flag. Returns the SpawnPool, or nothing.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaFunction))]
    public static int CreatePool(IntPtr L)
    {
        ObjectTranslator o = ObjectTranslator.FromState(L);
        string strPoolName;
        o.GetByType<string>(L, 1, out strPoolName);

        string strPoolPath;
        o.GetByType<string>(L, 2, out strPoolPath);

        string strPoolRoot;
        o.GetByType<string>(L, 3, out strPoolRoot);

        int iMaxPoolSize;
        int iCPF;
        int iKeepNoneTransRefPrefab;
        
        o.GetByType<int>(L, 4, out iKeepNoneTransRefPrefab);
        o.GetByType<int>(L, 5, out iMaxPoolSize);
        o.GetByType<int>(L, 6, out iCPF);


        // The third PoolOption value is derived from the size: a size of 0 or below gives false,
        // while a size of 20 gives true.
        XEngine.SpawnPool outPool = XEngine.PoolManager.Instance().Create(strPoolName, strPoolPath, 
            strPoolRoot, new XEngine.PoolOption(iKeepNoneTransRefPrefab, iMaxPoolSize, iMaxPoolSize > 0, null, null, null), iCPF != 0);

        // Returning 0 pushes no result, so a failed create reads as nil in Lua.
        if (outPool == null)
        {
            return 0;
        }
        else
        {
            o.PushByType<XEngine.SpawnPool>(L, outPool);
            return 1;
        }
    }

    /// <summary>
    /// Works like CreatePool but starts from a prefab GameObject. Here the last flag is read as a
    /// Lua boolean at position 5, not as a number.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaFunction))]
    public static int CreatePoolByTemplate(IntPtr L)
    {
        ObjectTranslator o = ObjectTranslator.FromState(L);
        string strPoolName;
        o.GetByType<string>(L, 1, out strPoolName);

        GameObject prefab;
        o.GetByType<GameObject>(L, 2, out prefab);

        int iMaxPoolSize;
        int iKeepNoneTransRefPrefab;

        o.GetByType<int>(L, 3, out iKeepNoneTransRefPrefab);
        o.GetByType<int>(L, 4, out iMaxPoolSize);

        bool bCPF;
        o.GetByType<bool>(L, 5, out bCPF);

        XEngine.SpawnPool outPool = XEngine.PoolManager.Instance().Create(strPoolName, prefab,
            new XEngine.PoolOption(iKeepNoneTransRefPrefab, iMaxPoolSize, iMaxPoolSize > 0, null, null, null), bCPF);
        if (outPool == null)
        {
            return 0;
        }
        else
        {
            o.PushByType<XEngine.SpawnPool>(L, outPool);
            return 1;
        }    
    }

    [MonoPInvokeCallback(typeof(LuaFunction))]
    public static int DeletePool(IntPtr L)
    {
        ObjectTranslator o = ObjectTranslator.FromState(L);        
        string strPoolName;
        o.GetByType<string>(L, 1, out strPoolName);        
        XEngine.PoolManager.Instance().Delete(strPoolName);
        return 0;
    }

    /// <summary>
    /// Arguments are pool name, position, rotation and parent. The spawned object comes back to
    /// Lua, or nil if the pool manager returned null.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaFunction))]
    public static int Spawn(IntPtr L)
    {
        ObjectTranslator o = ObjectTranslator.FromState(L);

        string strPoolName;
        o.GetByType<string>(L, 1, out strPoolName);

        Vector3 vPos;
        o.GetByType<Vector3>(L, 2, out vPos);

        Quaternion qRot;
        o.GetByType<Quaternion>(L, 3, out qRot);

        GameObject parent;
        o.GetByType<GameObject>(L, 4, out parent);

        GameObject obj = XEngine.PoolManager.Instance().Spawn(strPoolName, vPos, qRot, parent);
        
        if (obj == null)
        {
            return 0;
        }
        else
        {
            o.PushByType<GameObject>(L, obj);
            return 1;
        }    
    }

    /// <summary>
    /// Takes the pool name and the object and hands both to the manager. Nothing is returned to
    /// Lua.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaFunction))]
    public static int Despawn(IntPtr L)
    {
        ObjectTranslator o = ObjectTranslator.FromState(L);

        string strPoolName;
        o.GetByType<string>(L, 1, out strPoolName);

        GameObject obj;
        o.GetByType<GameObject>(L, 2, out obj);

        XEngine.PoolManager.Instance().Despawn(strPoolName, obj);
        return 0;    
    }

    /// <summary>
    /// Adds the five pool functions to the table on top of the Lua stack, which is the cs table
    /// during LogicExport2Lua.Reg.
    /// </summary>
    public static void Reg(IntPtr L)
    {
        LuaStatic.addMember(L, CreatePool);
        LuaStatic.addMember(L, DeletePool);
        LuaStatic.addMember(L, Spawn);
        LuaStatic.addMember(L, Despawn);
        LuaStatic.addMember(L, CreatePoolByTemplate);
    }
}
