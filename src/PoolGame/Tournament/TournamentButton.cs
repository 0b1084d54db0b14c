using PoolGame.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.Tournament
{
    /// <summary>
    /// One entry of the tournament list; clicking it shows that tournament's details.
    /// </summary>
    public class TournamentButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI tournamentName;
        [SerializeField] private Button button;

        public void SetTournamentData(TournamentData tournamentData)
        {
            tournamentName.text = tournamentData.TournamentName;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // The info panel's back button reopens the list.
                var menu = UIController.Instance.HomeMenuController;
                menu.TournamentStartPanel.ClosePanel();
                menu.TournamentInfoPanel.SetTournamentData(tournamentData);
                menu.TournamentInfoPanel.OpenPanel();
            });
        }
    }
}
