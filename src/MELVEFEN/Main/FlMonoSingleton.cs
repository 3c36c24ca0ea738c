/*
 * Lazily provides one instance of component T, with separate statics for each T. Instance returns
 * the cached object, else adopts one found in the scene, else creates a GameObject carrying T.
 * Awake goes through the same Initialize, so only the first registered copy survives and later
 * ones are destroyed. Registration hides the object and keeps it across scene loads.
 */
using UnityEngine;
using System;

namespace MELVEFEN.Main{
/// <summary>
/// モノビヘイビアーシングルトン
/// </summary>
public abstract class FlMonoSingleton<T> : MonoBehaviour where T : FlMonoSingleton<T>{

    private static T _instance;
    private static bool _isQuitting;
    public static T Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }
            //使いたかないけど、FindObjectOfTypeは消えているオブジェクトからも見つかるので
            Type type = typeof(T);
            T found = FindObjectOfType(typeof(T)) as T;

            if (found == null)
            {
                // During quit no new object is created, so late Instance calls return null.
                if (!_isQuitting)
                {
                    // Adding the component runs its Awake at once, so _instance is already set and
                    // this call finds it equal and does nothing.
                    Initialize(new GameObject(type.ToString(), type).GetComponent<T>());
                }
            }
            else
            {
                //こいつは自前で初期化
                Initialize(found);
            }
            return _instance;
        }
    }

    /// <summary>
    /// 自身を作る
    /// </summary>
    /// <param name="instance"></param>
    private static void Initialize(T instance)
    {
        //まだシングルトンになってないなら"初期化して"シングルトンに
        if (_instance == null)
        {
            _instance = instance;
            _instance.OnInitialize();
        }
        else
        {
            if (_instance != instance)
            {
                //違うであれば消えてください
                Destroy(instance.gameObject);
            }
        }
    }

    private static void Destroyed(T instance)
    {
        if (_instance == instance)
        {
            _instance.OnFinalize();
            _instance = null;
        }
    }

    private static void Loaded(T instance)
    {
        if (_instance == instance)
        {
            _instance.OnLoaded();
        }
    }

    void Awake()
    {
        Initialize(this as T);
    }

    void OnDestroy()
    {
        Destroyed(this as T);
    }

    void OnLevelWasLoaded()
    {
        Loaded(this as T);
    }

    void OnApplicationQuit()
    {
        // Set before Destroyed so Instance lookups during shutdown cannot spawn a fresh object.
        _isQuitting = true;
        Destroyed(this as T);
    }

    public virtual void OnInitialize()
    {
        //他の場所から作られることのないクラスなので、DontDestroyとHideFlagsをつける
        gameObject.hideFlags = HideFlags.HideInHierarchy;
        DontDestroyOnLoad(gameObject);
    }

    public virtual void OnFinalize()
    {
    }

    public virtual void OnLoaded()
    {
    }

}
}
