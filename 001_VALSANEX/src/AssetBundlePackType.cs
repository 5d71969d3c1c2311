/*
 * Names the two ways asset bundles are packed: as raw resources or zipped.
 */
namespace VALSANEX
{
    public enum AssetBundlePackType
    {
        Res,
        Zip,
    }
}
