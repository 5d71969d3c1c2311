/*
 * Loads an asset at once and keeps it by path for _G.CreateInstance (GlobalRes).
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Get serves an asset from the cache when one of the requested type is stored under the path,
/// otherwise loads it from Resources and caches it; LoadImmediate only warms that cache.
/// </summary>
public static class ResourceLoader
{
    private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

    public static void LoadImmediate(string path)
    {
        Get<Object>(path);
    }

    internal static T Get<T>(string path) where T : Object
    {
        Object asset;
        if (s_loaded.TryGetValue(path, out asset) && asset is T)
        {
            return (T)asset;
        }
        T loaded = Resources.Load<T>(path);
        // Failed loads are not cached, so a later call tries again.
        if (loaded != null)
        {
            s_loaded[path] = loaded;
        }
        return loaded;
    }
}
