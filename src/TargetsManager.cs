/*
 * Owns four groups of golf targets, switches them on and off, and drives per-round target effects.
 * Start tags the target golf, shrinking hole and practice groups so their objects and scoring
 * colliders carry the "Target" tag and the right layers. Each enable method turns on one group,
 * while DisableAllTargets turns off all four. Shrinking holes are driven by each hole's
 * InTheMoneyCollider targetHit flag, which ShrinkTargetsThatNeedShrinking reads and
 * ResetTargetsHit clears. StopAllTargetsGlowing stops particle effects two seconds later, choosing
 * targets by the current mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetsManager : MonoBehaviour
{
    /// <summary>
    /// Group roots; their direct children are single targets whose parts are looked up below by
    /// child name.
    /// </summary>
    public GameObject practiceTargets;
    public GameObject targetGolfTargets;
    public GameObject shrinkingHoleTargets;
    public GameObject yardWideTargets;

    void Start()
    {
        SetAllTargetTags();
    }

    public void EnablePracticeTargets()
    {
        practiceTargets.SetActive(true);
    }

    public void EnableTargetGolfTargets()
    {
        targetGolfTargets.SetActive(true);
    }

    public void EnableShrinkingHoleTargets()
    {
        shrinkingHoleTargets.SetActive(true);
    }

    public void EnableYardWideTargets()
    {
        yardWideTargets.SetActive(true);
    }

    public void DisableAllTargets()
    {
        // The enable methods never turn other groups off, so several can be active at once unless
        // this runs first.
        practiceTargets.SetActive(false);
        targetGolfTargets.SetActive(false);
        shrinkingHoleTargets.SetActive(false);
        yardWideTargets.SetActive(false);
    }

    public void ShrinkTargetsThatNeedShrinking()
    {
        foreach (Transform child in shrinkingHoleTargets.transform)
        {
            // Each hole needs a CenterRing/InTheMoneyCollider path with that component, or Find
            // returns null and this throws; only holes whose targetHit is set shrink.
            if(child.Find("CenterRing").Find("InTheMoneyCollider").GetComponent<InTheMoneyCollider>().targetHit)
                child.Find("CenterRing").Find("InTheMoneyCollider").GetComponent<InTheMoneyCollider>().ShrinkTarget();
        }
    }

    public void ResetTargetsHit()
    {
        foreach (Transform child in shrinkingHoleTargets.transform)
        {
            // Clears every hole's hit flag; calling this before ShrinkTargetsThatNeedShrinking
            // leaves nothing to shrink.
            child.Find("CenterRing").Find("InTheMoneyCollider").GetComponent<InTheMoneyCollider>().targetHit = false;
        }
    }

    public void StopAllTargetsGlowing()
    {
        // Returns at once and the glows stop after the coroutine's delay; disabling or destroying
        // this object during the wait cancels the coroutine.
        StartCoroutine(StopAllTargetGlows());
    }
    private IEnumerator StopAllTargetGlows()
    {
        // WaitForSeconds counts scaled time, so with a time scale of 0 the glows keep running.
        yield return new WaitForSeconds(2f);

        if(ModeSelector.MatchType == MatchTypeSelected.Arcade)
        {
        if (ModeSelector.IsArcadeTargetGolfMode())
        {
            // In target golf, every particle system directly under ring1–ring4 and CenterRing of
            // each target stops; each of those children must exist, since iterating a null
            // Transform throws.
            foreach (Transform child in targetGolfTargets.transform)
            {
                foreach (Transform ring1Child in child.Find("ring1"))
                {
                    if (ring1Child.GetComponent<ParticleSystem>())
                        ring1Child.GetComponent<ParticleSystem>().Stop();
                }
                foreach (Transform ring2Child in child.Find("ring2"))
                {
                    if (ring2Child.GetComponent<ParticleSystem>())
                        ring2Child.GetComponent<ParticleSystem>().Stop();
                }
                foreach (Transform ring3Child in child.Find("ring3"))
                {
                    if (ring3Child.GetComponent<ParticleSystem>())
                        ring3Child.GetComponent<ParticleSystem>().Stop();
                }
                foreach (Transform ring4Child in child.Find("ring4"))
                {
                    if (ring4Child.GetComponent<ParticleSystem>())
                        ring4Child.GetComponent<ParticleSystem>().Stop();
                }
                foreach (Transform centerRingChild in child.Find("CenterRing"))
                {
                    if (centerRingChild.GetComponent<ParticleSystem>())
                        centerRingChild.GetComponent<ParticleSystem>().Stop();
                }
            }
        }
         else if(ModeSelector.IsArcadeShrinkingHolesMode())
        {
            foreach (Transform child in shrinkingHoleTargets.transform)
            {
                // Holes flagged holeTooSmall keep their CenterRing/Glow running; only the others
                // stop.
                if (!child.Find("CenterRing").Find("InTheMoneyCollider").GetComponent<InTheMoneyCollider>().holeTooSmall)
                {
                    if (child.Find("CenterRing").Find("Glow").GetComponent<ParticleSystem>())
                        child.Find("CenterRing").Find("Glow").GetComponent<ParticleSystem>().Stop();
                }
            }
        }
        else if(ModeSelector.IsArcadeYardWideMode())
        {

            }
        }
        else if(ModeSelector.MatchType == MatchTypeSelected.Practice)
        {
            // Practice runs the same ring walk on practiceTargets; match types other than Arcade
            // and Practice stop nothing.
            foreach (Transform child in practiceTargets.transform)
            {
                foreach (Transform ring1Child in child.Find("ring1"))
                {
                    if (ring1Child.GetComponent<ParticleSystem>())
                        ring1Child.GetComponent<ParticleSystem>().Stop();
                }
                foreach (Transform ring2Child in child.Find("ring2"))
                {
                    if (ring2Child.GetComponent<ParticleSystem>())
                        ring2Child.GetComponent<ParticleSystem>().Stop();
                }
                foreach (Transform ring3Child in child.Find("ring3"))
                {
                    if (ring3Child.GetComponent<ParticleSystem>())
                        ring3Child.GetComponent<ParticleSystem>().Stop();
                }
                foreach (Transform ring4Child in child.Find("ring4"))
                {
                    if (ring4Child.GetComponent<ParticleSystem>())
                        ring4Child.GetComponent<ParticleSystem>().Stop();
                }
                foreach (Transform centerRingChild in child.Find("CenterRing"))
                {
                    if (centerRingChild.GetComponent<ParticleSystem>())
                        centerRingChild.GetComponent<ParticleSystem>().Stop();
                }
            }
        }
    }

    private void SetAllTargetTags()
    {
        // Tags the target golf, shrinking hole and practice groups alike, leaving yardWideTargets
        // untouched. The "Target" tag and the InTheMoney and Mask layers must exist in the project
        // settings, since NameToLayer returns -1 for an unknown layer.
        foreach (Transform targetParent in targetGolfTargets.transform)
        {
            targetParent.gameObject.tag = "Target";
            foreach (Transform child in targetParent)
            {
                // This name check is case-sensitive, unlike the lower-cased ring and collider
                // checks: a child named "target_1" is tagged, but "Target_1" is not.
                if (child.name.Contains("target"))
                    child.tag = "Target";

                if (child.name.ToLower().Contains("ring"))
                {
                    // Only direct children of ring objects are searched, so a collider nested
                    // deeper is not tagged.
                    foreach (Transform ring in child)
                    {
                        if (ring.name.ToLower() == "inthemoneycollider")
                        {
                            ring.gameObject.tag = "Target";
                            ring.gameObject.layer = LayerMask.NameToLayer("InTheMoney");
                        }
                    }
                }
            }
            // Every target needs a TargetMask child with at least one child of its own; if either
            // is missing this throws, and the remaining targets go untagged.
            targetParent.transform.Find("TargetMask").gameObject.layer = LayerMask.NameToLayer("Mask");
            targetParent.transform.Find("TargetMask").GetChild(0).gameObject.layer = LayerMask.NameToLayer("Mask");
        }
        foreach (Transform targetParent in shrinkingHoleTargets.transform)
        {
            // Same pass as above, for the shrinking holes.
            targetParent.gameObject.tag = "Target";
            foreach (Transform child in targetParent)
            {
                if (child.name.Contains("target"))
                    child.tag = "Target";

                if (child.name.ToLower().Contains("ring"))
                {
                    foreach (Transform ring in child)
                    {
                        if (ring.name.ToLower() == "inthemoneycollider")
                        {
                            ring.gameObject.tag = "Target";
                            ring.gameObject.layer = LayerMask.NameToLayer("InTheMoney");
                        }
                    }
                }
            }
            targetParent.transform.Find("TargetMask").gameObject.layer = LayerMask.NameToLayer("Mask");
            targetParent.transform.Find("TargetMask").GetChild(0).gameObject.layer = LayerMask.NameToLayer("Mask");
        }
        foreach (Transform targetParent in practiceTargets.transform)
        {
            // Same pass again, for the practice targets.
            targetParent.gameObject.tag = "Target";
            foreach (Transform child in targetParent)
            {
                if (child.name.Contains("target"))
                    child.tag = "Target";

                if (child.name.ToLower().Contains("ring"))
                {
                    foreach (Transform ring in child)
                    {
                        if (ring.name.ToLower() == "inthemoneycollider")
                        {
                            ring.gameObject.tag = "Target";
                            ring.gameObject.layer = LayerMask.NameToLayer("InTheMoney");
                        }
                    }
                }
            }
            targetParent.transform.Find("TargetMask").gameObject.layer = LayerMask.NameToLayer("Mask");
            targetParent.transform.Find("TargetMask").GetChild(0).gameObject.layer = LayerMask.NameToLayer("Mask");
        }
    }
}
