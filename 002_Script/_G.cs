/*
 * Global helpers: CreateInstance gives the asset ResourceLoader brought in at that path, as T.
 */
public static class _G
{
    public static T CreateInstance<T>(string path) where T : UnityEngine.Object
    {
        return ResourceLoader.Get<T>(path);
    }
}
