/*
 * The fief map's collision data: Loaded tells scene markers (FiefMapData) that the data is in and
 * they are no longer needed.
 */
public static class CFiefCollide
{
    public static bool Loaded;
}
