using BallPool;
using PoolGame.UI;
using UnityEngine;
using UnityEngine.UI;

namespace NetworkManagement
{
    /// <summary>
    /// Seats the table's players (slot 0 this device, slot 1 the AI or the opponent) and starts
    /// the match: the AI match loads the table at once, an online match goes on through the engine.
    /// </summary>
    public class PoolGameNetworkAdapter : INetworkGameAdapter
    {
        /// <summary>
        /// This device plays the table in 3D graphics; sent to the opponent.
        /// </summary>
        public static bool is3DGraphics;
        private readonly HomeMenuController homeMenuController;

        public PoolGameNetworkAdapter(HomeMenuController homeMenuController)
        {
            this.homeMenuController = homeMenuController;
        }

        public void OnMainPlayerLoaded(int playerId, string name, int coins, RawImage avatar, string avatarURL, int prize, int xp, int level, int cueLevel)
        {
            Seat(0, new AightBallPoolPlayer(playerId, name, coins, avatar, avatarURL, xp, level, cueLevel) { prize = prize });
        }

        /// <summary>
        /// The AI takes slot 1, this device breaks and the table loads.
        /// </summary>
        public void OnGoToPlayWithAI(int playerId, string name, int coins, Texture2D avatar, string avatarURL, int xp, int level, int cueLevel)
        {
            Seat(1, new AightBallPoolPlayer(playerId, name, coins, avatar, avatarURL, xp, level, cueLevel));
            BallPoolPlayer.turnId = 0;
            homeMenuController.GoToPlay();
            LauncherManager.instance.LoadSceneWithPhoton();
        }

        public void OnGoToPLayWithOpponent(PlayerProfile opponent)
        {
            Seat(1, Opponent(opponent));
            NetworkManager.network.OnGoToPLayWithPlayer(opponent);
        }

        public void OnGoToPLayWithOpponentTournament(PlayerProfile opponent)
        {
            Seat(1, Opponent(opponent));
            NetworkManager.network.OnGoToPlayWithPlayerTournament(opponent);
        }

        /// <summary>
        /// Slot turnId plays next; the table's turn display follows.
        /// </summary>
        public void SetTurn(int turnId)
        {
            BallPoolPlayer.turnId = turnId;
            if (GameUIController.Instance && BallPoolPlayer.players != null)
            {
                GameUIController.Instance.gameManager.SetPlayerTurn(BallPoolPlayer.players);
            }
        }

        private static AightBallPoolPlayer Opponent(PlayerProfile profile)
        {
            return profile == null
                ? new AightBallPoolPlayer(1, "PLAYER 2", 0, null, null, 0, 0, 0)
                : new AightBallPoolPlayer(1, profile.userName, profile.coins, profile.image, profile.imageURL, profile.XP, profile.Level, profile.CueLevel) { prize = profile.prize };
        }

        private static void Seat(int slot, BallPoolPlayer player)
        {
            if (BallPoolPlayer.players == null || BallPoolPlayer.players.Length < 2)
            {
                BallPoolPlayer[] players = new BallPoolPlayer[2];
                BallPoolPlayer.players?.CopyTo(players, 0);
                BallPoolPlayer.players = players;
            }
            BallPoolPlayer.players[slot] = player;
            BallPoolPlayer.playersCount = 2;
            BallPoolPlayer.initialized = true;
        }
    }
}
