/*
 * Drives one entry in the multiplayer room list. Initialize stores the room settings and hides the
 * Frame child. Enabling the object starts GetData, which waits for the host ID and then loads the
 * host's profile, stats, player data and picture before showing Frame again; disabling stops those
 * loads. Pressing the join button runs ButtonPress, which checks the match state and balances,
 * opens the versus panel, copies the room settings into GameModeSettings and ModeSelector, and
 * joins the Photon room by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Photon.Pun;
using Photon.Realtime;
using PoolGame.UI.Home;

public class MultiplayerButton : MonoBehaviour
{
    private bool matchHasStarted = false, hostNameShowed = false, hostLevelShowed = false, clockShowed = false, aimLineShowed = false;
    private string hostID, hostPfpURL, roomName, roomTokenName;
    private float roomWagerAmount;
    private int roomGameMode, clockTimer, aimLine;
    private VersusPanel versusPanel;

    //AccountData
    public Accountdata PlayerProfile { get; private set; }
    public PlayerStats PlayerStats { get; private set; }
    public PlayerData PlayerData { get; private set; }

    [Header("Button Component")]
    public Button JoinRoomButton;
    [Header("Button Info")]
    public TextMeshProUGUI wagerAmountText;
    public TextMeshProUGUI hostNameText;
    public TextMeshProUGUI hostLevelText;
    public TextMeshProUGUI aimLineText;
    public TextMeshProUGUI clockText;
    [Header("Sprites and Images")]
    public RawImage cueImage, hostPfp;
    public Image tokenLogoImage;
    public Sprite ralvotixLogo, maticLogo, goneLogo, neonLogo;
    
    void OnEnable() 
    {
        StartCoroutine(GetData());
    }
    
    void OnDisable()
    {
        StopAllCoroutines();
    }  
    
    public void Start() 
    { 
        JoinRoomButton.onClick.AddListener(()=>
        {
            StartCoroutine(ButtonPress());
        });
    }
    
    IEnumerator ButtonPress()
    {     
        // The room's token is activated first, so the balance checks below compare the wager
        // against this room's token and not the one that was active before.
        BlockchainApi.instance.SetActiveTokenData(roomTokenName);
        // The panel is searched for once, inactive objects included, and reused on later presses.
        if(!versusPanel)
        {
            versusPanel = GameObject.FindObjectOfType<VersusPanel>(true);
        }
        versusPanel.selectedLobbyData = this;
        
        // Checks run in order, and the first failure shows its error and ends the coroutine: a
        // started match, then a token balance below the wager, then a first wallet token balance
        // below the gas fee. A balance of 4 against a wager of 5 stops at the second check.
        if(matchHasStarted)
        {        
            LauncherManager.instance.MultiplayerPanel.OpenErrorPanel("Someone else has already joined this game.\nTry joining another game.");
            yield break;
        }
        else if (BlockchainApi.instance.ActiveTokenData.tokenBalance < roomWagerAmount)
        {
            LauncherManager.instance.MultiplayerPanel.OpenErrorPanel("Your " + BlockchainApi.instance.ActiveTokenData.tokenName + " balance is not enough to join this game .\nTry joining another game.");
            yield break;
        }
        else if(BlockchainApi.instance.MetakeepWalletTokenDatas[0].tokenBalance < BlockchainApi.instance.MaticGasFee)
        {
            LauncherManager.instance.MultiplayerPanel.OpenErrorPanel("You don't have enough POLY to pay for gas.\nDeposit some to start wagering against other people!");
            yield break;
        }

        ModeSelector.IsSpectating = false;
        LauncherManager.instance.HomeMenuController.VersusPanel.OpenPanel();
        
        yield return new WaitForSeconds(1.2f);

        // Balance is checked again after the 1.2 second wait, in decimal, and a zero wager passes
        // whatever the balance; if this check fails nothing is joined and the versus panel stays
        // open.
        if((decimal)BlockchainApi.instance.ActiveTokenData.tokenBalance >= (decimal)roomWagerAmount || roomWagerAmount == 0)
        {
            GameModeSettings.instance.WagerAmount = roomWagerAmount;

            ModeSelector.GameMode = (GameModeSelected)roomGameMode;
            
            // The raw value is cast into ModeSelector.GameMode first; here mode 0 selects
            // eight-ball and every other value selects nine-ball.
            if(roomGameMode == 0)
            {
                ModeSelector.SetEightballMode();
            }
            else
            {
                ModeSelector.SetNineballMode();
            }
 
            // A single frame is always used, while clockTimer and aimLine pass through unchanged
            // from Initialize.
            GameModeSettings.instance.SetFrames(1);
            GameModeSettings.instance.SetShotTimer(clockTimer);
            GameModeSettings.instance.SetUsingAim(aimLine);
            
            // Outside the lobby state, the client connects again and waits a fixed 4 seconds
            // before joining.
            if(PhotonNetwork.NetworkClientState != ClientState.JoinedLobby)
            {
                PhotonNetwork.ConnectUsingSettings();
                yield return new WaitForSeconds(4);
            }
            PhotonNetwork.JoinRoom(roomName);
            Debug.Log("MultiplayerButton:: ButtonPress() player has joined room: " + roomName);
        } 

    }

    #region BUTTON

    IEnumerator GetData()
    {
        Debug.Log("Getting User Data");
        
        // hostID is set only by Initialize, so an entry enabled before it is initialized waits
        // here.
        yield return new WaitUntil(() => hostID != null);
        // Runs on this button so the profile load stops when this button's own
        // coroutines are stopped.
        yield return StartCoroutine(SetUser());
    }
 
    public IEnumerator SetUser()
    {
        if(hostID == null) yield break;
        
        yield return StartCoroutine(DatabaseManager.instance.FindOppenent(hostID, SetPlayerProfile));
        // The lookup reports through SetPlayerProfile; if that callback never stores a non-null
        // profile, the coroutine stays here and Frame stays hidden.
        yield return new WaitUntil(() => PlayerProfile != null);
        hostNameText.text = PlayerProfile.userName.ToString();
        
        yield return StartCoroutine(DatabaseManager.instance.FindOpponentStats(hostID, SetPlayerStats));
        yield return StartCoroutine(DatabaseManager.instance.FindOppenentData(hostID, SetPlayerData));
        
        hostLevelText.text = PlayerStats.PlayerLevel.ToString();

        // The host's player data picks the picture source: either the user photos path keyed by
        // host ID, or the avatar URL given to Initialize.
        if(PlayerData.UsingSolriLiaPFP)
        {
            yield return StartCoroutine(AccountProfile.instance.GetPhotos(hostID, BlockchainApi.instance.BlockchainData.UserPhotosPath, ".jpeg", SetTex));
        }
        else
        {
            yield return StartCoroutine(SetAvatarPFP());     
        }
        
        // Frame is shown only after every load above completes, so its visibility marks a fully
        // loaded entry.
        transform.Find("Frame").gameObject.SetActive(true);
        Debug.Log("MultiplayerButton:: SetUser() is done");
    }
 
    #region Photon Set Functions
   
    private void SetPlayerProfile(Accountdata accountdata)
    {
        PlayerProfile = accountdata;
    }

    private void SetPlayerStats(PlayerStats data)
    {
        PlayerStats = data;
    }

    private void SetPlayerData(PlayerData data)
    {
        PlayerData = data;
    }

    private void SetTex(Texture tex)
    {
        if(tex != null)
        {
            hostPfp.texture = tex;
        }
    }

    #endregion

    IEnumerator SetAvatarPFP()
    {
        yield return new WaitUntil(() => hostPfpURL != null);
        yield return StartCoroutine(AccountProfile.instance.GetAvatarPhoto(hostPfpURL, ".jpeg", SetTex));
    }
    
    public void Initialize(string name, string userID, byte currentPlayers, byte maxPlayers, float bet, int gameMode, int frameCount, int aim, int clock,  string cueName, bool gameStarted, string tokenName, string avatarPfp)
    {
        Debug.Log("MultiplayerButton:: Initialize() got started");
        
        transform.Find("Frame").gameObject.SetActive(false);
        matchHasStarted = gameStarted;
        hostID = userID;
        hostPfpURL = avatarPfp;
        roomName = name;
        roomTokenName = tokenName;
        roomWagerAmount = bet;
        roomGameMode = gameMode;
        clockTimer = clock;
        aimLine = aim;
        
        // Format "00.00" pads to two integer digits and two decimals, so 5.5 shows "05.50" and 125
        // shows "125.00".
        wagerAmountText.text = bet.ToString("00.00");       
        // Clock values above 1000 show "OFF", so 1200 reads "OFF" and 30 reads "30".
        if(clock > 1000)
        {
            clockText.text = "OFF";
        }
        else
        {
            clockText.text = clock.ToString();
        } 
        // Only an aim value of 1 shows "ON"; 0 or any other value shows "OFF".
        aimLineText.text = aim == 1 ? "ON" : "OFF";
        
        SetCue(cueName);
        SetTokenLogo(tokenName);
        Debug.Log("MultiplayerButton:: Initialize() is done");
    }
 
    #endregion

    #region PLAYER INFO SETTERS
    void SetCue(string cueName)
    {
        cueImage.texture = NFTImageChecker.Instance.GetCueImage(cueName).texture;
    }

    void SetTokenLogo(string tokenName)
    {
        // Matching ignores case, and a name outside the four cases leaves the previous logo sprite
        // in place.
        switch (tokenName.ToLower())
        {
            case "ralvotix":
                tokenLogoImage.sprite = ralvotixLogo;
                break;
            case "matic":
                tokenLogoImage.sprite = maticLogo;
                break;
            case "neon":
                tokenLogoImage.sprite = neonLogo;
                break;
            case "gone":
                tokenLogoImage.sprite = goneLogo;
                break;
        }
    }
    #endregion
}
