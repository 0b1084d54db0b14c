/*
 * A panel whose only button quits the application through Application.Quit; the listener is added
 * when Init runs at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.UI.Home
{
    public class LoadingDataFailedPanel : HomeMenuPanel
    {
        [SerializeField]
        Button quitButton;

        protected override void Init()
        {
            SetQuitButton();
        }

        void SetQuitButton()
        {
            quitButton.onClick.AddListener(() => Application.Quit());
        }
    }
}
