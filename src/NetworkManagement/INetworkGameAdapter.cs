using UnityEngine;
using UnityEngine.UI;

namespace NetworkManagement
{
    /// <summary>
    /// What the home menu and the online engine ask of the game: seat the players, start a match
    /// and set whose turn it is.
    /// </summary>
    public interface INetworkGameAdapter
    {
        void OnMainPlayerLoaded(int playerId, string name, int coins, RawImage avatar, string avatarURL, int prize, int xp, int level, int cueLevel);
        void OnGoToPlayWithAI(int playerId, string name, int coins, Texture2D avatar, string avatarURL, int xp, int level, int cueLevel);
        void OnGoToPLayWithOpponent(PlayerProfile opponent);
        void OnGoToPLayWithOpponentTournament(PlayerProfile opponent);
        void SetTurn(int turnId);
    }
}
