using BallPool.Mechanics;
using UnityEngine;

namespace BallPool
{
    /// <summary>
    /// Ball layouts of the table: the arcade racks for Colour Pool and Speed Pool, the re-rack,
    /// and the single ball look of Perfect Potter.
    /// </summary>
    public class AightBallPoolBallsSortingManager : MonoBehaviour
    {
        public Transform[] BallArcadeColour;
        public Transform[] BallArcadespeed;
        public Material perfectPotterMaterial;

        private GameManager gameManager
        {
            get { return FindObjectOfType<GameManager>(); }
        }

        /// <summary>
        /// Gives every object ball the Perfect Potter material.
        /// </summary>
        public void SetPerfectPotterMaterial()
        {
            foreach (Ball ball in gameManager.Currentballs)
            {
                if (ball.id != 0)
                {
                    ball.GetComponent<MeshRenderer>().sharedMaterial = perfectPotterMaterial;
                }
            }
        }

        /// <summary>
        /// Puts every ball back in play where it stood when the game started.
        /// </summary>
        public void SortBalls()
        {
            GameManager manager = gameManager;
            for (int i = 0; i < manager.balls.Length && i < manager.LastBallPositions.Count; i++)
            {
                manager.balls[i].position = manager.LastBallPositions[i];
                manager.balls[i].OnState(BallState.ExitFromPocket);
            }
        }
    }
}
