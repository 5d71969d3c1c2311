/*
 * The CDN hosts the server info lists ("cdn_list"); resource, announcement and upgrade-view URLs
 * are built on the one in use, the first of the list. With no list the prefix is empty, so the
 * relative URLs from the server info stay as they are.
 */
public static class CdnStrategy
{
    private static string[] s_cdns = new string[0];

    public static void SetCdn(string[] cdns)
    {
        s_cdns = cdns == null ? new string[0] : cdns;
    }

    public static string GetCdn()
    {
        return s_cdns.Length > 0 ? s_cdns[0] : string.Empty;
    }
}
