/*
 * Drives one player's panel in the pool HUD: name, level, XP bar, frames won, avatar, turn marker
 * and the row of ball icons. Start picks a ball layout from ModeSelector's game mode and match
 * type. SetActiveBallsIds then repaints that same layout each time it receives a player's
 * remaining ball ids, branching on the same mode checks. The isMainPlayer flag decides whether
 * data comes from the account or the opponent source, and at which end of the eight-ball row the
 * black ball is drawn. The SetPlayer overloads, SetOpponent and SetPlayerSpectating are
 * alternative ways to fill the text fields.
 */
using System.Collections.Generic;
using BallPool;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Auth;
using Firebase.Firestore;
using Dorvemex.Pool.Data.UI;

public class PlayerUI : MonoBehaviour
{
    /// <summary>
    /// Set per panel in the inspector: true for the local player's panel, false for the other one.
    /// Most branches below read it.
    /// </summary>
    [SerializeField]
    bool isMainPlayer;
    [SerializeField]
    Text coinsText;
    [SerializeField]
    Text nameText;
    [SerializeField]
    Slider XPslide;
    [SerializeField]
    Text LevelText;
    [SerializeField]
    RawImage avatarImage;
    [SerializeField]
    BallsUIData ballsUIData;
    /// <summary>
    /// Eight-ball slots 0 to 6 are used. Each group's ids map there by id - min, and the black ball
    /// takes slot 6 or slot 0.
    /// </summary>
    [SerializeField]
    Image[] ballsImage;
    /// <summary>
    /// Nine-ball slots are indexed by ball id minus one, so slot 0 is ball 1.
    /// </summary>
    [SerializeField]
    Image[] ballsImageNine;
    /// <summary>
    /// Filled at runtime by SetNormalBallUI from BallimagePrefab, and emptied again on each
    /// SetBallUI.
    /// </summary>
    [SerializeField]
    List<Image> ballsImageAll;
    public Image NextNineBall;
    /// <summary>
    /// The setter logs the owning object's name and swaps the RawImage reference. Later SetPlayer
    /// and SetOpponent calls then write the texture into the new image.
    /// </summary>
    public RawImage AvatarImage
    {
        set
        {
            Debug.Log("Profile " + gameObject.name);
            avatarImage = value;
        }
        get { return avatarImage; }
    }

    public GameObject BallimagePrefab;
    public Transform BallimageHolder;
    public GameObject PlayersTurnImage;

    /// <summary>
    /// Becomes true the first time an eight-ball update brings a non-empty id list. After that, an
    /// empty list is read as the group being cleared, and the black ball is shown.
    /// </summary>
    private bool FirstBallsPotted;    

    // Start is called before the first frame update
    void Start()
    {
        SetBallUI();
    }
    /// <summary>
    /// Chooses the initial ball layout. Practice matches, and any mode not matched by the eight- or
    /// nine-ball checks, fall through to the generated row, which only the main player's panel
    /// builds. Perfect Potter arcade leaves the list empty.
    /// </summary>
    private void SetBallUI()
    {
        ballsImageAll.Clear();

        // Standard Game
        if (ModeSelector.GameMode == GameModeSelected.Eight && ModeSelector.MatchType != MatchTypeSelected.Practice)
        {            
            SetEightBallUI();
        }
        //9ball
        else if (ModeSelector.GameMode == GameModeSelected.nine && ModeSelector.MatchType != MatchTypeSelected.Practice)
        {            
            SetNineBallUI();
        }
        //Perfect Potter arcade
        else if (ModeSelector.IsArcadePerfectPotter())
        {
            //Hide balls UI for Perfect Potter arcade
            ballsImageAll.Clear();
        }
        else
        {
            if (isMainPlayer)
            {
                SetNormalBallUI();
            }
        }
    }
    private void SetNormalBallUI()
    {       
        // The frames text is set here as well, because this layout is built only for the main
        // player.
        FramesWonText.text = GameModeSettings.instance.FrameWon.ToString();
        // Creates one icon per match ball minus one: with NumberOfMatchBalls at 10, nine icons get
        // sprites 0 to 8. Each image is appended before ballsImageAll[i] is read, which relies on
        // SetBallUI having cleared the list first.
        for (int i = 0; i < GameModeSettings.instance.NumberOfMatchBalls - 1; i++)
        {
            GameObject Go = Instantiate(BallimagePrefab);
            Go.transform.SetParent(BallimageHolder);
            Go.transform.localScale = new Vector3(1, 1, 1);
            ballsImageAll.Add(Go.GetComponent<Image>());

            ballsImageAll[i].sprite = ballsUIData.BallsSprites[i];
            ballsImageAll[i].color = Color.white;
        }
    }

    /// <summary>
    /// Shows every nine-ball slot in full colour, with sprite i for ball i + 1.
    /// </summary>
    private void SetNineBallUI()
    {        
        for (int i = 0; i < ballsImageNine.Length; i++)
        {
            ballsImageNine[i].sprite = ballsUIData.BallsSprites[i];
            ballsImageNine[i].color = Color.white;
        }
    }    

