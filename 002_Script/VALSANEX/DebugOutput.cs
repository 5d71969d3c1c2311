/*
 * Debug output settings object, reached only as Singleton<DebugOutput>.Instance(); nothing reads
 * or sets anything on it yet.
 */
namespace VALSANEX
{
    public class DebugOutput
    {
    }
}
