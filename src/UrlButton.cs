/*
 * When clicked, copies a string from the account profile's user data through a CopyString
 * component on the same object, then opens the configured URL. The listener added in Start is
 * removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UrlButton : MonoBehaviour
{
    Button URL_Button;
    [SerializeField]
    string Url_Link;
    private void Awake()
    {
        URL_Button = GetComponent<Button>();
    }
    // Start is called before the first frame update
    void Start()
    {
        URL_Button.onClick.AddListener(() => { OpenLink();  });
    }

    void OpenLink()
    {
        GetComponent<CopyString>().SetString(AccountProfile.instance.UserData.dorveMexWalletAddress);

        Application.OpenURL(Url_Link);
    }

    private void OnDestroy()
    {
        URL_Button.onClick.RemoveAllListeners();
    }
}
