/*
 * Subclasses LauncherTrigger and adds empty OnEnable and OnDisable handlers.
 */
using UnityEngine;

public class TournamentLauncherTrigger : LauncherTrigger
{
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

}
