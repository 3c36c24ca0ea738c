/*
 * Gives subclasses a static instance that is found in the scene on first use and then cached. If
 * no object of type T exists, an error is logged and null is returned. Because Unity objects
 * compare equal to null once destroyed, a destroyed cached instance leads to a new search.
 */
using Debug = UnityEngine.Debug;
public class SingletonMonoBehaviour<T> : UnityEngine.MonoBehaviour where T : UnityEngine.MonoBehaviour {
    private static T _instance;
    protected bool _isRedy;

    public static T instance {
        get {
            if (_instance == null) {
                _instance = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
                if (_instance == null) {
                    Debug.LogError(typeof(T) + "is nothing", null);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Checks only the cache and never searches the scene.
    /// </summary>
    public static bool IsInstanceEmpty() {
        return _instance == null;
    }

    public bool isRedy {
        get {
            return _isRedy;
        }
    }

    /// <summary>
    /// Fills the cache early, so later instance reads skip the search.
    /// </summary>
    private void Awake() {
        if (_instance == null) {
            _instance = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
            if (_instance == null) {
                Debug.LogError(typeof(T) + "is nothing", null);
            }
        }
    }
}
