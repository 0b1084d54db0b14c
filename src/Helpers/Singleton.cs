/*
 * Keeps a single component of type T that survives scene loads, registered by whichever instance
 * wakes first.
 */
using UnityEngine;

namespace Helpers
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            if (!Instance)
            {
                Instance = GetComponent<T>();
                DontDestroyOnLoad(Instance);
            }
            else if (Instance != this)
            {
                // Destroys the duplicate's whole GameObject, not just this component.
                Destroy(gameObject);
            }
        }
    }
}
