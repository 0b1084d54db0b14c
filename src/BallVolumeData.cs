/*
 * Holds three float multipliers for ball, board and pocket hits as an asset made from the
 * Pool/Data menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Pool/Data/BallVolumeData", fileName = "BallVolumeData")]
public class BallVolumeData : ScriptableObject
{
    public float HitBallMultiplier = 1.5f;
	public float HitBoardMultiplier = 1.5f;
	public float HitPocketMultiplier = 3f;
}
