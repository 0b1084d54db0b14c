/*
 * Logs "pressed" to the console each time the object receives a mouse-down; Start is empty.
 */
using Photon.Pun.Simple;
using UnityEngine;

public class BallClicker : MonoBehaviour
{
    private void Start()
    {
    }
    public void OnMouseDown()
    {
        Debug.Log("pressed");
    }
}
