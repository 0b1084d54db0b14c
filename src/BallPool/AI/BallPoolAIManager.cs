using System;
using System.Collections;
using System.Linq;
using BallPool.Mechanics;
using UnityEngine;

namespace BallPool.AI
{
    /// <summary>
    /// The shot the AI chose: the cue ball's position, the point its centre must reach (the ghost
    /// ball beside the target), the point struck on the cue ball and the cue ball's speed.
    /// </summary>
    public class AIShotInfo
    {
        public Vector3 shotBallPosition;
        public Vector3 aimpoint;
        public Vector3 shotPoint;
        public float impulse;
    }

    /// <summary>
    /// Picks the AI's shot: of the balls it may hit, the pot with the smallest cut into a pocket;
    /// with no pot in reach, a full hit on the nearest such ball. OnStartCalculateAI comes first
    /// (the cue ball may still be placed then), OnEndCalculateAI a frame later with info set.
    /// </summary>
    public abstract class BallPoolAIManager : MonoBehaviour
    {
        /// <summary>
        /// Cuts wider than this (degrees) are not tried.
        /// </summary>
        public float maxCutAngle = 70f;
        public AIShotInfo info = new AIShotInfo();
        public bool haveExaption;
        private Coroutine calculation;

        public event Action<BallPoolAIManager> OnStartCalculateAI;
        public event Action<BallPoolAIManager> OnEndCalculateAI;

        /// <summary>
        /// Whether the player on turn may hit this ball first.
        /// </summary>
        protected abstract bool IsTarget(int ballId);

        public void CalculateAI()
        {
            CancelCalculateAI();
            calculation = StartCoroutine(Calculate());
        }

        public void CancelCalculateAI()
        {
            if (calculation != null)
            {
                StopCoroutine(calculation);
                calculation = null;
            }
        }

        /// <summary>
        /// Notes whether the ball aimed at is one the player on turn may not hit.
        /// </summary>
        public void FindException(int ballId)
        {
            haveExaption = !IsTarget(ballId);
        }

        private IEnumerator Calculate()
        {
            OnStartCalculateAI?.Invoke(this);
            yield return null;
            FindShot(BallPoolGameManager.Instance.Balls);
            calculation = null;
            OnEndCalculateAI?.Invoke(this);
        }

        private void FindShot(Ball[] balls)
        {
            Ball cueBall = balls[0];
            Vector3 cue = cueBall.position;
            Ball[] targets = balls.Where(ball => ball.id != 0 && !ball.inPocket && IsTarget(ball.id)).ToArray();
            PocketListener[] pockets = FindObjectsOfType<PocketListener>();
            float bestCut = maxCutAngle;
            Vector3 aim = Vector3.zero;
            float distance = 0f;
            foreach (Ball target in targets)
            {
                foreach (PocketListener pocket in pockets)
                {
                    Vector3 toPocket = Vector3.ProjectOnPlane(pocket.transform.position - target.position, Vector3.up);
                    Vector3 ghost = target.position - 2f * cueBall.radius * toPocket.normalized;
                    float cut = Vector3.Angle(Vector3.ProjectOnPlane(ghost - cue, Vector3.up), toPocket);
                    if (cut < bestCut)
                    {
                        bestCut = cut;
                        aim = ghost;
                        distance = Vector3.Distance(cue, ghost) + toPocket.magnitude;
                    }
                }
            }
            if (distance == 0f && targets.Length > 0)
            {
                Ball nearest = targets.OrderBy(ball => Vector3.Distance(cue, ball.position)).First();
                aim = nearest.position;
                distance = Vector3.Distance(cue, aim);
            }
            info.shotBallPosition = cue;
            info.shotPoint = cue;
            info.aimpoint = distance > 0f ? aim : cue + Vector3.forward;
            // With the table's drag a ball rolls about twice its speed in metres.
            info.impulse = Mathf.Clamp(distance, 1f, cueBall.listener.physicsManager.ballMaxVelocity);
        }
    }
}
