/*
 * Each frame, while this client holds network control or the match is not online, checks whether
 * the current player's cue holder lies inside a collider's bounds. It mirrors the result into that
 * player's CueOverTable flag.
 */
using BallPool;
using UnityEngine;

public class TableRadius : MonoBehaviour
{
    [SerializeField] ShotController s;
    [SerializeField] Collider m_Collider;
    [SerializeField] bool CueWithinTable;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (BallPoolGameLogic.controlInNetwork || ModeSelector.MatchType != MatchTypeSelected.online)
        {
            if (s != null && s.CurrentPlayerController != null)
            {
                // Bounds is the collider's axis-aligned box, so points in its corners outside the
                // actual shape still count as inside.
                if (m_Collider.bounds.Contains(s.CurrentPlayerController.cueHolder.position))
                {
                    // CueWithinTable remembers the last state, so the flag is written only when it
                    // changes. Entering the box sets it true once, not every frame.
                    if (!CueWithinTable)
                    {
                        CueWithinTable = true;
                        s.CurrentPlayerController.poolPlayerPos.CueOverTable = true;
                    }
                }
                else
                {
                    if (CueWithinTable)
                    {
                        CueWithinTable = false;
                        s.CurrentPlayerController.poolPlayerPos.CueOverTable = false;
                    }
                }
            }
        }
    }
}
