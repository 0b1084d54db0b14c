/*
 * A panel whose back button just closes it; the listener is added in Init when Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.UI.Home
{
    public class PlayerQuitPanel : HomeMenuPanel
    {
        [SerializeField]
        Button backButton;

        protected override void Init()
        {
            SetBackButton();
        }

        void SetBackButton()
        {
            backButton.onClick.AddListener(() => ClosePanel());
        }
    }
}
