/*
 * Provides a lazy, shared instance of T. It uses the cached field first, then searches the scene,
 * then creates a new GameObject holding T. Start marks the instance's object to survive scene
 * loads. The static field is separate for each T.
 */
using UnityEngine;

public class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    // The created object gets the name "<type> (Singleton)".
                    GameObject obj = new GameObject();
                    instance = obj.AddComponent<T>();
                    obj.name = typeof(T).ToString() + " (Singleton)";
                }
            }

            return instance;
        }
    }

    protected virtual void Start()
    {
        // Dont destroy the base gameObject on load
        if (instance == null)
        {
            instance = FindObjectOfType<T>();
        }
        // Whichever object the field points to is kept across loads, which may not be the object
        // running this Start.
        DontDestroyOnLoad(instance.gameObject);
    }
}
