/*
 * Holds inspector-assigned references for other scripts: the cue's transform chain, a camera aim
 * point, two cue check components and the player position. Its Start does nothing.
 */
using BallPool;
using UnityEngine;

public class SetPlayer : MonoBehaviour
{
    public Transform cuePivot;
    public Transform cueHolder;
    public Transform cueVertical;
    public Transform cueDisplacement;
    public Transform cueSlider;
    public Transform AfterShotCameraAim;

    [SerializeField] public cueCheck CueCheck;

    [SerializeField] public cueCheck CueRadiusCheck;

    public PoolPlayerPosition poolPlayerPos;

    void Start()
    {
    }
}
