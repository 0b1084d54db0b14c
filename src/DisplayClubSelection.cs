/*
 * Builds one button per club in ClubsInBag inside the ScrollRect's content. Each button's icon,
 * name and maximum average distance are filled in from the prefab's named children. Each button
 * reports its list index to OnClubClicked, which passes that index to the club manager and closes
 * the club select modal.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class DisplayClubSelection : MonoBehaviour
{
    public List<Club> ClubsInBag = new List<Club>();
    private ScrollRect scrollRect;
    private RectTransform Content;
    [SerializeField] private GameObject ClubDisplay;

    void Start()
    {
        scrollRect = GetComponent<ScrollRect>();
        Content = scrollRect.content;

        // clubID follows the order of ClubsInBag, so the third club in the list gets 2.
        int clubID = 0;
        foreach (Club Club in ClubsInBag)
        {
            GameObject NewClub = Instantiate(ClubDisplay) as GameObject;
            NewClub.transform.Find("ClubImage").GetComponent<Image>().sprite = Club.club_icon;
            NewClub.transform.Find("Panel").Find("ClubNameText").GetComponent<TextMeshProUGUI>().text = Club.DisplayName;
            NewClub.transform.Find("Panel").Find("ApproxDistText").GetComponent<TextMeshProUGUI>().text = Club.avgDistMax.ToString() + "m";


            NewClub.transform.SetParent(Content, true);
            Button btn = NewClub.GetComponent<Button>();

            int tempCID = clubID; // temp variable is needed to ensure the closure captures the right value
            btn.onClick.AddListener(() => OnClubClicked(tempCID));
            Content.GetComponent<RectTransform>();
            // Reparenting with worldPositionStays true keeps the world scale, which can change the
            // local scale, so it is reset to 1 here.
            NewClub.transform.localScale = new Vector2(1f, 1f);


            clubID++;
        }
    }

    void OnClubClicked(int clickedClub)
    { 
        GameController gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
        GameObject ClubSelectModal = gameController.GetClubManager().ClubSelectModal;
        Debug.Log(clickedClub); //get club num/id
        // The index is the club's position in ClubsInBag, as assigned in Start.
        gameController.GetClubManager().HardSetCurrentClub(clickedClub);
        ClubSelectModal.SetActive(false);
    }
}
