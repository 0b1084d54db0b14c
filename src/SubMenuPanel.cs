/*
 * Base panel that opens and closes either the Fader assigned as MainPanel or, when none is set,
 * its own object. Subclasses run their setup by overriding Init, which Start calls.
 */
using UnityEngine;

public class SubMenuPanel : MonoBehaviour
{
    [SerializeField]
    private Fader MainPanel;

    protected virtual void Start()
    {
        Init();
    }

    protected virtual void Init() { }

    public virtual void OpenPanel()
    {
        if (MainPanel != null)
            MainPanel.gameObject.SetActive(true);
        else
            gameObject.SetActive(true);
    }

    public virtual void ClosePanel()
    {
        if (MainPanel != null)
            MainPanel.Hide();
        else
            gameObject.SetActive(false);
    }
}
