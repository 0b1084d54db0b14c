using System.Collections.Generic;
using System.Linq;
using BallPool.Mechanics;

namespace BallPool
{
    /// <summary>
    /// A player at the table. The players of the match are held statically: slot 0 is this
    /// device's player, and turnId is the slot whose turn it is.
    /// </summary>
    public abstract class BallPoolPlayer
    {
        public static BallPoolPlayer[] players;
        public static int playersCount;
        /// <summary>
        /// True once the players of a match have been created.
        /// </summary>
        public static bool initialized;
        public static int turnId;

        public static BallPoolPlayer mainPlayer
        {
            get { return players != null && players.Length > 0 ? players[0] : null; }
        }

        public int playerId;
        public string name;
        public int coins;
        public object avatar;
        public string avatarURL;
        public int XPpoints;
        public int LevelNumber;
        public int cueLevel;
        public int prize;
        public bool isWinner;
        /// <summary>
        /// The balls this player may legally hit.
        /// </summary>
        public List<Ball> balls = new List<Ball>();

        public bool myTurn
        {
            get { return playerId == turnId; }
        }

        protected BallPoolPlayer(int playerId, string name, int coins, object avatar, string avatarURL, int XP, int Level, int cuelevel)
        {
            this.playerId = playerId;
            this.name = name;
            this.coins = coins;
            this.avatar = avatar;
            this.avatarURL = avatarURL;
            XPpoints = XP;
            LevelNumber = Level;
            cueLevel = cuelevel;
        }

        /// <summary>
        /// The ids of the balls this player may hit; null before any are set.
        /// </summary>
        public int[] GetActiveBallsIds()
        {
            return balls == null ? null : balls.Select(ball => ball.id).ToArray();
        }

        /// <summary>
        /// Clears what the player holds for a frame.
        /// </summary>
        public virtual void OnDeactivate()
        {
        }

        public virtual void SetActiveBalls(Ball[] balls)
        {
        }

        public virtual void UpdateXPandLevel(int xp, bool save)
        {
            XPpoints += xp;
        }

        /// <summary>
        /// Skill points are kept by the account, not the table player.
        /// </summary>
        public virtual void UpdateSkillPoints(int SP)
        {
        }

        public virtual void UpdateTokens(int tokens)
        {
            coins += tokens;
        }

        protected virtual void SavePrize(int prize)
        {
            this.prize = prize;
        }

        protected virtual int GetPrize()
        {
            return prize;
        }
    }
}
