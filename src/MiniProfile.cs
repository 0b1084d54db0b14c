/*
 * Fills a small profile card with name, level, photo and cue texture. A card marked IsMainPlayer
 * follows the signed-in account: it refreshes from AccountProfile on every enable and whenever
 * AccountUpdated fires, subscribed in Start and removed in OnDestroy. Other cards start with the
 * inventory's default cue and are filled by callers through SetPlayer, SetAIPlayer or SetDefault.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MiniProfile: MonoBehaviour
{
    public Slider XPSlider;
    public TextMeshProUGUI PlayerName;
    public TextMeshProUGUI Playerlevel;
    public RawImage ProfilePhoto;
    public RawImage CuePhoto;
    public RawImage Chalk;
    [SerializeField] Texture DefaultTex;
    public bool IsMainPlayer = false;

    void Start()
    { 
        if (IsMainPlayer)
        {
            AccountProfile.AccountUpdated += UpdateValues; 
        }

        if(!IsMainPlayer)
          {
            CuePhoto.texture = InventoryManager.Instance.DefaultCueTex;
          }
    }

    public void SetDefault()
    {
        PlayerName.text = "";
        Playerlevel.text = "LEVEL 1";

        if (DefaultTex)
        { ProfilePhoto.texture = DefaultTex; }
    }
    void OnDestroy()
    {
        if (IsMainPlayer)
        {
            AccountProfile.AccountUpdated -= UpdateValues;
        }
    }
    private void OnEnable()
    {
        if (IsMainPlayer)
        {
            UpdateValues(); 
        }
    }

    public void UpdateValues()
    {
        // A null account name leaves the previous text in place rather than blanking it.
        if(AccountProfile.instance.UserData.userName != null)
        {
            PlayerName.text = AccountProfile.instance.UserData.userName;
        }
     
        Playerlevel.text = "LEVEL " + AccountProfile.instance.PlayerStats.PlayerLevel.ToString();

        CuePhoto.texture = InventoryManager.Instance.CurrentNFTCue.thumbnail;

        if (AccountProfile.instance.ProfilePic)
        {
            ProfilePhoto.texture = AccountProfile.instance.ProfilePic.texture;
        }
    }

    public void SetAIPlayer(Texture TEX)
    {
        PlayerName.text = "AI PLAYER";
        Playerlevel.text = "LEVEL 1";       
        ProfilePhoto.texture = TEX;
    }

    public void SetPlayer(Accountdata Prof, PlayerStats playerStats, Texture TEX, Texture CueTEX)
    {
        // Without stats nothing is touched, not even the name or cue, so the card keeps whatever
        // it showed before.
        if (playerStats == null)
          { return; }

        if(Prof != null)
        {
            PlayerName.text = Prof.userName;
        }

        Playerlevel.text = "LEVEL " + playerStats.PlayerLevel.ToString();

        // The cue texture is always replaced, even by null, while a null account or photo keeps
        // the earlier value.
        CuePhoto.texture = CueTEX;

        if (TEX != null)
        {
            ProfilePhoto.texture = TEX;
        }
    }

    public void SetCard(Texture cardTexture)
    {

    }
}
