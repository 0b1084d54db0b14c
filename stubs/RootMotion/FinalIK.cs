// Stand-in for RootMotion's Final IK (full-body IK, interaction system, look-at IK): keeps weights and started interactions; no posing.
using System.Collections.Generic;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public enum FullBodyBipedEffector { Body, LeftShoulder, RightShoulder, LeftThigh, RightThigh, LeftHand, RightHand, LeftFoot, RightFoot }

    public class FullBodyBipedIK : MonoBehaviour { }

    /// <summary>An object the character can interact with.</summary>
    public class InteractionObject : MonoBehaviour { }

    /// <summary>Runs interactions: each effector reaches for an interaction object. With no animation here an
    /// interaction ends as it starts, so none is ever paused; the last object per effector is kept.</summary>
    public class InteractionSystem : MonoBehaviour
    {
        public readonly Dictionary<FullBodyBipedEffector, InteractionObject> Interactions = new Dictionary<FullBodyBipedEffector, InteractionObject>();

        public bool StartInteraction(FullBodyBipedEffector effector, InteractionObject interactionObject, bool interrupt)
        {
            if (interactionObject == null) return false;
            Interactions[effector] = interactionObject;
            return true;
        }

        public bool IsPaused() => false;
        public void ResumeAll() { }
    }

    /// <summary>Turns the head toward a point, by a weight.</summary>
    public class LookAtIK : MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }

    public class IKSolverLookAt
    {
        public float IKPositionWeight;
        public void SetLookAtWeight(float weight) => IKPositionWeight = Mathf.Clamp01(weight);
    }
}
