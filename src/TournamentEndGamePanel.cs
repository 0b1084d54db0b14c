/*
 * Shows the end-of-match panel in a tournament. It activates itself, starts the reward token
 * coroutine and shows the entry fee. Title, place, frame sprite and lobby text then depend on
 * whether the player won. A win queues the player for a new opponent and shows the prize when one
 * active player remains. A loss resets game mode settings and marks the player as not interested.
 * Continue sends the player home.
 */
using BallPool;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tournament Winning End Game Panel.
/// Consists of Tournament end messages
/// </summary>
public class TournamentEndGamePanel : MonoBehaviour
{
    [Header("Rewards")]
    [SerializeField]
    private TextMeshProUGUI tournamentAwardText;
    [SerializeField]
    private TextMeshProUGUI entryFeeText;

    [Header("Messages")]
    [SerializeField]
    private TextMeshProUGUI titleText;
    [SerializeField]
    private TextMeshProUGUI placeText;
    [SerializeField]
    private TextMeshProUGUI turnToLobbyText;

    [Header("Sprites")]
    [SerializeField]
    private Image frameImage;
    [SerializeField]
    private Sprite winBox;
    [SerializeField]
    private Sprite loseBox;
    [SerializeField]
    private Sprite forfeitBox;

    [Header("Buttons")]
    [SerializeField]
    private Button continueButton;

    public void Show(BallPoolPlayer player)
    {
        gameObject.SetActive(true);
        SetPlayerWinningUI();

        bool result = player.isWinner;
        SetMessageUI(player, result);

        continueButton.onClick.AddListener(() =>
        {
            GameUIController.instance.GoHome();
        });

    }

    private void SetMessageUI(BallPoolPlayer player, bool result)
    {
        if (result)
        {
            frameImage.sprite = winBox;
            titleText.text = "You won the round";
            placeText.text = "Winner";
            turnToLobbyText.text = "Getting back to lobby";

            TournamentData tourny = TournamentManager.instance.GetActiveTournament();
            // The prize row, which is the award text's parent, appears only when ActivePlayers is
            // exactly 1, and it shows Win1.
            if (tourny.ActivePlayers == 1)
            {
                tournamentAwardText.transform.parent.gameObject.SetActive(true);
                tournamentAwardText.text = tourny.Win1.ToString();
            }

            TournamentNetworkManager.Instance.PlayerTournamentStatus = PlayerTournamentStatus.WaitingForNewOpponent;
        }
        else
        {
            titleText.text = $"You lost the tournament";
            TournamentData tourny = TournamentManager.instance.GetActiveTournament();
            // Works out to ActivePlayers + 1. With 8 max and 3 active, 8 - (8 - 3 - 1) = 4, so the
            // player is shown as place 4.
            placeText.text = $"Your place is " + (tourny.MaxPlayers - (tourny.MaxPlayers - tourny.ActivePlayers - 1));
            turnToLobbyText.text = "Dismissed from tournament";
            frameImage.sprite = loseBox;

            GameModeSettings.instance.ResetGameSettings();
            GameModeSettings.instance.ResetAimLine();

            TournamentNetworkManager.Instance.PlayerTournamentStatus = PlayerTournamentStatus.NotInterested;
        }
    }
    private void SetPlayerWinningUI()
    {
        // Reward tokens are requested on wins and losses alike, because Show calls this before
        // checking the result.
        StartCoroutine(RewardManager.instance.GetRewardTokenCO(GameModeSettings.instance.GainedTokens));
        entryFeeText.text = TournamentManager.instance.GetActiveTournament().EntryFee.ToString();
    }
}
