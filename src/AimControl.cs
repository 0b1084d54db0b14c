/*
 * Turns the player avatar holder about its Y axis from a UI slider, as an offset from the angle
 * captured in Awake. It resets the ball's rotation, and in arcade par 3 mode also resets the aim
 * line.
 */
using UnityEngine;
using UnityEngine.UI;

public class AimControl : MonoBehaviour{
    [SerializeField] private Transform BallTransform;
    [SerializeField] private Transform PlayerAvatarHolderTransform;
    [SerializeField] private Transform AimPoint;
    [SerializeField] private Transform Pointer;
    private BallData BallSettings;
    private float PlayerAvatarOriginalY;

    private void Awake()
    {
        PlayerAvatarOriginalY = PlayerAvatarHolderTransform.localEulerAngles.y;
        BallSettings = BallTransform.gameObject.GetComponent<BallData>();
    }

    public void Aim()
    {
        // The slider value is scaled by 75 degrees, so 0.5 adds 37.5 degrees to the original Y
        // angle while X and Z stay as they are.
        float YValue = GetComponent<Slider>().value * 75;

        PlayerAvatarHolderTransform.localEulerAngles = new Vector3(PlayerAvatarHolderTransform.localEulerAngles.x, PlayerAvatarOriginalY + YValue, PlayerAvatarHolderTransform.localEulerAngles.z);
    }

    public void ResetAim()
    {
        BallTransform.localEulerAngles = Vector3.zero;
        if (ModeSelector.IsArcadePar3Mode()) {
            PlayerAvatarHolderTransform.Find("Aim System").Find("Aim Line").GetComponent<AimLine>().ResetAimLine();
        }
    }
}
