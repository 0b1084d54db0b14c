/*
 * Shows why a transaction failed. SetMessageText stores the message and falls back to a fixed
 * timeout text when the input is null or empty. OnEnable reads that stored message, so it must be
 * set before the panel is enabled. A message that mentions matic shows a low-funds notice and
 * opens the market page; any other message shows DefaultErrorMessage.
 */
using PoolGame.Tournament;
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.UI.Home
{
    public class TransactionFailedPanel : HomeMenuPanel
    {
        [SerializeField] private Button backButton;

        [SerializeField] private Button BugButton;

        [SerializeField] private GameObject MarketPage;
        [SerializeField] private Button MarketButton;

        [SerializeField] Text MessageText;

        /// <summary>
        /// Holds the last message that was passed in. It only selects which text OnEnable shows and
        /// is never displayed itself.
        /// </summary>
        [SerializeField] string ErrorMessage;
        [SerializeField] string DefaultErrorMessage;


        protected override void Init()
        {
            SetBackButton();
        }

        public void SetMessageText( string Msg)
        {
            // Null and empty input both become the fallback text, so ErrorMessage is never left
            // empty by this call.
            if(Msg == null || Msg.Length < 1)
            {
                ErrorMessage = "TRANSACTION WAS REJECTED OR FAILED DUE TO A TIMEOUT, PLEASE TRY AGAIN ! !";
                return;
            }

            this.ErrorMessage = Msg;
        }

        private void OnEnable()
        {
            if (ErrorMessage == null || ErrorMessage.Length < 1)
            {
                ErrorMessage = "TRANSACTION WAS REJECTED OR FAILED DUE TO A TIMEOUT, PLEASE TRY AGAIN ! !";
            }

            // ToLower makes the check case-insensitive; for example, "Insufficient MATIC" becomes
            // "insufficient matic" and takes this branch.
            if (ErrorMessage.ToLower().Contains("matic"))
            {
                MessageText.text = "You are too low on test $MATIC to complete transactions. Head to the Polygon Faucet and paste your wallet address to receive more test $MATIC";
                MarketPage.SetActive(true);
                return;
            }

            this.MessageText.text = DefaultErrorMessage;
        }

        private void SetBackButton()
        {
            // The back button closes only this panel, through the base ClosePanel.
            backButton.onClick.AddListener(() => { ClosePanel(); });
        }
    }
}
