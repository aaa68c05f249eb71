/// GENERIC SINGLETON ///

using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    private static object _lock = new object();

    public static T Instance { get { return _instance; } }

    /// <summary>
    /// If no instance is set, the first scene object of type T becomes it. Any other copy destroys
    /// its whole GameObject, and the kept one persists across scene loads. Subclasses overriding
    /// Awake must call this base method.
    /// </summary>
    protected virtual void Awake()
    {
        if (!Instance)
        {
            _instance = FindObjectOfType(typeof(T)) as T;
        }
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(this);
        }
    }
}
