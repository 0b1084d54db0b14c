/*
 * Holds the player's club set and applies a chosen club. Init finds the game controller and avatar
 * manager and picks the hand transform from the avatar's gender. HardSetCurrentClub looks the club
 * up in DisplayClubSelection's bag and shows and places its model through OnSelectClub. It then
 * passes the club's avgDistMax to the power slider, the three-click manager, the aim line length
 * and both charge speeds, and updates the club button's icon, name and distance. OnSelectClub also
 * decides from the club index whether the ball is teed.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClubManager : MonoBehaviour
{
    // Set custom player prefab in inspector or use GameController's playerPrefab
    [SerializeField] private GameObject player;

    // Club Selection Reference and Start Button
    public GameObject ClubSelection;
    public GameObject ClubSelectModal;
    public GameObject ClubSelectButton; 

    public int ActiveClubNo;
    public Club currentClub;
    public GameObject aimLine;

    public List<GameObject> clubs = new List<GameObject>();
    [SerializeField] private List<Vector3> StancePos = new List<Vector3>();
    public Transform ClubHolderTransform;

    public Transform ClubInHandTransformMale;
    public Transform ClubInHandTransformFemale;
    public Transform ActiveClubInHandTransform;
    
    [SerializeField] private Slider powerSlider;
    [SerializeField] private Slider threeClickPowerSlider;
    
    private GameController gameController;
    private AvatarManager avatarManager;

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    private void Init()
    {
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
        avatarManager = GameObject.Find("Avatar Manager").GetComponent<AvatarManager>();
        try
        {
            // Any gender other than "Male" selects the female hand; the male hand is also used
            // when reading the gender throws.
            if (avatarManager.CurrentAvatarData["gender"].ToString() == "Male")
            {
                ActiveClubInHandTransform = ClubInHandTransformMale;                
            }
            else
            {
                ActiveClubInHandTransform = ClubInHandTransformFemale;
            }
        }
        catch (Exception)
        {
            ActiveClubInHandTransform = ClubInHandTransformMale;
        }
    }

    public void SetCurrentClub()
    {
    }

    public void HardSetCurrentClub(int club)
    {
        // HardSetCurrentClub can run before Start, so Init is called on demand when the controller
        // is not yet found.
        if (gameController == null)
        {
            Init();
        }
        // The same index is used for ClubsInBag and for the clubs list, so the two must be in the
        // same order.
        currentClub = ClubSelection.GetComponent<DisplayClubSelection>().ClubsInBag[club];
        Debug.Log("before");
        OnSelectClub(club);
        Debug.Log(club);

        // For example, avgDistMax 200 sets the slider and three-click maximum to 200 and the aim
        // line length to 200 (outside par-3 mode), and gives both charge speeds 100.
        powerSlider.maxValue = currentClub.avgDistMax;
        gameController.GetThreeClickManager().maxPowerValue = currentClub.avgDistMax;
        aimLine.GetComponent<AimLine>().SetLength(currentClub.avgDistMax);
        gameController.GetSwingManager().powerChargeSpeed = currentClub.avgDistMax / 2;
        gameController.GetThreeClickManager().powerChargeSpeed = currentClub.avgDistMax / 2;

        ClubSelectButton.transform.Find("ClubImage").GetComponent<Image>().sprite = currentClub.club_icon;
        ClubSelectButton.transform.Find("ClubName").GetComponent<TextMeshProUGUI>().text = currentClub.DisplayName;
        ClubSelectButton.transform.Find("ClubDistance").GetComponent<TextMeshProUGUI>().text = currentClub.avgDistMax.ToString() + "m";
    }

    public void OnSelectClub(int clubNo)
    {
        foreach (GameObject obj in clubs)
        {
            // SetParent without a second argument keeps each club's world position.
            obj.transform.SetParent(ClubHolderTransform);
            obj.SetActive(false);
        }

        // Indexes 3 to 12 inclusive play without a tee, and every other index is teed; for
        // example, index 2 is teed and index 3 is not.
        if (clubNo >= 3 && clubNo <= 12)
        {
            gameController.GetTeeUpManager().SetShouldTee(false);
        }
        else
        {
            gameController.GetTeeUpManager().SetShouldTee(true);
        }

        // Check shouldTee attributes of club and handle ball related stuff.
        gameController.GetTeeUpManager().ResetBallAndCheckTee();

        clubs[clubNo].SetActive(true);
        SetClubToPosition(clubNo);
        ActiveClubNo = clubNo;
    }

    public void SetClubToPosition(int clubNo)
    {

        // World position is kept on reparenting, so the two lines below overwrite the local pose.
        clubs[clubNo].transform.SetParent(ActiveClubInHandTransform);
        // Every club gets this same local offset and rotation in the hand.
        clubs[clubNo].transform.localPosition = new Vector3(-0.00031f, -0.00104f, -0.01304f);
        clubs[clubNo].transform.localEulerAngles = new Vector3(89.436f, -23.788f, -23.978f);
    }

    public void SetupCharacter(int charNo) // For multilayer flow
    {

    }
}
