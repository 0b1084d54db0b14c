/*
 * An empty panel type that adds nothing to the base panel behaviour.
 */
using UnityEngine;

namespace PoolGame.UI.Home
{
    public class TournamentWaitPanel : HomeMenuPanel
    {

    }
}
