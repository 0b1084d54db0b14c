/*
 * When enabled with the copy flag set, copies the shown wallet text to the system clipboard.
 */
using UnityEngine;
using UnityEngine.UI;

public class WalletNumber : MonoBehaviour
{
    [SerializeField] private Text WALLETnumber;
    [SerializeField] private bool GetDorvemexWallet;
    [SerializeField] private bool CopyToClipboard;

    void OnEnable()
    {
        if (CopyToClipboard)
        {
            // The copy runs on every enable, not only the first.
            GUIUtility.systemCopyBuffer = WALLETnumber.text;
        }
    }
}
