/*
 * Gives each subclass one shared component: one found in the scene is reused, and otherwise one is
 * made on first access.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;
    public static T Instance
    {
        get
        {
            if (IsNull())
            {
                GameObject go = new GameObject(typeof(T).Name);
                instance = go.AddComponent<T>();
                // Kept across scene loads, so later accesses reuse this object.
                DontDestroyOnLoad(go);
            }

            return instance;
        }
    }

    public static bool IsNull()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(T)) as T;
        }

        return instance == null;
    }
}
