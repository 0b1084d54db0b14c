using System;
using System.Linq;
using UnityEngine;

namespace BallPool.Mechanics
{
    /// <summary>
    /// Starts a shot by handing the impulse to the cue ball's body, passes the balls' contacts on to
    /// its listeners and ends the shot once every ball on the table has stopped. The bodies move
    /// and collide by the engine's physics.
    /// </summary>
    public class PhysicsManager : MonoBehaviour
    {
        public float ballMass = 0.17f;
        public float ballMaxVelocity = 6f;
        /// <summary>
        /// Below this speed a ball counts as stopped.
        /// </summary>
        public float stopVelocity = 0.02f;
        public PhysicMaterial BallMat;
        public PhysicMaterial BallMat2;
        public TrajectoryController Trajectorycontroller;
        public BallListener[] AllballsListener;
        public BallListener CueBallHitFirst;
        /// <summary>
        /// True until the first shot (the break) has ended.
        /// </summary>
        public bool firstShot = true;
        public float moveTime;
        public bool endFromNetwork;
        public readonly ReplayManager replayManager = new ReplayManager();
        public bool inMove { get; private set; }
        public Impulse impulse { get; private set; } = new Impulse();

        public event Action OnStartShot;
        public event Action OnEndShot;
        public event Action<int> OnBallMove;
        public event Action<string> OnSaveEndStartReplay;
        public event Action<BallListener, BallListener, bool> OnBallHitBall;
        public event Action<BallListener, bool> OnBallHitBoard;
        public event Action<BallListener, PocketListener, bool> OnBallHitPocket;
        public event Action<BallListener, PocketListener, BallExitType, bool> OnBallExitFromPocket;

        private void Awake()
        {
            if (AllballsListener == null || AllballsListener.Length == 0)
            {
                SetOnlineListeners();
            }
        }

        /// <summary>
        /// Takes every BallListener in the scene, ordered by id, and makes this their manager.
        /// </summary>
        public void SetOnlineListeners()
        {
            AllballsListener = FindObjectsOfType<BallListener>().OrderBy(listener => listener.id).ToArray();
            foreach (BallListener listener in AllballsListener)
            {
                listener.physicsManager = this;
            }
        }

        public void SetImpulse(Impulse impulse)
        {
            this.impulse = impulse;
        }

        /// <summary>
        /// The predicted path of the target ball is forgotten until the aim finds one again.
        /// </summary>
        public void HideBallsLine()
        {
            if (Trajectorycontroller)
            {
                Trajectorycontroller.TargetBall = null;
            }
        }

        /// <summary>
        /// Begins the shot: per-shot tracking is reset, listeners hear OnStartShot, then the cue ball
        /// (released to roll on the cloth) gets the impulse as velocity (impulse / mass).
        /// </summary>
        public void StartShot(BallListener cueBall)
        {
            foreach (BallListener listener in AllballsListener)
            {
                if (!listener.body.isKinematic)
                {
                    listener.NewShot();
                }
            }
            moveTime = 0f;
            inMove = true;
            OnStartShot?.Invoke();
            cueBall.body.constraints = RigidbodyConstraints.FreezePositionY;
            cueBall.body.velocity = impulse.impulse / cueBall.body.mass;
        }

        /// <summary>
        /// The shot string of a shot about to be played: sent to the opponent by the side in control
        /// and played by the side that receives it.
        /// </summary>
        public void StartRaplayShot(string impulse)
        {
            OnSaveEndStartReplay?.Invoke(impulse);
        }

        private void FixedUpdate()
        {
            if (!inMove)
            {
                return;
            }
            moveTime += Time.fixedDeltaTime;
            // The first steps let the stroke reach the bodies before stillness is judged.
            if (moveTime < 3f * Time.fixedDeltaTime)
            {
                return;
            }
            bool moving = AllballsListener.Any(listener => !listener.body.isKinematic && !listener.body.IsSleeping() && listener.body.velocity.magnitude > stopVelocity);
            if (!moving || endFromNetwork)
            {
                EndShot();
            }
        }

        private void EndShot()
        {
            inMove = false;
            foreach (BallListener listener in AllballsListener)
            {
                if (!listener.body.isKinematic)
                {
                    listener.body.velocity = Vector3.zero;
                    listener.body.angularVelocity = Vector3.zero;
                    listener.body.Sleep();
                }
            }
            firstShot = false;
            OnEndShot?.Invoke();
        }

        /// <summary>
        /// Looks for a free spot for a ball of this radius on the cloth inside the cube, first at its
        /// centre, then on a grid across it; a spot is free when no ball on the table is closer than
        /// two radii. The height is the cube's centre.
        /// </summary>
        public void ReactivateBallInCube(float radius, Transform cube, int clothLayer, int ballsLayer, ref bool isReactive, ref Vector3 position)
        {
            Vector3 half = 0.5f * cube.lossyScale;
            int nx = Mathf.FloorToInt(half.x / radius), nz = Mathf.FloorToInt(half.z / radius);
            var spots = from x in Enumerable.Range(-nx, 2 * nx + 1)
                        from z in Enumerable.Range(-nz, 2 * nz + 1)
                        orderby x * x + z * z
                        select Geometry.ClampPositionInCube(cube.position + new Vector3(x * radius, 0f, z * radius), radius, cube);
            foreach (Vector3 spot in spots)
            {
                if (!AllballsListener.Any(listener => !listener.body.isKinematic && Vector3.Distance(listener.transform.position, spot) < 2f * radius))
                {
                    isReactive = true;
                    position = spot;
                    return;
                }
            }
            isReactive = false;
        }

        public void CallBallHitBall(BallListener listener, BallListener ball, bool inSimulate)
        {
            OnBallHitBall?.Invoke(listener, ball, inSimulate);
        }

        public void CallBallHitBoard(BallListener listener, bool inSimulate)
        {
            OnBallHitBoard?.Invoke(listener, inSimulate);
        }

        public void CallOnBallHitPocket(BallListener listener, PocketListener pocket, bool inSimulate)
        {
            OnBallHitPocket?.Invoke(listener, pocket, inSimulate);
        }

        public void CallOnBallExitFromPocket(BallListener listener, PocketListener pocket, bool inSimulate)
        {
            OnBallExitFromPocket?.Invoke(listener, pocket, BallExitType.Reactivate, inSimulate);
        }

        public void CallBallMove(int ballId, Vector3 position, Vector3 velocity, Vector3 angularVelocity)
        {
            OnBallMove?.Invoke(ballId);
        }
    }
}
