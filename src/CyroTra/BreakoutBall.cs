using System;
using UnityEngine;

namespace CyroTra
{
    /// <summary>
    /// The ball moves itself each frame with circle casts and reflections, not a physics body.
    /// </summary>
    public class BreakoutBall : MonoBehaviour
    {
        [HideInInspector] public ArcadeBreakout m_GameManager;

        public float m_InitialBallSpeed = 1.0f;
        public float m_BrickCollisionBallSpeedScalar = 1.01f;

        private CircleCollider2D m_CircleCollider;
        private Vector3 m_PrevPosWS;

        /// <summary>
        /// Zero until Fire. Move returns at once on zero distance, so a ball on the paddle stays
        /// put relative to it.
        /// </summary>
        Vector3 m_Velocity;

        private void Awake()
        {
            m_CircleCollider = GetComponent<CircleCollider2D>();
        }

        void Start()
        {
            m_PrevPosWS = transform.position;
            m_Velocity = Vector3.zero;
        }

        void Update()
        {
            if (m_GameManager.BallCanMove())
            {
                float fDistToMove = (m_Velocity * Time.deltaTime).magnitude;
                Move(m_PrevPosWS, fDistToMove);
                // This is refreshed every frame, so the first sweep after Fire starts wherever the
                // paddle carried the ball.
                m_PrevPosWS = transform.position;
            }
        }

        void HandleCollision(RaycastHit2D xResult)
        {
            if (xResult.collider.CompareTag("Brick"))
            {
                m_Velocity *= m_BrickCollisionBallSpeedScalar;
                m_GameManager.OnBrickHit(xResult, this);
            }
            else if (xResult.collider.CompareTag("Wall"))
            {
                m_GameManager.OnBallHitWall();
            }
            else if (xResult.collider.CompareTag("Player"))
            {
                m_GameManager.OnBallHitPlayer();
            }
        }

        public void Fire()
        {
            // Start random range [-1.0f, 1.0f]
            float fStartRange = UnityEngine.Random.Range(-1.0f, 1.0f);
            Vector3 vStartDir = new Vector3(fStartRange, 1.0f, 0.0f);
            vStartDir.Normalize();

            float fSpeed = m_InitialBallSpeed + m_GameManager.GetAdditionalInitialBallSpeed();

            m_Velocity = vStartDir * fSpeed;

            CheckVelocity();
        }

        private void Move(Vector3 vStartWS, float fDistanceToMove)
        {
            float fRadiusWS = m_CircleCollider.radius * transform.localScale.x;

            // Avoid potential infinite loop by just giving up after 100 iterations.
            for (int i = 0; i < 100; i++)
            {
                if (fDistanceToMove <= 0.0f)
                {
                    // We are done.
                    return;
                }

                Vector3 vDir = m_Velocity.normalized;

                // The ball's own collider is turned off for the cast so that the cast cannot hit
                // the ball itself.
                m_CircleCollider.enabled = false;
                RaycastHit2D xResult = Physics2D.CircleCast(vStartWS, fRadiusWS, vDir, fDistanceToMove);
                m_CircleCollider.enabled = true;

                if (null == xResult.collider)
                {
                    // No collision, move and return
                    transform.position = vStartWS + (vDir * fDistanceToMove);
                    return;
                }

                // A normal pointing along the velocity means the ball is already inside the
                // surface or leaving it. It is nudged forward by the contact offset instead of
                // being reflected, so it can get clear.
                if (Vector3.Dot(m_Velocity, xResult.normal) > 0.0f)
                {
                    float fOffsetToUse = Physics2D.defaultContactOffset;
                    transform.position += (m_Velocity.normalized * fOffsetToUse);
                    fDistanceToMove -= fOffsetToUse;
                    vStartWS = transform.position;
                }
                else
                {
                    // This runs before reflecting, so brick speed-up and OnBrickHit see the
                    // velocity before the bounce.
                    HandleCollision(xResult);

                    // Move to the collision point.
                    Vector3 vNewPos = transform.position;
                    // The centroid is the circle's centre at contact, so the ball stops touching
                    // the surface rather than overlapping it.
                    vNewPos.x = xResult.centroid.x;
                    vNewPos.y = xResult.centroid.y;
                    transform.position = vNewPos;

                    // Then reflect the velocity about the collision normal
                    ReflectVelocity(xResult);
                    CheckVelocity();

                    // Update dist to move and start point.
                    fDistanceToMove -= xResult.distance;
                    vStartWS = transform.position;
                }
            }

            // If we reach here we had too many iterations.
            Debug.LogError("Move failed to complete in 100 steps.");
        }

