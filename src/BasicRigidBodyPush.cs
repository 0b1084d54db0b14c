using UnityEngine;

public class BasicRigidBodyPush : MonoBehaviour {
    public LayerMask pushLayers;
    public bool canPush;

    /// <summary>
    /// The direction keeps only the horizontal part of the move, so its length is at most 1 and the
    /// impulse is at most strength.
    /// </summary>
    [Range(0.5f, 5f)] public float strength = 1.1f;

    private void OnControllerColliderHit(ControllerColliderHit hit) {
        // The CharacterController calls this when it hits a collider while moving.
        if (canPush) PushRigidBodies(hit);
    }

    private void PushRigidBodies(ControllerColliderHit hit) {
        // https://docs.unity3d.com/ScriptReference/CharacterController.OnControllerColliderHit.html
        Rigidbody body = hit.collider.attachedRigidbody;

        // no rigidbody
        if (body == null || body.isKinematic)
            return;

        // Only push objects on the selected layers
        int bodyLayerMask = 1 << body.gameObject.layer;
        // Example: layer 3 gives mask 8, and the body is pushed only if bit 8 is set in
        // pushLayers.
        if ((bodyLayerMask & pushLayers.value) == 0)
            return;

        // We dont want to push objects below us
        if (hit.moveDirection.y < -0.3f)
            return;

        // Set Push Direction
        Vector3 pushDir = new Vector3(hit.moveDirection.x, 0f, hit.moveDirection.z);

        // If you know how fast your character is trying to move then you can also multiply the push velocity by that.
        body.AddForce(pushDir * strength, ForceMode.Impulse);
    }
}
