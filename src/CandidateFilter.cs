/*
 * Narrows a box-projected decal's receiving colliders to those whose GameObject equals
 * ExclusiveReceiver. Start subscribes to the projector's candidates-processed event, and the
 * handler prunes the list it is handed.
 */
using System.Collections.Generic;
using ch.sycoforge.Decal;
using ch.sycoforge.Decal.Projectors;
using UnityEngine;

/// <summary>
/// Filters Box projector candidates that only belong to a specific receiver.
/// </summary>
[RequireComponent(typeof(EasyDecal))]
public class CandidateFilter : MonoBehaviour {
    public GameObject ExclusiveReceiver;

    private EasyDecal decal;

    private void Start() {
        decal = GetComponent<EasyDecal>();
        ch.sycoforge.Decal.Projectors.Projector p = decal.Projector;
        if (p != null && p is BoxProjector) {
            ((BoxProjector)p).OnCandidatesProcessed += bp_OnCandidatesProcessed;
        }
    }

    private void bp_OnCandidatesProcessed(List<Collider> colliders) {
        List<Collider> discard = new List<Collider>();
        foreach (Collider c in colliders) {
            if (!c.gameObject.Equals(ExclusiveReceiver))
                discard.Add(c);
        }

        // Removal happens in a second pass because removing from the list while a foreach walks it
        // would throw.
        foreach (Collider c in discard)
            colliders.Remove(c);
    }
}