        void ReflectVelocity(RaycastHit2D xResult)
        {
            // Paddle hits use a tilted normal. With an exclusion of 0.25, the central quarter
            // (fXNorm 0.375 to 0.625) reflects straight up. Beyond that the tilt rises to 30
            // degrees at the ends; fXNorm 0.25 gives (0.25 - 0.125) / 0.375 = 1/3, which is 10
            // degrees.
            if (xResult.collider.CompareTag("Player"))
            {
                // Work out a more appropriate surface normal to use for the ball.
                // This is to ensure that it is impossible for a ball hitting the paddle
                // to not go towards the walls.
                // We want to gradually change the reflection normal from the standard Player normal(straight upwards) to some other normal that depends 
                // on where the ball actually hit the paddle.
                Vector3 vCollPoint = xResult.point;
                Bounds TheBounds = xResult.collider.bounds;
                float fBasedOnXMin = vCollPoint.x - TheBounds.min.x;
                float fXRange = TheBounds.size.x;

                // Normalized 0 - 1 variation in the x direction.
                float fXNorm = fBasedOnXMin / fXRange;
                fXNorm = Mathf.Clamp01(fXNorm);

                // Now turn it to be 0.0 at the center and 0.5 at the ends
                float fAbsCentered = Mathf.Abs(0.5f - fXNorm);

                // We want to lerp between standard reflection normal with varying degrees of influence.
                // This is to reduce the potential for bugs at the extrema of this influence.

                // This is the point at which we are purely using the standard reflection normal
                float fExclusionRange = 0.25f;
                fExclusionRange = Mathf.Clamp01(fExclusionRange);
                float fMovingNormalMinFraction = 0.5f * fExclusionRange;

                if (fAbsCentered <= fMovingNormalMinFraction)
                {
                    // Use the standard reflection normal.
                    m_Velocity = Vector3.Reflect(m_Velocity, Vector3.up);
                    return;
                }

                // Normalized to 0 = edge of the exclusion range, 1 = ends.
                float fSign = Mathf.Sign(0.5f - fXNorm);
                float fNormMovingNormal = (fAbsCentered - fMovingNormalMinFraction) / (0.5f - fMovingNormalMinFraction);
                fNormMovingNormal = Mathf.Clamp01(fNormMovingNormal);

                // Angle goes from 0 to 30 degrees
                float fAngle = Mathf.Lerp(0.0f, 30.0f, fNormMovingNormal);

                Vector3 vBallReflectionNormal = Vector3.zero;
                // fSign is positive on the left half, so the normal leans left there and the ball
                // is pushed toward the left wall.
                vBallReflectionNormal.x = -fSign * Mathf.Sin(fAngle * Mathf.Deg2Rad);
                vBallReflectionNormal.y = Mathf.Cos(fAngle * Mathf.Deg2Rad);

                Vector3 vOldVel = m_Velocity;
                float fOldMag = vOldVel.magnitude;

                Vector3 vNewVel = Vector3.Reflect(m_Velocity, vBallReflectionNormal);

                // Enforce y > 0.
                Vector3 vFinalDir = new Vector3(vNewVel.x, -vOldVel.y);

                m_Velocity = vFinalDir.normalized * fOldMag;
            }
            else
            {
                // Update velocity
                m_Velocity = Vector3.Reflect(m_Velocity, xResult.normal);
            }
        }

        /// <summary>
        /// This keeps the direction at least 20 degrees above horizontal and at least 5 degrees off
        /// vertical, with speed unchanged. For example, (1, 0.1) is about 5.7 degrees; it gets y =
        /// 0.995 * tan 20 = 0.362, which renormalises to 20 degrees.
        /// </summary>
        void CheckVelocity()
        {
            float fMaxHorizontalDeg = 20.0f;
            float fMinHorizontalDeg = 5.0f;

            if (Mathf.Abs(m_Velocity.x) >= Mathf.Abs(m_Velocity.y))
            {
                // Horizontal component is large enough. Check for max clamp.
                float fHorizVsVertDegreesAbs = Mathf.Abs(Mathf.Atan2((Mathf.Abs(m_Velocity.y)), (Mathf.Abs(m_Velocity.x))) * Mathf.Rad2Deg);
                if (fHorizVsVertDegreesAbs < fMaxHorizontalDeg)
                {
                    // We are beyond max so fix.
                    float fMag = m_Velocity.magnitude;
                    Vector3 vNewVelNorm = m_Velocity.normalized;
                    float fHorzNormAbs = Mathf.Abs(vNewVelNorm.x);
                    float fYUnnormAbs = Mathf.Abs(fHorzNormAbs * Mathf.Tan(fMaxHorizontalDeg * Mathf.Deg2Rad));
                    vNewVelNorm.y = Mathf.Sign(vNewVelNorm.y) * fYUnnormAbs;
                    vNewVelNorm.Normalize();

                    m_Velocity = fMag * vNewVelNorm;

                    return;
                }
            }
            else
            {
                // Vertical component large enough
                float fHorizVsVertDegreesAbs = Mathf.Abs(Mathf.Atan2((Mathf.Abs(m_Velocity.x)), (Mathf.Abs(m_Velocity.y))) * Mathf.Rad2Deg);

                // We want to be close to vertical but not so much that we miss horizontal bricks due to precision.
                if (fHorizVsVertDegreesAbs < fMinHorizontalDeg)
                {
                    float fMag = m_Velocity.magnitude;
                    Vector3 vNewVelNorm = m_Velocity.normalized;
                    float fVertNormAbs = Mathf.Abs(vNewVelNorm.y);
                    float fXUnnormAbs = Mathf.Abs(fVertNormAbs * Mathf.Tan(fMinHorizontalDeg * Mathf.Deg2Rad));
                    vNewVelNorm.x = Mathf.Sign(vNewVelNorm.x) * fXUnnormAbs;
                    vNewVelNorm.Normalize();
                    m_Velocity = fMag * vNewVelNorm;
                }
            }
        }

        public Vector3 GetVelocity()
        {
            return m_Velocity;
        }
    }
}
