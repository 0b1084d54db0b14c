using UnityEngine;

namespace BallPool.Mechanics
{
    /// <summary>
    /// What the cue ball touched first in a shot.
    /// </summary>
    public enum ShapeType
    {
        None,
        Ball,
        Board
    }

    /// <summary>
    /// The cue ball's first contact of a shot and where the cue ball was then.
    /// </summary>
    public struct FirstHitInfo
    {
        public ShapeType shapeType;
        public Vector3 positionInHit;
    }

    /// <summary>
    /// A pool ball as the game rules see it. Its body and contacts are its BallListener's; id,
    /// radius, pocket and hit ids and the active flag are read through to the listener.
    /// </summary>
    public class Ball : MonoBehaviour
    {
        public BallListener listener;
        public bool inPocket;
        public bool BeenPotted;
        public FirstHitInfo firstHitInfo;
        public Impulse impulse = new Impulse();
        private float tableHeight;

        public BallState state { get; private set; }
        public int id { get { return listener.id; } }
        public float radius { get { return listener.radius; } }
        public bool isActive { get { return listener.isActive; } set { listener.isActive = value; } }
        public int pocketId { get { return listener.pocketId; } set { listener.pocketId = value; } }
        public int hitShapeId { get { return listener.hitShapeId; } set { listener.hitShapeId = value; } }

        /// <summary>
        /// Where the ball is; setting it moves the body.
        /// </summary>
        public Vector3 position
        {
            get { return listener.transform.position; }
            set { listener.transform.position = value; }
        }

        /// <summary>
        /// False once the ball has dropped off the table (more than two radii below where it started).
        /// </summary>
        public bool inSpace
        {
            get { return listener.transform.position.y > tableHeight - 2f * listener.radius; }
        }

        private void Awake()
        {
            if (listener == null)
            {
                listener = GetComponent<BallListener>();
            }
            tableHeight = listener.transform.position.y;
        }

        /// <summary>
        /// BallListener reports contacts only on the side in control. On the side that watches the
        /// opponent's shot replayed, the replay's own contacts are reported here: the cue ball's hit
        /// of a ball, and a ball's drop into a pocket.
        /// </summary>
        private static bool watching
        {
            get { return BallPoolGameLogic.controlFromNetwork && !ModeSelector.IsSpectating; }
        }

        private void OnCollisionEnter(Collision other)
        {
            BallListener ball = other.gameObject.GetComponent<BallListener>();
            if (watching && id == 0 && ball)
            {
                listener.OnHitBall(ball);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            PocketListener pocket = other.GetComponent<PocketListener>();
            if (watching && pocket && !listener.alreadyPotted)
            {
                listener.alreadyPotted = true;
                listener.OnEnterPocket(pocket);
            }
        }

        /// <summary>
        /// SetState stops the ball where it stands, ExitFromPocket puts it back in play at its position.
        /// </summary>
        public void OnState(BallState state)
        {
            this.state = state;
            if (state == BallState.SetState && !listener.body.isKinematic)
            {
                listener.body.velocity = Vector3.zero;
                listener.body.angularVelocity = Vector3.zero;
            }
            else if (state == BallState.ExitFromPocket)
            {
                inPocket = false;
                BeenPotted = false;
                listener.pocket = null;
                listener.resetBall(position);
            }
        }

        /// <summary>
        /// The state by its number in BallState.
        /// </summary>
        public void SetMechanicalState(int number)
        {
            OnState((BallState)number);
        }

        /// <summary>
        /// Starts following a replayed shot, on the table or in a pocket.
        /// </summary>
        public void SrartFollow()
        {
            OnState(inPocket ? BallState.MoveInPocket : BallState.Move);
        }
    }
}
