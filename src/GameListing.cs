/*
 * Fills one game's listing card from a GameInstallationData. CreateListing copies the name into
 * the title text and GameName, picks GameIndex by substring match, and fills the description and
 * features texts when those are assigned. AddMainImage sets the card's image separately.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameListing : MonoBehaviour {
    [field: SerializeField]
    public string GameName { get; private set; }

    [SerializeField]
    TMP_Text GameTitleText;
    [SerializeField]
    TMP_Text GameFeaturesText;
    [SerializeField]
    RawImage GameImage;

    [SerializeField]
    Text GameDescriptionText;

    public int GameIndex;
    public int SceneIndex;

    public GameObject GameInfoPanel;

    public void CreateListing(GameInstallationData data) {
        GameTitleText.text = data.GameName + "";
        GameName = data.GameName;
        // Golf is checked first, so a name containing both words gets 0; a name matching neither
        // leaves GameIndex at whatever value it already had.
        if (GameName.Contains("Golf")) {
            GameIndex = 0;
        }
        else if (GameName.Contains("Pool")) {
            GameIndex = 1;
        }
        

        if (GameDescriptionText != null) {
            GameDescriptionText.text = data.GameDescription;
        }
        if (GameFeaturesText != null) {
            GameFeaturesText.text = data.GameFeatures;
        }
    }

    
    public void AddMainImage(Texture tex) {
        GameImage.texture = tex;
    }   
}
