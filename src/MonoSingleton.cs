using UnityEngine;

/// <summary>
/// Access to the one T in the scene; if there is none, a new object carrying a T is made.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _singleton;

    public static T Singleton
    {
        get
        {
            // A destroyed instance compares equal to null, so a scene change looks it up again.
            if (_singleton == null)
            {
                _singleton = FindObjectOfType<T>();
                if (_singleton == null)
                {
                    _singleton = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _singleton;
        }
    }
}
