/*
 * Fills one tournament lobby row from a TournamentUserData. The position number, name, level and
 * cue name are set immediately, and the cue and card sprites come from NFTImageChecker by name.
 * The user's photo is fetched by a coroutine on this component and set on the image when its
 * callback runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentLobbyUser : MonoBehaviour
{
    [Header("UI Comps")]
    [SerializeField] private TextMeshProUGUI indexText;
    [SerializeField] private RawImage userImage;
    [SerializeField] private TextMeshProUGUI usernameText;
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private TextMeshProUGUI cueNameText;
    [SerializeField] private Image cueImage;
    [SerializeField] private Image cardImage;
    public void SetUser(TournamentUserData userData, int index) {
        indexText.text = index.ToString();
        StartCoroutine(DatabaseManager.instance.GetPhotos(userData.UserID, ".jpeg", (texture) => { userImage.texture = texture; }));
        usernameText.text = userData.UserName;
        levelText.text = userData.UserLevel.ToString();
        cueNameText.text = userData.UserCueName;
        cueImage.sprite = NFTImageChecker.Instance.GetCueImage(userData.UserCueName);
        cardImage.sprite =  NFTImageChecker.Instance.GetCardImage(userData.UserCardName);
    }
}
