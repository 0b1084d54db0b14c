/*
 * Drives a pull-back handle that the player drags downward to charge a shot. Pointer events switch
 * dragging on and off. While dragging, Update moves the handle with the pointer, derives PullForce
 * from how far it sits below its start, and FixedUpdate calls StretchCue on the shot controller.
 * After TakeShot and release, the handle eases back to its start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BallPool;

public class DragCue : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    private bool dragging = false, Shoot = false;

    public float PullFowardForce;
    private Vector2 offset;
    public Vector2 StartPos, currentPos;
    public float PullForce;
    public ShotController control;

    void Awake() {
        StartPos = transform.position;
    }
    void Update() {
        currentPos = transform.position;
        if (IsDragging()) {
            float offsetY = Input.mousePosition.y - offset.y;
            // Uses the position from before this frame's move, so PullForce lags one frame. A
            // handle 100 units below StartPos gives 0.5.
            PullForce = (StartPos.y - currentPos.y) / 200.0f;
            Vector3 pos = transform.position;
            // Keeps the handle between -200 and its start, so it can never be pushed above where
            // it began.
            pos.y = Mathf.Clamp(offsetY, -200, StartPos.y);
            transform.position = pos;
        }

        if (!IsDragging() && Shoot) {
            // Shoot stays set until y equals StartPos.y exactly; ResetPos snaps there directly.
            if (transform.position.y != StartPos.y) {
                transform.position = Vector2.Lerp(transform.position, StartPos, PullFowardForce * Time.deltaTime);
            }
            else {
                Shoot = false;
            }
        }

    }

    private void FixedUpdate() {
        if (IsDragging()) {
            control.StretchCue();
        }
    }
    private bool IsDragging() {
        if (dragging) {
            return true;
        }
        return false;
    }

    public void TakeShot() { Shoot = true; }

    public void ResetPos() {
        PullForce = 0;
        transform.position = StartPos;
    }

    public void OnPointerDown(PointerEventData eventData) {
        dragging = true;
        // Stores the pointer's distance from the handle, so the grab point stays under the pointer
        // during the drag.
        offset = eventData.position - new Vector2(0, transform.position.y);
    }

    public void OnPointerUp(PointerEventData eventData) {
        dragging = false;
    }
}
