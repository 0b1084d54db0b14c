/*
 * Turns a pointer drag on this element into an aim rotation and a matching turn of the player
 * avatar. Pointer down and up toggle _dragging; while it is set, Update points this transform from
 * its position toward the mouse, limits the angle, and yaws the avatar holder by at most 15
 * degrees either way from PlayerAvatarOriginalY. Changes in the holder's rotation drive the
 * foot-shuffle animator bools, which are cleared once the rotation holds still for over half a
 * second or the drag ends. Reset returns both to zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotationHandlerControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private float PlayerAvatarOriginalY;

    [SerializeField] private Transform BallTransform;

    [SerializeField] private Transform PlayerAvatarHolderTransform;

    [SerializeField] private Transform AimPoint;

    bool _dragging = false;

    [SerializeField] private Animator playerAnimator;

    private float timer = 0f;
    private float prevDirection;

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData data)
    {
        _dragging = true;
    }

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData data)
    {
        _dragging = false;
    }
    // Update is called once per frame
    void Update()
    {

        if (_dragging)
        {
            Vector3 diff = Input.mousePosition - transform.position;

            // Atan2 gives -180 to 180, so adding 180 yields 0 to 360; a mouse directly to the
            // right of the element gives 0 + 180 = 180, which the next step then moves to 270.
            float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg +180f;

            // Only 0 to 90 and 270 to 360 are kept: angles between 90 and 180 snap to 90, and
            // those from 180 up to 270 snap to 270.
            if(angle > 90f && angle < 180f)
            {
                angle = 90f;
            } else if (angle >= 180f && angle < 270f)
            {
                angle = 270f;
            }
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            // Angles above 90 become negative (300 becomes -60) and are then scaled by 30/180, so
            // 60 gives +10 and 300 gives -10 degrees of yaw added to PlayerAvatarOriginalY.
            PlayerAvatarHolderTransform.localEulerAngles = new Vector3(PlayerAvatarHolderTransform.localEulerAngles.x,PlayerAvatarOriginalY + (float)((angle <= 90 ? angle : -(360f - angle)) / 180d * 30d) ,PlayerAvatarHolderTransform.localEulerAngles.x);
            // rotation.y is a quaternion component, compared for exact equality with the value
            // stored on the last frame it changed.
            if (PlayerAvatarHolderTransform.rotation.y == prevDirection)
            {
                timer = timer + Time.deltaTime;
                if (timer > 0.5f)
                {
                    playerAnimator.SetBool("FootShuffleRight", false);
                    playerAnimator.SetBool("FootShuffleLeft", false);
                    timer = 0;
                }
                return;
            }
            timer = 0;
            ShuffleAnimationUpdate(PlayerAvatarHolderTransform.rotation.y);
            prevDirection = PlayerAvatarHolderTransform.rotation.y;
            return;
        }

        playerAnimator.SetBool("FootShuffleRight", false);
        playerAnimator.SetBool("FootShuffleLeft", false);
    }

    /// <summary>
    /// A falling rotation.y sets the right shuffle and any other change sets the left; it must run
    /// before Update overwrites prevDirection with the new value.
    /// </summary>
    private void ShuffleAnimationUpdate(float direction)
    {
        if (direction < prevDirection)
        {
            playerAnimator.SetBool("FootShuffleRight", true);
            playerAnimator.SetBool("FootShuffleLeft", false);
            return;
        }

        playerAnimator.SetBool("FootShuffleRight", false);
        playerAnimator.SetBool("FootShuffleLeft", true);
    }

    public void Reset()
    {
        // An angle of 0 gives zero yaw offset, so the avatar returns to PlayerAvatarOriginalY.
        float angle = 0f;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        PlayerAvatarHolderTransform.localEulerAngles = new Vector3(PlayerAvatarHolderTransform.localEulerAngles.x, PlayerAvatarOriginalY + (float)((angle <= 90 ? angle : -(360f - angle)) / 180.0 * 30.0), PlayerAvatarHolderTransform.localEulerAngles.x);
        // Outside TargetGolfMain the Aim System/Aim Line child is looked up by path under the
        // avatar holder, so that child with an AimLine component must exist in every other scene
        // using this.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "TargetGolfMain")
        {
            PlayerAvatarHolderTransform.Find("Aim System/Aim Line").GetComponent<AimLine>().ResetAimLine();
        }
    }
}
