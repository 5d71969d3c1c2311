/*
 * Holds cache entries keyed by string, each pairing a loaded object or asset bundle with its
 * CacheType and a reference count. The two dictionary subclasses add an overload that wraps the
 * raw value in an entry before storing it; as with Dictionary.Add, a duplicate key throws. Only
 * IncreRef and DecreRef change the count, and both return the new value without releasing anything
 * at zero.
 */
using System.Collections.Generic;
using UnityEngine;


namespace VALSANEX
{
    class CacheObjectDictionary : System.Collections.Generic.Dictionary<string, CacheGameObject>
    {
        public void Add(string key, UnityEngine.Object o, CacheType type)
        {
            this.Add(key, new CacheGameObject(o, type));
        }
    }

    class CacheBundleDictionary : System.Collections.Generic.Dictionary<string, CacheBundle>
    {
        public void Add(string key, UnityEngine.AssetBundle o, CacheType type)
        {
            this.Add(key, new CacheBundle(o, type));
        }
    }

    class CacheGameObject : CacheObject<UnityEngine.Object>
    {
        public CacheGameObject(UnityEngine.Object obj, CacheType type)
            : base(obj, type)
        {
        }
    }

    class CacheBundle : CacheObject<UnityEngine.AssetBundle>
    {
        public CacheBundle(UnityEngine.AssetBundle bundle, CacheType type)
            : base(bundle, type)
        {
        }
    }

    class CacheObject<T>
    {
        T _loadedObj = default(T);
        CacheType _type;
        /// <summary>
        /// Starts at zero; neither method checks bounds, so the count can go below zero.
        /// </summary>
        int _refCount = 0;

        public CacheObject(T obj, CacheType type)
        {
            _loadedObj = obj;
            _type = type;
        }

        public T GetObject()
        {
            return _loadedObj;
        }

        public CacheType GetCacheType()
        {
            return _type;
        }

        public int IncreRef()
        {
            _refCount++;
            return _refCount;
        }

        public int DecreRef()
        {
            _refCount--;
            return _refCount;
        }
    }
}
