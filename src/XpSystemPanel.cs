/*
 * Drives a three-tab XP information panel that shows a reward list, the level-up rules and the XP
 * multipliers. The tab buttons are wired once in Awake. Each time the panel is enabled, it returns
 * to the reward tab, fills the reward rows for the current game and mode, rebuilds the level-up
 * text and filters the multiplier rows by PvP. Reward rows are pooled children of the scroll view
 * content, created from a prefab only when more are needed and hidden again on disable. Each tab
 * button's sprite and label color follow whichever frame is active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class XpSystemPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject tileXpRewardPrefab;
    [Header("Golf & Pool Reward Names")]
    [SerializeField]
    private GolfGameRewardNames[] targetGolfRewards;
    [SerializeField]
    private GolfGameRewardNames[] shrinkingHolesRewards;
    [SerializeField]
    private GolfGameRewardNames[] yardWideRewards;
    [SerializeField]
    private GolfGameRewardNames[] par3Rewards;
    [SerializeField]
    private PoolGameRewardNames[] poolRewards;
    [Header("Scroll View")]
    [SerializeField]
    private ScrollRect xpRewardsScrollView;
    [SerializeField]
    private ScrollRect xpMultipliersScrollView;
    [Header("Buttons")]
    [SerializeField]
    private Button xpRewardsButton;
    [SerializeField]
    private Button levelUpButton;
    [SerializeField]
    private Button xpMultipliersButton;
    [SerializeField]
    private Button backButton;
    [Header("Frames")]
    [SerializeField]
    private GameObject xpRewardsFrame;
    [SerializeField]
    private GameObject levelUpFrame;
    [SerializeField]
    private GameObject xpMultipliersFrame;
    [Header("Button Sprites")]
    [SerializeField]
    private Sprite whiteSprite;
    [SerializeField]
    private Sprite blueSprite;

    /// <summary>
    /// Used both for the text of striped reward rows and for the label of the selected tab.
    /// </summary>
    private Color customBlue = new Color32(42, 162, 211, 255);

    /// <summary>
    /// Listeners are added once per object lifetime rather than on each enable, so reopening the
    /// panel doesn't stack duplicate handlers.
    /// </summary>
    private void Awake()
    {
        SetButtonsListeners();
    }

    /// <summary>
    /// ShowXpRewardsFrame runs first, so the panel opens on the rewards tab every time.
    /// </summary>
    private void OnEnable()
    {
        ShowXpRewardsFrame();
        SetXpRewardsScrollView();
        SetLevelUpPanel();
        SetXpMultipliersScrollView();
    }

    /// <summary>
    /// Hides every reward tile but keeps it in the hierarchy for reuse. The next enable then shows
    /// only the tiles for the reward list of that time.
    /// </summary>
    private void OnDisable()
    {
        for (int i = 0; i < xpRewardsScrollView.content.childCount; i++)
        {
            xpRewardsScrollView.content.GetChild(i).gameObject.SetActive(false);
        }
    }

    private void SetButtonsListeners()
    {
        xpRewardsButton.onClick.AddListener(ShowXpRewardsFrame);
        levelUpButton.onClick.AddListener(ShowLevelUpFrame);
        xpMultipliersButton.onClick.AddListener(ShowXpMultipliersFrame);
        backButton.onClick.AddListener(HideXpSystemPanel);
    }

    /// <summary>
    /// Game index 0 picks a golf list by mode: modes 1 to 3 each have their own list and modes 4 to
    /// 9 share the par 3 list. Game index 1 shows the pool list. Any other combination fills no
    /// tiles.
    /// </summary>
    private void SetXpRewardsScrollView()
    {
        int gameIndex = LauncherManager.instance.gameIndex;
        int modeIndex = LauncherManager.instance.modeIndex;
        switch (gameIndex)
        {
            // Golf
            case 0:
                switch (modeIndex)
                {
                    case 1:
                        ShowGolfXpRewards(targetGolfRewards);
                        break;
                    case 2:
                        ShowGolfXpRewards(shrinkingHolesRewards);
                        break;
                    case 3:
                        ShowGolfXpRewards(yardWideRewards);
                        break;
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        ShowGolfXpRewards(par3Rewards);
                        break;
                }
                break;
            // Pool
            case 1:
                ShowPoolXpRewards(poolRewards);
                break;
        }
    }

    /// <summary>
    /// Levels and TotalUsdWagered are parallel arrays read with the same index, so the wager array
    /// needs at least as many entries as the level array. For levels {5, 10}, the text gets one
    /// wager line per level and ends with " 5, 10," before the closing phrase.
    /// </summary>
    private void SetLevelUpPanel()
    {
        string text = "To reach the next level, you need: next level * 1000 XP." +
                      "\n\nSome levels require a minimum wager amount to be met:";
        int[] levels = GameModeSettings.instance.BlockedLevelUp.Levels;
        float[] wagerAmount = GameModeSettings.instance.BlockedLevelUp.TotalUsdWagered;
        for (int i = 0; i < levels.Length; i++)
        {
            text += $"\nLevel {levels[i]}: Wager a total of ${wagerAmount[i]} worth of RALVOTIX";
        }
        text += "\n\nYou stop receiving XP if you’ve collected enough to reach level";
        for (int i = 0; i < levels.Length; i++)
        {
            text += $" {levels[i]},";
        }
        text += " but have not reached the needed wager amount";
        // The text goes into the second child of levelUpFrame, which must carry a TextMeshProUGUI.
        levelUpFrame.transform.GetChild(1).GetComponent<TextMeshProUGUI>().SetText(text);
    }

    /// <summary>
    /// In PvP, every child is activated and the child at index 5 is hidden, a step that repeats for
    /// each child; the content then needs at least six children. Outside PvP, only children whose
    /// name contains "PvE" are shown. The PvP check is evaluated again for each child.
    /// </summary>
    private void SetXpMultipliersScrollView()
    {
        foreach (Transform child in xpMultipliersScrollView.content)
        {
            if (PoolGame.UI.Home.WagerPanel.instance.CheckIsPvP())
            {
                child.gameObject.SetActive(true);
                xpMultipliersScrollView.content.GetChild(5).gameObject.SetActive(false);
            }
            else
            {
                child.gameObject.SetActive(child.name.Contains("PvE"));
            }
        }
    }

    /// <summary>
    /// Tops up the tile pool so there are at least as many tiles as names. Each enum name is
    /// matched by text against RewardName, and the first match fills the next tile in order. Names
    /// with no match use no tile, so the shown tiles stay contiguous: for names {A, B, C} with B
    /// missing, tiles 0 and 1 show A and C.
    /// </summary>
    private void ShowGolfXpRewards(GolfGameRewardNames[] rewardNames)
    {
        int index = 0;

        if (xpRewardsScrollView.content.childCount < rewardNames.Length)
        {
            int tilesToCreate = rewardNames.Length - xpRewardsScrollView.content.childCount;
            CreateTilesForScrollView(tilesToCreate);
        }

        foreach (GolfGameRewardNames name in rewardNames)
        {
            string enumName = name.ToString();
            foreach (GolfGameRewardsType reward in GameModeSettings.instance.GolfGameRewardsList)
            {
                if (enumName == reward.RewardName)
                {
                    GameObject tile = xpRewardsScrollView.content.GetChild(index).gameObject;
                    tile.GetComponent<XpRewardTile>().SetUpText(reward.Description, reward.XP);
                    tile.SetActive(true);
                    index += 1;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same matching and filling as the golf version, against PoolGameRewardsList.
    /// </summary>
    private void ShowPoolXpRewards(PoolGameRewardNames[] rewardNames)
    {
        int index = 0;

        if (xpRewardsScrollView.content.childCount < rewardNames.Length)
        {
            int tilesToCreate = rewardNames.Length - xpRewardsScrollView.content.childCount;
            CreateTilesForScrollView(tilesToCreate);
        }

        foreach (PoolGameRewardNames name in rewardNames)
        {
            string enumName = name.ToString();
            foreach (PoolGameRewardsType reward in GameModeSettings.instance.PoolGameRewardsList)
            {
                if (enumName == reward.RewardName)
                {
                    GameObject tile = xpRewardsScrollView.content.GetChild(index).gameObject;
                    tile.GetComponent<XpRewardTile>().SetUpText(reward.Description, reward.XP);
                    tile.SetActive(true);
                    index += 1;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// New tiles start hidden. All tiles are then restriped, because the new ones are appended at
    /// the end. Even indexes get the background image and blue text, and odd indexes get no
    /// background and white text, so tile 0 is striped and tile 1 is not.
    /// </summary>
    private void CreateTilesForScrollView(int titleAmount)
    {
        for (int i = 0; i < titleAmount; i++)
        {
            Instantiate(tileXpRewardPrefab, xpRewardsScrollView.content).SetActive(false);
        }

        for (int i = 0; i < xpRewardsScrollView.content.childCount; i++)
        {
            GameObject tile = xpRewardsScrollView.content.GetChild(i).gameObject;
            bool enableBackgroud = i % 2 == 0;
            tile.GetComponent<Image>().enabled = enableBackgroud;
            tile.GetComponent<XpRewardTile>().SetUpTextColor(enableBackgroud ? customBlue : Color.white);
        }
    }

    /// <summary>
    /// Each Show*Frame method activates one frame and deactivates the other two before
    /// SetButtonImages reads their state.
    /// </summary>
    private void ShowXpRewardsFrame()
    {
        xpRewardsFrame.SetActive(true);
        levelUpFrame.SetActive(false);
        xpMultipliersFrame.SetActive(false);
        SetButtonImages();
    }

    private void ShowLevelUpFrame()
    {
        xpRewardsFrame.SetActive(false);
        levelUpFrame.SetActive(true);
        xpMultipliersFrame.SetActive(false);
        SetButtonImages();
    }

    private void ShowXpMultipliersFrame()
    {
        xpRewardsFrame.SetActive(false);
        levelUpFrame.SetActive(false);
        xpMultipliersFrame.SetActive(true);
        SetButtonImages();
    }

    /// <summary>
    /// Reads activeSelf, so it must run after the frames are toggled. The active tab gets the white
    /// sprite and a blue label on its first child; the others get the blue sprite and a white
    /// label.
    /// </summary>
    private void SetButtonImages()
    {
        xpRewardsButton.GetComponent<Image>().sprite = xpRewardsFrame.activeSelf ? whiteSprite : blueSprite;
        xpRewardsButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = xpRewardsFrame.activeSelf ? customBlue : Color.white;
        levelUpButton.GetComponent<Image>().sprite = levelUpFrame.activeSelf ? whiteSprite : blueSprite;
        levelUpButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = levelUpFrame.activeSelf ? customBlue : Color.white;
        xpMultipliersButton.GetComponent<Image>().sprite = xpMultipliersFrame.activeSelf ? whiteSprite : blueSprite;
        xpMultipliersButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = xpMultipliersFrame.activeSelf ? customBlue : Color.white;
    }

    /// <summary>
    /// Deactivating the object triggers OnDisable, which hides the reward tiles.
    /// </summary>
    private void HideXpSystemPanel()
    {
        gameObject.SetActive(false);
    }
}
