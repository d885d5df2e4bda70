using UnityEngine;

/// <summary>
/// MonoBehaviour singleton: the first instance to wake is kept for the whole session (it survives
/// scene loads); getInstance finds it, or makes one on a new object when none exists.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    protected static T instance;

    public static T getInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<T>();
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
        }
        return instance;
    }

    /// <summary>
    /// Folder for the files a singleton keeps between runs.
    /// </summary>
    protected string Path
    {
        get { return Application.persistentDataPath; }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
        DontDestroyOnLoad(gameObject);
    }
}
