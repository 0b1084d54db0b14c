/*
 * Keeps one club from the list in the current avatar's hand. OnSelectClub hides every club and
 * parks it under ClubHolderTransform, then activates the chosen club and moves it to the hand at
 * currentPlayerAvatarNo. SetupCharacter moves whatever the old hand held back to the holder and
 * gives the active club to the new avatar's hand.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarClubSelector : MonoBehaviour
{
    [SerializeField] private List<GameObject> clubs = new List<GameObject>();
    [SerializeField] private List<Vector3> StancePos = new List<Vector3>();
    public int currentPlayerAvatarNo;
    public int ActiveClubNo;

    public Transform ClubHolderTransform;

    
    [SerializeField]private List<Transform> ClubInHandTransforms = new List<Transform>();
    
    public void OnSelectClub(int clubNo)
    {
        foreach (GameObject obj in clubs)
        {
            // With false, each club keeps its local position and rotation, so a club takes the
            // same offsets under whichever parent it joins.
            obj.transform.SetParent(ClubHolderTransform, false);
            obj.SetActive(false);
        }
        
        clubs[clubNo].SetActive(true);
        clubs[clubNo].transform.SetParent(ClubInHandTransforms[currentPlayerAvatarNo], false);
        ActiveClubNo = clubNo;

    }

    public void SetupCharacter(int charNo)
    {
        if (ClubInHandTransforms[currentPlayerAvatarNo].childCount > 0)
        {
            // The loop counts down because reparenting removes a child and shifts the indexes of
            // those after it.
            for (int i = ClubInHandTransforms[currentPlayerAvatarNo].childCount - 1; i >= 0; i--)
            {
                ClubInHandTransforms[currentPlayerAvatarNo].GetChild(i).SetParent( ClubHolderTransform, false );                
                
            }
        }
        currentPlayerAvatarNo = charNo;
        
        // The club is reparented but not activated here; it keeps the active state OnSelectClub
        // gave it.
        clubs[ActiveClubNo].transform.SetParent(ClubInHandTransforms[currentPlayerAvatarNo], false);
        
    }

   
}