    /// <summary>
    /// Starts all eight-ball slots on the neutral default sprite and colour until a group is
    /// assigned.
    /// </summary>
    private void SetEightBallUI()
    {
        for (int i = 0; i < ballsImage.Length; i++)
        {
            ballsImage[i].sprite = ballsUIData.DefaultBall;
            ballsImage[i].color = ballsUIData.DefaultColor;
        }
    }
    public void SetPlayersTurn(bool turn)
    {
        PlayersTurnImage.SetActive(turn);
    }
    [SerializeField]
    Text FramesWonText;

    /// <summary>
    /// Fills the panel from the signed-in account's profile and stats, using FrameWon for the frame
    /// count.
    /// </summary>
    public void SetPlayer()
    {
        nameText.text = AccountProfile.instance.UserData.userName;
        FramesWonText.text = GameModeSettings.instance.FrameWon.ToString();
        XPslide.value = AccountProfile.instance.PlayerStats.PlayerXP;
        LevelText.text = "Level " + AccountProfile.instance.PlayerStats.PlayerLevel;
        avatarImage.texture = AccountProfile.instance.ProfilePic.mainTexture;
    }

    /// <summary>
    /// Fills the panel from OpponentManager's current opponent, using FrameOppenentWon for the
    /// frame count.
    /// </summary>
    public void SetOpponent()
    {
        nameText.text = OpponentManager.Instance.CurrentOpponent.userName;
        FramesWonText.text = GameModeSettings.instance.FrameOppenentWon.ToString();
        LevelText.text = "Level " + OpponentManager.Instance.CurrentOpponentStats.PlayerLevel;
        XPslide.value = OpponentManager.Instance.CurrentOpponentStats.PlayerXP;
        avatarImage.texture = OpponentManager.Instance.CurrentOpponentPic.texture;
    }
    /// <summary>
    /// Fills the panel for a match player. Only the main panel takes its name from player. The
    /// other panel shows a fixed AI label in AI matches and the opponent's user name otherwise.
    /// </summary>
    public void SetPlayer(BallPoolPlayer player)
    {
        if (isMainPlayer)
        {
            nameText.text = player.name;
        }
        else
        {
            if(ModeSelector.MatchType == MatchTypeSelected.AI)
            {
                nameText.text = "AI PLAYER";
            }
            else
            {
                nameText.text = OpponentManager.Instance.CurrentOpponent.userName;
            }            
        }

        if (isMainPlayer)
        {
            FramesWonText.text = GameModeSettings.instance.FrameWon.ToString();
        }
        else
        {
            FramesWonText.text = GameModeSettings.instance.FrameOppenentWon.ToString();
        }

        // A main panel with LevelText assigned shows the account level, and every other case
        // writes player.LevelNumber. XP below follows the same pattern.
        if (LevelText && isMainPlayer)
        {
            LevelText.text = "Level " + AccountProfile.instance.PlayerStats.PlayerLevel;
        }
        else
        {
            LevelText.text = "Level " + player.LevelNumber;
        }

        if (XPslide && isMainPlayer)
        {
            XPslide.value = AccountProfile.instance.PlayerStats.PlayerXP;
        }
        else
        {
            XPslide.value = player.XPpoints;
        }               
    }
    /// <summary>
    /// Fills name, level and XP for a spectated player. A null prof leaves the current name in
    /// place. Frames, avatar and ball icons are left untouched.
    /// </summary>
    public void SetPlayerSpectating(Accountdata prof, PlayerStats stats)
    {
        //So Specator should never hide or clear ball UI
        //Like the main player and the opponnet
        if(prof != null)
        {
            nameText.text = prof.userName;
        }
        
        if (LevelText)
        {
            LevelText.text = "Level " + stats.PlayerLevel;
        }

        if (XPslide)
        {
            XPslide.value = stats.PlayerXP;
        }
    }
    /// <summary>
    /// Repaints the ball icons from the ids the player still has in play, per mode. Perfect Potter
    /// arcade and a null id list leave the icons as they are.
    /// </summary>
    public void SetActiveBallsIds(BallPoolPlayer player)
    {
        //hide Score and Ball Id for Perfect Potter Arcade.
        if (ModeSelector.IsArcadePerfectPotter())
        {
            return;
        }        

        int[] activeBallsLeft = player.GetActiveBallsIds();
        if (activeBallsLeft == null)
        {
            return;
        }

        //9 Ball Only
        if (ModeSelector.GameMode == GameModeSelected.nine && ModeSelector.MatchType != MatchTypeSelected.Practice)
        {            
            // Switches to the nine-ball row: eight-ball slots are hidden and nine-ball slots
            // shown. All of them are then reset to the default before the remaining ids are lit.
            for (int i = 0; i < ballsImage.Length; i++)
            {
                ballsImage[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < ballsImageNine.Length; i++)
            {
                ballsImageNine[i].gameObject.SetActive(true);
            }

            for (int i = 0; i < ballsImageNine.Length; i++)
            {
                ballsImageNine[i].sprite = ballsUIData.DefaultBall;
                ballsImageNine[i].color = ballsUIData.DefaultColor;
            }

            //If a shot was made
            if (activeBallsLeft.Length > 0)
            {
                // Each id lights slot id - 1 with its own sprite: ball 5 lights ballsImageNine[4]
                // with BallsSprites[4].
                for (int i = 0; i < activeBallsLeft.Length; i++)
                {
                    int id = activeBallsLeft[i];
                    ballsImageNine[id - 1].color = Color.white;
                    ballsImageNine[id - 1].sprite = ballsUIData.BallsSprites[id - 1];
                }
            }
                      
            // NextBallToPot is 1-based like the ids, so a next ball of 3 shows BallsSprites[2].
            // This is skipped while gameState is null.
            if(AightBallPoolGameLogic.gameState != null)
            //Set next ball to be potted
                NextNineBall.sprite = ballsUIData.BallsSprites[AightBallPoolGameLogic.gameState.NextBallToPot - 1];

            return;
        }

        //Standard 8 Ball
        if (ModeSelector.GameMode == GameModeSelected.Eight && ModeSelector.MatchType != MatchTypeSelected.Practice)
        {            
            // Shows the eight-ball row and hides the nine-ball row, touching only objects whose
            // state differs.
            for (int i = 0; i < ballsImage.Length; i++)
            {
                if (ballsImage[i].gameObject.activeSelf == false)
                {
                    ballsImage[i].gameObject.SetActive(true);
                }
            }
            for (int i = 0; i < ballsImageNine.Length; i++)
            {
                if (ballsImageNine[i].gameObject.activeSelf == true)
                {
                    ballsImageNine[i].gameObject.SetActive(false);
                }
            }

            //Reset 
            for (int i = 0; i < ballsImage.Length; i++)
            {
                ballsImage[i].sprite = ballsUIData.DefaultBall;
                ballsImage[i].color = ballsUIData.DefaultColor;
            }

            //If im black and pot all the balls
            if (((isMainPlayer && AightBallPoolPlayer.mainPlayer.isBlack) ||
                (!isMainPlayer && AightBallPoolPlayer.otherPlayer.isBlack)) ||
                (activeBallsLeft.Length == 0 && FirstBallsPotted)
                )
            {
                // This is the black-ball case: either the side's isBlack flag is set, or the list
                // is empty after balls had been seen. The 8 sprite is index 7, and it goes in slot
                // 6 on the main panel and slot 0 on the other.
                int q = isMainPlayer ? 6 : 0;
                ballsImage[q].color = Color.white;
                ballsImage[q].sprite = ballsUIData.BallsSprites[7];
            }
            else
            {

                if (activeBallsLeft.Length != 0)
                {                    
                    if (FirstBallsPotted == false)
                    {
                        FirstBallsPotted = true;
                    }

                    // min maps the side's group onto slots 0 to 6. Solids use min 1, so ball 3
                    // goes to slot 2. Stripes use min 9, so ball 11 also goes to slot 2, while its
                    // sprite index stays id - 1, which is 10.
                    int min = 1;
                    if ((isMainPlayer && AightBallPoolPlayer.mainPlayer.isStripes) ||
                        (!isMainPlayer && AightBallPoolPlayer.otherPlayer.isStripes))
                    {
                        min = 9;
                    }

                    for (int i = 0; i < activeBallsLeft.Length; i++)
                    {
                        // A list holding only the 8 means the group is cleared. The black ball is
                        // drawn and the method returns without mapping 8 through min.
                        if (activeBallsLeft.Length == 1 && activeBallsLeft[0] == 8)
                        {                            
                            int q = isMainPlayer ? 6 : 0;
                            ballsImage[q].color = Color.white;
                            ballsImage[q].sprite = ballsUIData.BallsSprites[7];
                            return;
                        }
                        int id = activeBallsLeft[i];                        
                        ballsImage[id - min].color = Color.white;
                        ballsImage[id - min].sprite = ballsUIData.BallsSprites[id - 1];
                    }
                }
            }
            return;
        }

        //Perfect Potter
        if (isMainPlayer)
        {
            // Modes not handled above use the row built by SetNormalBallUI. That is why this runs
            // only on the main panel, over its NumberOfMatchBalls - 1 icons.
            for (int i = 0; i < GameModeSettings.instance.NumberOfMatchBalls - 1; i++)
            {
                ballsImageAll[i].gameObject.SetActive(true);
            }

            for (int i = 0; i < GameModeSettings.instance.NumberOfMatchBalls - 1; i++)
            {
                ballsImageAll[i].sprite = ballsUIData.DefaultBall;
                ballsImageAll[i].color = ballsUIData.DefaultColor;
            }

            if (activeBallsLeft.Length != 0)
            {
                //Update images here                
                for (int i = 0; i < activeBallsLeft.Length; i++)
                {
                    // Uses the same 1-based mapping: ball id 4 lights ballsImageAll[3].
                    int id = activeBallsLeft[i];                     
                    ballsImageAll[id - 1].sprite = ballsUIData.BallsSprites[id - 1];
                    ballsImageAll[id - 1].color = Color.white;
                }
            }
        }
    }
}
