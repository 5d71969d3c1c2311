namespace VALSANEX.Core
{
    // How long a cached bundle or asset stays: ResourceMgr.ClearCachedBundle(level) drops every entry whose
    // level is at or below the one given, so the order is the point: OnDemand clears the loaded bundles but
    // keeps the Persistent (shader) ones, AlwaysLoad clears everything.
    public enum CacheType
    {
        Normal,
        Always,
        OnDemand,
        Persistent,
        AlwaysLoad,
    }

    // The languages the client has text for; the names are Unity's SystemLanguage names, and the
    // language-specific files carry them ("ForceBuildIn/Strings_English", "csv@English.uab").
    public enum ELanguage
    {
        ChineseSimplified,
        ChineseTraditional,
        English,
    }
}
