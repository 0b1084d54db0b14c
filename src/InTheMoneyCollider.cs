/*
 * Scores a ball landing on one ring of a target and drives the target's shrink animation. Awake
 * resolves the game controller, the audio manager and the Target two levels up the hierarchy.
 * OnCollisionEnter picks a scoring routine by match type and arcade mode, plays applause and
 * triggers a sibling particle glow through FindAndPlayTargetGlow; in most modes it also stops the
 * ball dead. ShrinkTarget lowers the target's decreasedAmount and arms Update, which eases the
 * target's X/Z scale toward decreasedAmount / 100.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class InTheMoneyCollider : MonoBehaviour
{
    /// <summary>
    /// ringNumber and band are set per collider in the Inspector and passed to the score manager,
    /// so each ring collider carries its own pair.
    /// </summary>
    [SerializeField] private int ringNumber;
    [SerializeField] private int band;

    private GameController gameController;
    private GameplayAudioManager gameplayAudioManager;

    private Target target;
    /// <summary>
    /// Set by ShrinkTarget and cleared by Update once the scale reaches its goal; no animation runs
    /// while this is false.
    /// </summary>
    private bool targetShrinking;
    /// <summary>
    /// True once ShrinkTarget has taken decreasedAmount to or below the target's tooSmallSize; in
    /// shrinking-holes mode it suppresses the glow.
    /// </summary>
    public bool   holeTooSmall  = false;
    public bool   targetHit     = false;
    /// <summary>
    /// Interpolation factor for Update's Lerp, reset to zero by each ShrinkTarget call.
    /// </summary>
    private float lerpTime;

    private void Awake()
    {
        // Needs a scene object named exactly "Game Controller" that carries a GameController; if
        // Find returns null, GetComponent throws.
        gameController       = GameObject.Find("Game Controller").GetComponent<GameController>();
        gameplayAudioManager = gameController.GetGameplayAudioManager();

        // The Target is looked up on the grandparent, while FindAndPlayTargetGlow searches the
        // direct parent's children for the glow particles.
        target = transform.parent.parent.GetComponent<Target>();

        lerpTime = 0.0f;

        // Moves this collider onto the "InTheMoney" layer at runtime, overriding whatever layer
        // the Inspector set.
        gameObject.layer = LayerMask.NameToLayer("InTheMoney");

        targetHit = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Ball") || collision.gameObject.CompareTag("CinemachineTarget"))
        {
            // Nothing here runs while the score manager's justAddedScore flag is set: no score, no
            // sound and no ball damping.
            if (!gameController.GetScoreManager().justAddedScore)
            {
                if (ModeSelector.MatchType == MatchTypeSelected.Arcade)
                {
                    if (ModeSelector.IsArcadeTargetGolfMode())
                    {
                        FindAndPlayTargetGlow();

                        gameController.GetScoreManager().AddScoreAndGiveRewardTargetGolf(ringNumber, band);
                        gameplayAudioManager.PlayRandomSound(gameplayAudioManager.applauseAudioSource,
                                                             gameplayAudioManager.drivingRangeApplauses,
                                                             .5f);

                        // Zero bounciness on the ball's shared physic material plus a drag of 100
                        // stop the ball on the target. Because this is sharedMaterial, the change
                        // reaches every collider using that material asset.
                        collision.gameObject.GetComponent<SphereCollider>().sharedMaterial.bounciness = 0.0f;
                        collision.gameObject.GetComponent<Rigidbody>().drag = 100;

                        targetHit = true;
                    }
                    else if (ModeSelector.IsArcadeShrinkingHolesMode())
                    {
                        FindAndPlayTargetGlow();

                        // Scoring here is based on the target's current decreasedAmount rather
                        // than on ringNumber.
                        gameController.GetScoreManager().AddScoreAndGiveRewardShrinkingHoles(band, target.decreasedAmount);
                        gameplayAudioManager.PlayRandomSound(gameplayAudioManager.applauseAudioSource,
                                                             gameplayAudioManager.drivingRangeApplauses,
                                                             .5f);

                        collision.gameObject.GetComponent<SphereCollider>().sharedMaterial.bounciness = 0.0f;
                        collision.gameObject.GetComponent<Rigidbody>().drag = 100;

                        targetHit = true;
                    }
                    else if (ModeSelector.IsArcadeYardWideMode())
                    {
                        // FindAndPlayTargetGlow returns without playing in yard-wide mode, and the
                        // ball's physics are left untouched.
                        FindAndPlayTargetGlow();

                        gameController.GetScoreManager().AddScoreAndGiveRewardYardWide(band, ringNumber);
                        gameplayAudioManager.PlayRandomSound(gameplayAudioManager.applauseAudioSource,
                                                             gameplayAudioManager.drivingRangeApplauses,
                                                             .5f);

                        targetHit = true;
                    }
                    else if (ModeSelector.IsArcadePar3Mode())
                    {
                        // Par-3 hits only flag a hole-in-one on the Par3Manager. There is no glow,
                        // no score-manager reward and no ball damping.
                        gameController.GetPar3Manager().gotAHoleInOne = true;
                        gameplayAudioManager.PlayRandomSound(gameplayAudioManager.applauseAudioSource,
                                                             gameplayAudioManager.par3Applauses,
                                                             .5f);

                        targetHit = true;
                    }
                }
                else if (ModeSelector.MatchType == MatchTypeSelected.Practice)
                {
                    FindAndPlayTargetGlow();

                    gameController.GetScoreManager().AddScoreAndGiveRewardPractice(ringNumber, band);
                    gameplayAudioManager.PlayRandomSound(gameplayAudioManager.applauseAudioSource,
                                                         gameplayAudioManager.drivingRangeApplauses,
                                                         .5f);

                    collision.gameObject.GetComponent<SphereCollider>().sharedMaterial.bounciness = 0.0f;
                    collision.gameObject.GetComponent<Rigidbody>().drag = 100;

                    targetHit = true;
                }
                else
                {
                    // Any match type other than Arcade or Practice scores with the target-golf
                    // rules, and FindAndPlayTargetGlow plays nothing for such types.
                    FindAndPlayTargetGlow();

                    gameController.GetScoreManager().AddScoreAndGiveRewardTargetGolf(ringNumber, band);
                    gameplayAudioManager.PlayRandomSound(gameplayAudioManager.applauseAudioSource,
                                                         gameplayAudioManager.drivingRangeApplauses,
                                                         .5f);

                    collision.gameObject.GetComponent<SphereCollider>().sharedMaterial.bounciness = 0.0f;
                    collision.gameObject.GetComponent<Rigidbody>().drag = 100;

                    targetHit = true;
                }
            }
        }
    }

    private void Update()
    {
        if (targetShrinking)
        {
            // decreasedAmount acts as a percentage: a value of 80 gives a goal scale of (0.8, 1,
            // 0.8), with Y kept at 1.
            var newScale = target.decreasedAmount / 100f;
            var vector3  = new Vector3(newScale, 1, newScale);
            // Lerping from the current scale with a growing t eases toward the goal. The animation
            // ends only when X equals newScale exactly; it then snaps to the goal and disarms.
            target.transform.localScale = Vector3.Lerp(target.transform.localScale, vector3, lerpTime);

            // t grows by deltaTime / 128, about 0.00013 per frame at 60 fps, so early frames close
            // only a tiny fraction of the gap.
            lerpTime += Time.deltaTime / 128f;

            if (target.transform.localScale.x == newScale)
            {
                target.transform.localScale = new Vector3(newScale, 1, newScale);
                lerpTime                    = 0.0f;
                targetShrinking             = false;
            }
        }
    }


    /// <summary>
    /// Each call cuts decreasedAmount by 20 on the Target shared by the rings under it, restarts
    /// the Lerp and recomputes holeTooSmall. With tooSmallSize 40, the third call from 100 reaches
    /// 40 and sets it.
    /// </summary>
    public void ShrinkTarget()
    {
        target.decreasedAmount -= 20;
        lerpTime        =  0.0f;
        targetShrinking =  true;
        holeTooSmall    =  target.decreasedAmount <= target.tooSmallSize;
    }

    private void FindAndPlayTargetGlow()
    {
        if (ModeSelector.MatchType == MatchTypeSelected.Arcade)
        {
            if (ModeSelector.IsArcadeTargetGolfMode())
            {
                // Plays the first child under the parent that has a ParticleSystem and stops
                // there; if no child has one, nothing plays.
                foreach (Transform childTransform in transform.parent)
                {
                    if (childTransform.GetComponent<ParticleSystem>())
                    {
                        childTransform.GetComponent<ParticleSystem>().Play();
                        return;
                    }
                }
            }
            else if (ModeSelector.IsArcadeShrinkingHolesMode())
            {
                // Once the hole is too small, shrinking-holes hits no longer glow.
                if (holeTooSmall) return;
                foreach (Transform childTransform in transform.parent)
                {
                    if (childTransform.GetComponent<ParticleSystem>())
                    {
                        childTransform.GetComponent<ParticleSystem>().Play();
                        return;
                    }
                }
            }
            else if (ModeSelector.IsArcadeYardWideMode())
            {
                return;
            }
        }
        else if (ModeSelector.MatchType == MatchTypeSelected.Practice)
        {
            foreach (Transform childTransform in transform.parent)
            {
                if (childTransform.GetComponent<ParticleSystem>())
                {
                    childTransform.GetComponent<ParticleSystem>().Play();
                    return;
                }
            }
        }
    }
}
