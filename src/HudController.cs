/*
 * Runs the in-game HUD's menu toggle: the menu button opens GameMenu and reveals the close button,
 * and the close button reverses both. Listeners are cleared on destroy. On Awake it raises
 * EventManager's begin-unloading event.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudController : MonoBehaviour
{
    public SubMenuPanel GameMenu;
    public Button MenuButton;
    public Button CloseMenuButton;



    private void Awake()
    {
        EventManager.OnBeginUnLoading();
    }
    // Start is called before the first frame update
    void Start()
    {
        SetButtons();
    }

    private void OnEnable()
    {
        // The close button starts hidden each time the HUD is enabled and is shown only while the
        // menu is open.
        CloseMenuButton.gameObject.SetActive(false);
    }

    private void SetButtons()
    {
        MenuButton.onClick.AddListener(()=>{
            OpenGameMainMenu();
        });

        CloseMenuButton.onClick.AddListener(()=>{
            CloseGameMainMenu();
        });
    }

    private void OpenGameMainMenu()
    {
        GameMenu.OpenPanel();
        CloseMenuButton.gameObject.SetActive(true);
    }

    private void CloseGameMainMenu()
    {
        GameMenu.ClosePanel();
        CloseMenuButton.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        MenuButton.onClick.RemoveAllListeners();
        CloseMenuButton.onClick.RemoveAllListeners();
    }
}
