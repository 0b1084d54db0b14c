/*
 * Half a second after the object is enabled, moves the assigned camera to (0, 0, -10) with zero
 * rotation, unless the camera is gone.
 */
using System.Threading.Tasks;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    [SerializeField] private Camera MainCam;

    private void OnEnable()
    {
        SetCamPos();
    }

    private async void SetCamPos()
    {
        await Task.Delay(500);
        if (MainCam == null) return;

        MainCam.transform.position = new Vector3(0, 0, -10);
        MainCam.transform.eulerAngles = Vector3.zero;
    }
}
