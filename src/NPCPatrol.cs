/*
 * Drives an NPC's animator and NavMesh agent according to its type. Joggers loop through their
 * route points without stopping. Golfers, karters and wanderers play an idle animation at each
 * point before walking on. Both sitting types only fire a one-off animation trigger. Route lists
 * come from the NPCManager on the parent object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NPCPatrol : MonoBehaviour
{
    /// <summary>
    /// Advanced before use, so with two or more points the first destination is index 1.
    /// </summary>
    int destPoint = 0;
    NavMeshAgent agent;

    Animator animator;

    public NPCType _NPCType;
    public float idleWaitTime;

    NPCManager _NPCManager;

    public enum NPCType
    {
        Jogger,
        Golfer,
        Karter,
        Wanderer,
        Sitting,
        SittingTalking
    }

    /// <summary>
    /// Update keeps seeing the agent near its point during a pause, so this flag stops a new pause
    /// coroutine from starting every frame.
    /// </summary>
    bool isIdle = false;

    // Use this for initialization
    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        _NPCManager = transform.parent.GetComponent<NPCManager>();
        animator = this.gameObject.GetComponent<Animator>();

        switch (_NPCType)
        {
            case NPCType.Jogger:

                animator.SetTrigger("Running");
                GotoNextPoint();
                break;
            case NPCType.Golfer:
            case NPCType.Karter:            
            case NPCType.Wanderer:
                StartCoroutine(IdleWaitDelay());
                break;
            case NPCType.Sitting:
                StartAnimation("Sitting");
                break;
            case NPCType.SittingTalking:
                StartAnimation("Sitting Talking");
                break;
        }

        // A zero wait left in the inspector becomes 3 seconds for later pauses.
        if (idleWaitTime == 0f)
            idleWaitTime = 3f;
    }

    List<Transform> GetCurrentPointList()
    {
        List<Transform> points = null;

        switch (_NPCType)
        {
            case NPCType.Jogger:
                points = _NPCManager.joggerPoints;
                break;
            case NPCType.Golfer:
                points = _NPCManager.golferPoints;
                break;
            case NPCType.Karter:
                points = _NPCManager.karterPoints;
                break;
            case NPCType.Wanderer:
                points = _NPCManager.wandererPoints;
                break;
        }

        return points;
    }

    /// <summary>
    /// Only patrol types may call this, because sitting types get a null list. With 3 points,
    /// destPoint goes from 0 to 1, and from 2 to 3, which wraps to 0. An empty list leaves the
    /// agent where it is.
    /// </summary>
    void GotoNextPoint()
    {
        // Returns if no points have been set up
        if (GetCurrentPointList().Count == 0)
            return;

        // Set the agent to go to the currently selected destination.

        destPoint++;

        // Choose the next point in the array as the destination,
        // cycling to the start if necessary.
        if (destPoint >= GetCurrentPointList().Count)
            destPoint = 0;
        agent.destination = GetCurrentPointList()[destPoint].position;

    }


    void Update()
    {
        if (agent == null)
            return;

        // Choose the next destination point when the agent gets
        // close to the current one.
        if (!agent.pathPending && agent.remainingDistance < 0.5f)
        {
            switch (_NPCType)
            {
                case NPCType.Jogger:
                    GotoNextPoint();
                    break;
                case NPCType.Golfer:
                case NPCType.Karter:                
                case NPCType.Wanderer:
                    StartCoroutine(IdleWaitDelay());
                    break;
            }
        }
    }

    IEnumerator IdleWaitDelay()
    {
        if (isIdle)
        {
            yield break;
        }

        isIdle = true;

        animator.SetTrigger("Idle");

        yield return new WaitForSeconds(idleWaitTime);

        animator.SetTrigger("Walking");

        // isIdle is cleared only after the new destination is set, so the next frames see a
        // pending or distant path instead of starting another pause.
        GotoNextPoint();
        isIdle = false;
    }

    void StartAnimation(string anim)
    {
        animator.SetTrigger(anim);
    }

    int GetRandomPoint()
    {
        return Random.Range(0, GetCurrentPointList().Count);
    }

}
