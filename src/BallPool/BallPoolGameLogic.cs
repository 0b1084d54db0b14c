namespace BallPool
{
    /// <summary>
    /// Base of a match's rules; the rules in play are instance. The static flags say who drives the
    /// shots of an online match: this device on its own turn, the network on the opponent's turn
    /// and for spectators.
    /// </summary>
    public abstract class BallPoolGameLogic
    {
        public static BallPoolGameLogic instance { get; private set; }

        public static bool isOnLine
        {
            get { return ModeSelector.MatchType == MatchTypeSelected.online; }
        }

        public static bool controlInNetwork
        {
            get { return isOnLine && !ModeSelector.IsSpectating && BallPoolPlayer.mainPlayer != null && BallPoolPlayer.mainPlayer.myTurn; }
        }

        public static bool controlFromNetwork
        {
            get { return isOnLine && !controlInNetwork; }
        }

        /// <summary>
        /// The table's game manager in the scene.
        /// </summary>
        public GameManager GameManager
        {
            get { return GameUIController.Instance.gameManager; }
        }

        protected BallPoolGameLogic()
        {
            instance = this;
        }
    }
}
