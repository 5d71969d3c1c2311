/*
 * Lets code in namespace Games name the singleton base without "using VALSANEX": it adds nothing,
 * so Singleton<X> and VALSANEX.Singleton<X> share one instance.
 */
namespace Games
{
    public class Singleton<T> : VALSANEX.Singleton<T> where T : class, new()
    {
    }
}
