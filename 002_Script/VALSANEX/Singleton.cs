/*
 * Lazy singleton base: the first Instance() creates the object, Release() drops it so that the next
 * Instance() starts afresh.
 */
namespace VALSANEX
{
    public class Singleton<T> where T : class, new()
    {
        private static T s_instance;

        public static T Instance()
        {
            if (s_instance == null)
            {
                s_instance = new T();
            }
            return s_instance;
        }

        public static void Release()
        {
            s_instance = null;
        }
    }
}
