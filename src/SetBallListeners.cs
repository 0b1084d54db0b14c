/*
 * When enabled, finds its PhotonView if none is assigned and tells the PhysicsManager to set up
 * online listeners. Each frame in an online match, it takes ownership of the view for the local
 * player while this client holds network control.
 */
using BallPool;
using BallPool.Mechanics;
using Photon.Pun;
using UnityEngine;

public class SetBallListeners : MonoBehaviour
{
    public PhotonView photonView;

    private void OnEnable()
    {
        if (photonView == null)
        {
            photonView = GetComponent<PhotonView>();
        }

        FindObjectOfType<PhysicsManager>().SetOnlineListeners();
    }

    private void Update()
    {
        if (ModeSelector.MatchType == MatchTypeSelected.online && photonView.Owner.ActorNumber != PhotonNetwork.LocalPlayer.ActorNumber &&
            BallPoolGameLogic.controlInNetwork)
        {
            photonView.TransferOwnership(PhotonNetwork.LocalPlayer.ActorNumber);
        }
    }
}
