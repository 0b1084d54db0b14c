/*
 * Shows one tournament's details and handles the paid join. SetTournamentData fills the texts from
 * a TournamentData. The countdown shows days:hours:minutes to the start, the entry fee and the
 * three rewards carry a sprite tag, and the player count reads active/max. Each reward is the
 * prize scaled by that place's percentage. SetTournamentData also replaces the join listener with
 * one that awaits BlockchainApi.PlayerJoinTournament. On success it marks the player OnTheLobby,
 * sets the active token, joins the tournament lobby by name and opens the lobby panel. Back closes
 * this panel and reopens the tournament start panel.
 */
using Photon.Pun;
using PoolGame.Photon.Tournament;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.UI.Home
{
    public class TournamentInfoPanel : HomeMenuPanel
    {
        /// <summary>
        /// TextMeshPro rich-text sprite tags placed in front of an amount or count.
        /// </summary>
        const string moneyString = "<sprite=\"ZALRALIN Icon 1\", index=0> ";
        const string playerString = "<sprite name=\"user\"> ";

        [SerializeField] TextMeshProUGUI tournamentName;
        [SerializeField] TextMeshProUGUI tournamentDate;
        [SerializeField] TextMeshProUGUI entryFee;
        [SerializeField] TextMeshProUGUI playerCount;
        [SerializeField] TextMeshProUGUI win1Reward;
        [SerializeField] TextMeshProUGUI win2Reward;
        [SerializeField] TextMeshProUGUI win3Reward;
        [SerializeField] Button backButton;
        [SerializeField] Button joinButton;
        [SerializeField] JoinTournament joinTournament;

        /// <summary>
        /// Removing the listeners first keeps repeated Init calls from stacking them; Back closes
        /// this panel before opening the start panel.
        /// </summary>
        protected override void Init()
        {
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(() => ClosePanel());
            backButton.onClick.AddListener(() => homeMenuController.TournamentStartPanel.OpenPanel());
        }

        public void SetTournamentData(TournamentData tournamentData)
        {
            tournamentName.text = tournamentData.TournamentName;
            tournamentDate.text = SetCountdownTimer(tournamentData);
            entryFee.text = moneyString + tournamentData.EntryFee.ToString();
            playerCount.text = tournamentData.ActivePlayers.ToString() + "/" + tournamentData.MaxPlayers.ToString();
            // Win percentages are divided by 100, for example a prize of 1000 with Win1 of 50 and
            // Win2 of 30 shows 500 and 300.
            float prizeReward = tournamentData.TournamentPrize * tournamentData.Win1 / 100f;
            win1Reward.text = moneyString + prizeReward.ToString();
            prizeReward = tournamentData.TournamentPrize * tournamentData.Win2 / 100f;
            win2Reward.text = moneyString + prizeReward.ToString();
            prizeReward = tournamentData.TournamentPrize * tournamentData.Win3 / 100f;
            win3Reward.text = moneyString + prizeReward.ToString();

            // Each call replaces the join listener, so a click always uses the tournament shown
            // last. The button is re-enabled here because a successful join leaves it disabled.
            joinButton.onClick.RemoveAllListeners();
            joinButton.enabled = true;

            joinButton.onClick.AddListener(async () =>
            {
                // The fee and id are read from the TournamentData captured when the panel was
                // filled, not from the on-screen text.
                var entryPrice = tournamentData.EntryFee;
                var tournamentId = tournamentData.TournamentID;
                // Disabling the button stops a second payment while the first call is waiting; it
                // is turned back on only if the join does not succeed.
                joinButton.enabled = false;
                bool joined;
                try
                {
                    joined = await BlockchainApi.instance.PlayerJoinTournament(entryPrice, tournamentId);
                }
                catch
                {
                    joinButton.enabled = true;
                    // The exception is rethrown after the button is turned back on, so it still
                    // propagates.
                    throw;
                }
                if (joined)
                {
                    // The status is set before the lobby join and panel open.
                    TournamentNetworkManager.Instance.PlayerTournamentStatus = PlayerTournamentStatus.OnTheLobby;
                    BlockchainApi.instance.SetActiveTokenData("RALVOTIX");
                    // The lobby is joined by the displayed name, which is the TournamentName
                    // written into that text.
                    joinTournament.JointTournamentLobby(tournamentName.text);
                    homeMenuController.TournamentLobbyPanel.OpenPanel();
                }
                else
                {
                    Debug.LogError("Couldnt join tournament. Server error!!!");
                    joinButton.enabled = true;
                }
            });
        }

        /// <summary>
        /// Subtracts DateTime.UtcNow from the tournament start. Parts are not zero-padded, so 2
        /// days, 3 hours and 5 minutes shows "2:3:5". After the start time the parts turn negative,
        /// for example "0:-1:-30".
        /// </summary>
        private string SetCountdownTimer(TournamentData tournamentData)
        {
            System.DateTime currentTime = System.DateTime.UtcNow;
            var converted = tournamentData.TournamentTime.ToDateTime();
            System.TimeSpan timeSpan = converted.Subtract(currentTime);

            string dayText = timeSpan.Days.ToString();
            string hourText = timeSpan.Hours.ToString();
            string minuteText = timeSpan.Minutes.ToString();

            return dayText + ":" + hourText + ":" + minuteText;
        }

        /// <summary>
        /// Editor context-menu helper that fills the serialized fields by child names; the entry
        /// fee text is the text inside the join button, and joinTournament is not set here.
        /// </summary>
        [ContextMenu("SetRefs")]
        private void SetRefs()
        {
            tournamentName = transform.Find("TournamentTitle").GetComponentInChildren<TextMeshProUGUI>();
            tournamentDate = transform.Find("Time").GetComponent<TextMeshProUGUI>();
            playerCount = transform.Find("PlayerCount").GetComponent<TextMeshProUGUI>();
            win1Reward = transform.Find("Rewards Panel").Find("First").GetComponentInChildren<TextMeshProUGUI>();
            win2Reward = transform.Find("Rewards Panel").Find("Second").GetComponentInChildren<TextMeshProUGUI>();
            win3Reward = transform.Find("Rewards Panel").Find("Third").GetComponentInChildren<TextMeshProUGUI>();
            joinButton = transform.Find("JoinTournamentButton").GetComponent<Button>();
            entryFee = transform.Find("JoinTournamentButton").GetComponentInChildren<TextMeshProUGUI>();
            backButton = transform.Find("BackButton").GetComponent<Button>();
        }
    }
}
