/*
 * Shows the available tournaments as a list of buttons. Opening the panel creates one button per
 * tournament from the manager inside the content container. Closing it destroys every child of
 * that container, so each open rebuilds the list from scratch. The back button hides the
 * tournament panels through the launcher instead of closing this panel directly.
 */
using PoolGame.Tournament;
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.UI.Home
{
    public class TournamentStartPanel : HomeMenuPanel
    {
        [SerializeField] private TournamentManager tournamentManager;
        [SerializeField] private Transform content;
        [SerializeField] private TournamentButton tournamentButton;

        [Header("Back Button")]
        [SerializeField] private Button backButton;

        private void OnValidate()
        {
            // OnValidate runs in the editor, so this reference is looked up in the scene again on
            // every inspector change and replaces any manually assigned manager.
            tournamentManager = FindObjectOfType<TournamentManager>();
        }

        protected override void Init()
        {
            // Clearing the listeners first keeps repeated Init calls from stacking duplicate back
            // handlers.
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(() => { LauncherManager.instance.HideTournamentPanels(); });
        }

        public override void OpenPanel()
        {
            base.OpenPanel();
            SetTournamentButtons();
        }

        public override void ClosePanel()
        {
            base.ClosePanel();
            // Removing all children here is what keeps the list from growing on each reopen.
            foreach(Transform child in content)
            {
                Destroy(child.gameObject);
            }
        }

        private void SetTournamentButtons()
        {
            // Buttons follow the list order; for example, three tournaments produce three buttons.
            for(int i = 0; i < tournamentManager.Tournaments.Count; i++)
            {
                TournamentButton Button = Instantiate(tournamentButton, content);
                Button.SetTournamentData(tournamentManager.Tournaments[i]);
            }
        }
    }
}
