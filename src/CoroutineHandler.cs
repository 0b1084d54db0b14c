/*
 * Gives one persistent MonoBehaviour that is created on first Instance access and kept across
 * scene loads; a destroyed instance compares equal to null, so a new one is made.
 */
using UnityEngine;

public class CoroutineHandler : MonoBehaviour
{
    private static CoroutineHandler instance;
    public static bool IsMultiplayerPrefabLoaded;
    public static CoroutineHandler Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = new GameObject("CoroutineHandler");
                DontDestroyOnLoad(obj);
                instance = obj.AddComponent<CoroutineHandler>();
            }
            return instance;
        }
    }
}
