/*
 * Singleton for components: Instance gives the live component, creating a GameObject that carries
 * it (kept across scene loads) when there is none or the last one was destroyed.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                Object.DontDestroyOnLoad(go);
                s_instance = go.AddComponent<T>();
            }
            return s_instance;
        }
    }
}
