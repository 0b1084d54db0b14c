using UnityEngine;

public class DestroyIfMobile : MonoBehaviour
{
    private void Awake()
    {
#if UNITY_ANDROID || UNITY_IOS || UNITY_SWITCH
        Kamikaze();
#endif
    }

    private void Kamikaze()
    {
        Destroy(gameObject);
    }
}
