/*
 * Puts a string on the system clipboard. Each public setter stores the text in StringToCopy and at
 * once writes it to GUIUtility.systemCopyBuffer. Enabling refreshes the stored text from
 * TextSource after a short delay, and disabling clears it.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class CopyString : MonoBehaviour
{
    [SerializeField]
    private Button CopyButton;

    [SerializeField]
    private Text TextSource;
    public string StringToCopy { get; private set; }

    private void Start()
    {

    }

    void OnDestroy()
    {
        if (CopyButton != null)
        {
            CopyButton.onClick.RemoveAllListeners();
        }
    }

    public void SetStringFromSource()
    {

        if (TextSource != null)
        {
            StringToCopy = TextSource.text;
        }
        // Without a TextSource, the previously stored string is copied again.
        SetString(StringToCopy);

    }

    public void SetStringFromText(Text TxtString)
    {
        SetString(TxtString.text);
    }

    public void SetString(string s)
    {
        StringToCopy = s;
        CopyStrings();
    }

    void CopyStrings()
    {
        GUIUtility.systemCopyBuffer = StringToCopy;
    }

    async void ToggleButton()
    {
        await Task.Delay(500);
        // Half a second after enabling, takes the TextSource text if it is non-empty; a missing or
        // empty source keeps the current value.
        StringToCopy = TextSource != null && TextSource.text.Length > 0 ? TextSource.text : StringToCopy;
    }

    private void OnEnable()
    {
        ToggleButton();
    }
    private void OnDisable()
    {
        StringToCopy = "";
    }
}
