using System.Collections;
using System.Globalization;
using System.Linq;
using BallPool;
using UnityEngine;

namespace NetworkManagement
{
    /// <summary>
    /// Hands the opponent's eight-ball messages to the table in play: the shot clock, the cue, the shot, the
    /// cue ball in hand, ball states and the opponent leaving. Messages arriving with no table are
    /// dropped.
    /// </summary>
    public class AightBallPoolNetworkMessenger : NetworkMessenger
    {
        private static GameManager game
        {
            get { return GameUIController.Instance ? GameUIController.Instance.gameManager : null; }
        }

        public void SetTime(float time01)
        {
            if (game && game.aightBallPoolGameManager != null)
            {
                game.aightBallPoolGameManager.playTime = time01;
            }
        }

        /// <summary>
        /// The opponent's shot (DataManager's text) is played here.
        /// </summary>
        public void StartSimulate(string impulse)
        {
            if (game)
            {
                game.shotController.physicsManager.StartRaplayShot(impulse);
            }
        }

        /// <summary>
        /// The opponent's table at rest ("id:x,y,z|..."): the balls are put there and the shot ends.
        /// </summary>
        public void EndSimulate(string ballsState)
        {
            if (!game)
            {
                return;
            }
            foreach (string ballState in ballsState.Split('|').Where(s => s.Contains(':')))
            {
                string[] parts = ballState.Split(':');
                SetMechanicalStatesFromNetwork(int.Parse(parts[0], CultureInfo.InvariantCulture), parts[1]);
            }
            game.shotController.physicsManager.endFromNetwork = true;
        }

        /// <summary>
        /// Puts ball ballId at the position "x,y,z" and stops it there.
        /// </summary>
        public void SetMechanicalStatesFromNetwork(int ballId, string mechanicalStateData)
        {
            if (!game || ballId < 0 || ballId >= game.balls.Length)
            {
                return;
            }
            float[] p = mechanicalStateData.Split(',').Select(f => float.Parse(f, CultureInfo.InvariantCulture)).ToArray();
            game.balls[ballId].position = new Vector3(p[0], p[1], p[2]);
            game.balls[ballId].OnState(BallState.SetState);
        }

        /// <summary>
        /// Ends the shot in play after this many seconds.
        /// </summary>
        public void WaitAndStopMoveFromNetwork(float time)
        {
            StartCoroutine(StopMoveAfter(time));
        }

        private IEnumerator StopMoveAfter(float time)
        {
            yield return new WaitForSeconds(time);
            if (game)
            {
                game.shotController.physicsManager.endFromNetwork = true;
            }
        }

        /// <summary>
        /// The opponent's table is loaded: once ours is too, the cue is told.
        /// </summary>
        public IEnumerator OnOpponenInGameScene()
        {
            yield return new WaitUntil(() => game);
            game.shotController.OpponenIsReadToPlay();
        }

        /// <summary>
        /// The opponent has left: this player wins and the game ends.
        /// </summary>
        public void OnOpponentForceGoHome()
        {
            if (BallPoolGameManager.Instance != null)
            {
                BallPoolGameManager.Instance.OnForceGoHome(BallPoolPlayer.mainPlayer.playerId);
                StartCoroutine(BallPoolGameManager.Instance.OnForceGoHomeCO());
            }
        }

        public void OnMoveBall(Vector3 ballPosition)
        {
            if (game)
            {
                game.shotController.MoveBallFromNetwork(ballPosition);
            }
        }

        /// <summary>
        /// The opponent's cue as it strikes: its turn, tilt, tip and pull set the current player's cue,
        /// and its force the shot controller's, so the next StartSimulate replays its aim and power.
        /// </summary>
        public void OnSendCueControl(float cuePivotLocalRotationY, float cueVerticalLocalRotationX, Vector2 cueDisplacementLocalPositionXY, float cueSliderLocalPositionZ, float force)
        {
            if (game)
            {
                SetPlayer cue = game.shotController.CurrentPlayerController;
                cue.cuePivot.localRotation = Quaternion.Euler(0f, cuePivotLocalRotationY, 0f);
                cue.cueVertical.localRotation = Quaternion.Euler(cueVerticalLocalRotationX, 0f, 0f);
                cue.cueDisplacement.localPosition = new Vector3(cueDisplacementLocalPositionXY.x, cueDisplacementLocalPositionXY.y, cue.cueDisplacement.localPosition.z);
                cue.cueSlider.localPosition = new Vector3(cue.cueSlider.localPosition.x, cue.cueSlider.localPosition.y, cueSliderLocalPositionZ);
                game.shotController.force = force;
            }
        }

        public void SelectBallPosition(Vector3 ballPosition)
        {
            if (game)
            {
                game.shotController.SelectBallPositionFromNetwork(ballPosition);
            }
        }

        public void SetBallPosition(Vector3 ballPosition)
        {
            if (game)
            {
                game.shotController.SetBallPositionFromNetwork(ballPosition);
            }
        }

        public void SetOpponentCueURL(string url)
        {
            if (game)
            {
                game.shotController.SetOpponentCueURL(url);
            }
        }

        public void SetOpponentTableURLs(string boardURL, string clothURL, string clothColor)
        {
            if (game)
            {
                game.shotController.SetOpponentTableURLs(boardURL, clothURL, clothColor);
            }
        }
    }
}
