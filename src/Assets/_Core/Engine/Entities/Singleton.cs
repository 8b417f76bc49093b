// MonoBehaviour singleton: the one instance of T is found in the scene the first time it is asked for.
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));
            }
            return _instance;
        }
    }

    public static T instance
    {
        get { return Instance; }
    }

    public static T Get
    {
        get { return Instance; }
    }

    public static T GetInstance()
    {
        return Instance;
    }
}
