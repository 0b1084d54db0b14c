/*
 * Single overlay that shows by activating its Fader's GameObject and hides through Fader.Hide;
 * isOpen makes a repeated open or close call do nothing.
 */
using UnityEngine;

public class LoadingResultPanel : MonoBehaviour
{
    public static LoadingResultPanel instance;

    private bool isOpen;
    [SerializeField]
    private Fader holderFader;

    void Awake()
    {
        // A duplicate destroys its GameObject, and the first instance stays in place.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    public void OpenPanel()
    {
        if (!isOpen)
        {
            Debug.Log("LoadingResultPanel:: Opening");
            isOpen = true;
            holderFader.gameObject.SetActive(true);
        }
    }

    public void ClosePanel()
    {
        if (isOpen)
        {
            Debug.Log("LoadingResultPanel:: Closing");
            isOpen = false;
            holderFader.Hide();
        }
    }
}
