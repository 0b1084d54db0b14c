namespace BallPool.AI
{
    /// <summary>
    /// The AI at eight-ball and nine-ball: in nine-ball the lowest ball on the table, in eight-ball
    /// the balls of its group (the black once it is on it) or, on an open table, any but the black.
    /// </summary>
    public class AightBallPoolAIManager : BallPoolAIManager
    {
        protected override bool IsTarget(int ballId)
        {
            AightBallPoolGameState state = AightBallPoolGameLogic.gameState;
            if (ModeSelector.GameMode == GameModeSelected.nine)
            {
                return ballId == state.NextBallToPot;
            }
            if (!state.playersHasBallType)
            {
                return ballId != 0 && ballId != 8;
            }
            return AightBallPoolPlayer.ActivePlayer.balls.Exists(ball => ball.id == ballId);
        }
    }
}
