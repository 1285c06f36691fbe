using UnityEngine;

/// <summary>
/// Base of the one-of-a-kind boot objects. Subclasses have their own private Awake, so the
/// instance is looked up when first asked for, and again once the cached one is destroyed.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T cachedInstance;

    public static T instance
    {
        get
        {
            // Unity's == null is also true for a destroyed object.
            if (cachedInstance == null)
            {
                Object[] found = FindObjectsOfType(typeof(T));
                cachedInstance = found.Length > 0 ? (T)found[0] : null;
            }
            return cachedInstance;
        }
    }
}
