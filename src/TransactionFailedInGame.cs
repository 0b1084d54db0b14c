/*
 * Drives a failure panel. On enable it reads GameServerIntegrate.hash as the error text, falls
 * back to a fixed message when that is empty, and picks one of two localized messages. Text
 * containing "matic" in any letter case shows the market page and hides the bug button, and any
 * other text does the reverse. The back button is wired on Awake to go home, and its listeners are
 * cleared on destroy.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

public class TransactionFailedInGame : MonoBehaviour
{
    [SerializeField] private Button backButton, BugButton;

    [SerializeField] private GameObject MarketPage;

    [SerializeField] private Button MarketButton;
    [SerializeField] private Text MessageText;
    [SerializeField] private LocalizeStringEvent messageTextEvent;

    [SerializeField] private string ErrorMessage,DefaultErrorMessage;


    private void Awake()
    {
        SetBackButton();
    }


    public void SetMessageText(string Msg)
    {
        // A null or empty message stores the fixed fallback text instead.
        if (Msg == null || Msg.Length < 1)
        {
            ErrorMessage =
                "TRANSACTION WAS REJECTED OR FAILED DUE TO A TIMEOUT, PLEASE TRY GAIN ! !";
            return;
        }
        ErrorMessage = Msg;
    }

    private void OnEnable()
    {
        // OnEnable replaces ErrorMessage every time, so a value set earlier through SetMessageText
        // does not survive enabling.
        ErrorMessage = GameServerIntegrate.hash;

        if (ErrorMessage == null ||ErrorMessage.Length < 1)
        {
            
            ErrorMessage = "TRANSACTION WAS REJECTED OR FAILED DUE TO A TIMEOUT, PLEASE TRY GAIN ! !";
        }
        

        // The match ignores letter case because of ToLower. For example, "MATIC balance low" picks
        // message 2.
        if (ErrorMessage.ToLower().Contains("matic"))
        {
            messageTextEvent.StringReference =
                new LocalizedString("dorveMex_String_Table", "Transaction Failed Message 2");
            MarketPage.SetActive(true);
            BugButton.gameObject.SetActive(false);
        }
        else
        {
            messageTextEvent.StringReference =
                new LocalizedString("dorveMex_String_Table", "Transaction Failed Message 1");
            MarketPage.SetActive(false);
            BugButton.gameObject.SetActive(true);
        }
    }

    private void SetBackButton()
    {
        backButton.onClick.AddListener(() => { GameUIController.Instance.GoHome(); });
    }

    private void OnDestroy()
    {
        backButton.onClick.RemoveAllListeners();
    }
}
