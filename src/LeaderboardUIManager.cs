/*
 * Shows a ranked leaderboard built from LeaderboardManager's user data, filtered by three
 * dropdowns for game, mode and timeframe. Each selector sets selectedGame, selectedDataPoint or
 * selectedTimeframe and then rebuilds the whole list with AddLeaderboardList. The rebuild destroys
 * the old tiles, sorts users in descending order by the chosen stat in the dictionary that
 * GetLeaderboardFromTimeframe picks, and makes a tile for each user with a nonzero value. In the
 * Home scene the selection comes from the dropdowns. Elsewhere it comes from LauncherManager's
 * game and mode indices, and the dropdowns are moved to match without firing their change events.
 * User names arrive asynchronously after the tiles exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static LeaderboardManager;

public class LeaderboardUIManager : MonoBehaviour
{
    //Prefabs
    public GameObject leaderboardTile;

    //List of scores from this user
    public List<GameObject> allLeaderboardTiles;

    //Reference for the leaderboard parent
    public Transform leaderboardParent;

    //Reference for the selected values so it knows which values to use for the leaderboard.
    public LeaderboardGame selectedGame;
    /// <summary>
    /// The enum name becomes the dictionary key through ToString. For example, ColorPoolMax looks
    /// up "ColorPoolMax".
    /// </summary>
    public LeaderboardDataPoints selectedDataPoint;
    public LeaderboardTimeframe selectedTimeframe;

    //UI selector references
    [SerializeField] private TMP_Dropdown gameDropdown;
    /// <summary>
    /// Its option list is rebuilt by UpdateGameModeDropdown whenever the game changes.
    /// </summary>
    [SerializeField] private TMP_Dropdown gameModeDropdown;
    [SerializeField] private TMP_Dropdown timeframeDropdown;

    /// <summary>
    /// Each of the three calls ends in AddLeaderboardList, so enabling the panel rebuilds the list
    /// three times.
    /// </summary>
    private void OnEnable()
    {
        // Outside Home, the launcher's current game drives the initial selection.
        if(SceneManager.GetActiveScene().name == "Home")
        {
            SetGame(false);
            SetGameMode(false);
            SetTimeframe();
        }
        else
        {
            SetGame(true);
            SetGameMode(true);
            SetTimeframe();
        }
    }

    #region Selectors for data
    public void SetGame(bool overrideData = false)
    {
        if (!overrideData)
        {
            // Dropdown indices 0, 1 and 2 map to Global, Golf and Pool, and the data point is
            // reset to that game's first mode.
            switch (gameDropdown.value)
            {
                case 0:
                    selectedGame = LeaderboardGame.Global;
                    UpdateGameModeDropdown(LeaderboardGame.Global);
                    selectedDataPoint = LeaderboardDataPoints.ExperiencePoints;
                    break;
                case 1:
                    selectedGame = LeaderboardGame.Golf;
                    UpdateGameModeDropdown(LeaderboardGame.Golf);
                    selectedDataPoint = LeaderboardDataPoints.TargetTopScore;
                    break;
                case 2:
                    selectedGame = LeaderboardGame.Pool;
                    UpdateGameModeDropdown(LeaderboardGame.Pool);
                    selectedDataPoint = LeaderboardDataPoints.ColorPoolMax;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Resets the timeframe to all-time without firing the event. SetTimeframe, called next
            // in OnEnable, then reads 0.
            timeframeDropdown.SetValueWithoutNotify(0);
            // Game index 0 means golf and 1 means pool. Any other value leaves the previous
            // selection in place.
            switch (LauncherManager.instance.gameIndex)
            {
                case 0:
                    selectedGame = LeaderboardGame.Golf;
                    UpdateGameModeDropdown(LeaderboardGame.Golf);
                    gameDropdown.SetValueWithoutNotify(1);
                    // Mode indices 1 to 3 map to the first three golf modes, and 4 to 9 all map to
                    // Par 3, dropdown item 3. Other values keep the earlier data point.
                    switch (LauncherManager.instance.modeIndex)
                    {
                        case 1:
                            selectedDataPoint = LeaderboardDataPoints.TargetTopScore;
                            gameModeDropdown.SetValueWithoutNotify(0);
                            break;
                        case 2:
                            selectedDataPoint = LeaderboardDataPoints.DecreasingHolesTopScore;
                            gameModeDropdown.SetValueWithoutNotify(1);
                            break;
                        case 3:
                            selectedDataPoint = LeaderboardDataPoints.YardWideTopScore;
                            gameModeDropdown.SetValueWithoutNotify(2);
                            break;
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                            selectedDataPoint = LeaderboardDataPoints.Par3HolesTotal;
                            gameModeDropdown.SetValueWithoutNotify(3);
                            break;
                    }
                    break;
                case 1:
                    selectedGame = LeaderboardGame.Pool;
                    UpdateGameModeDropdown(LeaderboardGame.Pool);
                    gameDropdown.SetValueWithoutNotify(2);
                    // The launcher's pool order differs from the dropdown's. For example, mode 1,
                    // speed pool, is dropdown item 3, because the dropdown lists COLOR, COMBO,
                    // PERFECT, SPEED.
                    switch (LauncherManager.instance.modeIndex)
                    {
                        case 1:
                            selectedDataPoint = LeaderboardDataPoints.SpeedPoolTotalPots;
                            gameModeDropdown.SetValueWithoutNotify(3);
                            break;
                        case 2:
                            selectedDataPoint = LeaderboardDataPoints.ComboPoolMaxCombo;
                            gameModeDropdown.SetValueWithoutNotify(1);
                            break;
                        case 3:
                            selectedDataPoint = LeaderboardDataPoints.ColorPoolMax;
                            gameModeDropdown.SetValueWithoutNotify(0);
                            break;
                        case 4:
                            selectedDataPoint = LeaderboardDataPoints.PerfectPottermax;
                            gameModeDropdown.SetValueWithoutNotify(2);
                            break;
                    }
                    break;
            }
        }
        AddLeaderboardList();
    }

    public void SetGameMode(bool overrideData = false)
    {

        // With overrideData true, no selection changes and only the list is rebuilt.
        if (!overrideData)
        {
            // The index is read against selectedGame, so this mapping must follow the option order
            // in UpdateGameModeDropdown. For Global only index 0 changes anything.
            switch (gameModeDropdown.value)
            {
                case 0:
                    //C-Pool
                    if (selectedGame == LeaderboardGame.Pool)
                    {
                        selectedDataPoint = LeaderboardDataPoints.ColorPoolMax;
                    }
                    //Target-Golf
                    else if (selectedGame == LeaderboardGame.Golf)
                    {
                        selectedDataPoint = LeaderboardDataPoints.TargetTopScore;
                    }
                    //Exp
                    else if (selectedGame == LeaderboardGame.Global)
                    {
                        selectedDataPoint = LeaderboardDataPoints.ExperiencePoints;
                    }
                    break;
                case 1:
                    // When Global is selected, cases 1 to 3 leave the data point unchanged.
                    switch (selectedGame)
                    {
                        case LeaderboardGame.Golf:
                            //Shrinking
                            selectedDataPoint = LeaderboardDataPoints.DecreasingHolesTopScore;
                            break;
                        case LeaderboardGame.Pool:
                            //Combo
                            selectedDataPoint = LeaderboardDataPoints.ComboPoolMaxCombo;
                            break;
                    }
                    break;
                case 2:
                    if(selectedGame == LeaderboardGame.Pool)
                    {
                        //Perfect
                        selectedDataPoint = LeaderboardDataPoints.PerfectPottermax;
                    }
                    else if(selectedGame == LeaderboardGame.Golf)
                    {
                        //Yard
                        selectedDataPoint = LeaderboardDataPoints.YardWideTopScore;
                    }
                    break;
                case 3:
                    if (selectedGame == LeaderboardGame.Pool)
                    {
                        //Speed
                        selectedDataPoint = LeaderboardDataPoints.SpeedPoolTotalPots;
                    }
                    //Par 3
                    else if (selectedGame == LeaderboardGame.Golf)
                    {
                        selectedDataPoint = LeaderboardDataPoints.Par3HolesTotal;
                    }
                    break;
            }
        }
        

        AddLeaderboardList();
    }

    public void SetTimeframe()
    {
        // An index outside 0 to 2 keeps the previous timeframe.
        switch (timeframeDropdown.value)
        {
            case 0:
                selectedTimeframe = LeaderboardTimeframe.AllTimeLeaderboard;
                break;
            case 1:
                selectedTimeframe = LeaderboardTimeframe.MonthlyLeaderboard;
                break;
            case 2:
                selectedTimeframe = LeaderboardTimeframe.WeeklyLeaderboard;
                break;
        }
        AddLeaderboardList();
    }
    #endregion

    /// <summary>
    /// Rebuilds from scratch every time, so the tiles always reflect the current selection.
    /// </summary>
    private void AddLeaderboardList()
    {
        //Delete all tiles
        for (int i = 0; i < allLeaderboardTiles.Count; i++)
        {
            Destroy(allLeaderboardTiles[i]);
        }

        allLeaderboardTiles.Clear();

        // The sort key is the selected stat as an int. A missing key sorts as 0, which puts that
        // user at the bottom unless some values are negative.
        List<UserLeaderboardData> leaderboardDatas = SingletonBase<LeaderboardManager>.Instance.GetUserLeaderboardDatas().OrderByDescending(item =>
        {
            string dataPointString = selectedDataPoint.ToString();

            if (GetLeaderboardFromTimeframe(item).TryGetValue(dataPointString, out object value))
            {
                // An int is used as it is. Other types go through Convert.ToInt32, which rounds
                // doubles and throws for non-numeric text or values outside the int range.
                return value is int intValue ? intValue : Convert.ToInt32(value);
            }

            return 0; // Return 0 if the key is not found or the value is not a valid integer
        }).ToList();

        // Create tiles for each leaderboard entry
        int counter = 1; // Start the counter from 1
        // Create tiles for each leaderboard entry
        foreach (var item in leaderboardDatas)
        {
            // Users with a missing value or a value of "0" get no tile and do not advance the
            // counter, so ranks stay contiguous. For example, values 50, 30 and 0 give ranks 1 and
            // 2. Negative values still get tiles.
            if (GetLeaderboardFromTimeframe(item).TryGetValue(selectedDataPoint.ToString(), out object value) && value.ToString() != "0")
            {
                GameObject newTile = Instantiate(leaderboardTile, leaderboardParent);
                SetLeaderboardTileData(newTile, item, counter); // Pass the counter value to set the ranking
                allLeaderboardTiles.Add(newTile);
                counter++; // Increment the counter after creating each tile
            }
        }

        //fix scroll bar
        StartCoroutine(DelayedScrollBarSet());
    }

    /// <summary>
    /// Fills in the rank and score at once. The name is set later by the RetrieveUserNameByID
    /// callback, with "Versus-X user" used when the result is null.
    /// </summary>
    private void SetLeaderboardTileData(GameObject newTile, UserLeaderboardData data, int counter)
    {
        DatabaseManager.instance.RetrieveUserNameByID(data.UserId, (userName) =>
        {
            if (userName != null)
            {
                newTile.transform.Find("name").GetComponent<TextMeshProUGUI>().text = userName;
            }
            else
            {
                newTile.transform.Find("name").GetComponent<TextMeshProUGUI>().text = "Versus-X user";
            }
        });
        newTile.transform.Find("ranking").GetComponent<TextMeshProUGUI>().text = counter.ToString();

        Dictionary <string,object> tempDictionary = GetLeaderboardFromTimeframe(data);
        // Tiles are created only for users who have this key, so the score is set for every tile
        // built by AddLeaderboardList.
        if (tempDictionary.ContainsKey(selectedDataPoint.ToString()))
        {
            newTile.transform.Find("score").GetComponent<TextMeshProUGUI>().text = tempDictionary[selectedDataPoint.ToString()].ToString();
        } 

        // Only the top-ranked tile is shown in yellow.
        if(counter == 1)
        {
            //set first place scores to gold color
            newTile.transform.Find("ranking").GetComponent<TextMeshProUGUI>().color = Color.yellow;
            newTile.transform.Find("score").GetComponent<TextMeshProUGUI>().color = Color.yellow;
            newTile.transform.Find("name").GetComponent<TextMeshProUGUI>().color = Color.yellow;
        }
    }

    /// <summary>
    /// Picks one of nine dictionaries on the item by game and timeframe. For any other combination
    /// it returns the new empty dictionary, so every lookup fails and no tiles are built.
    /// </summary>
    private Dictionary<string, object> GetLeaderboardFromTimeframe(UserLeaderboardData item)
    {
        Dictionary<string, object> tempDictionary = new Dictionary<string, object>();

        switch (selectedGame)
        {
            case LeaderboardGame.Global:
                switch (selectedTimeframe)
                {
                    case LeaderboardTimeframe.AllTimeLeaderboard:
                        tempDictionary = item.AllTimeXPLeaderboard;
                        break;
                    case LeaderboardTimeframe.MonthlyLeaderboard:
                        tempDictionary = item.MonthlyXPLeaderboard;
                        break;
                    case LeaderboardTimeframe.WeeklyLeaderboard:
                        tempDictionary = item.WeeklyXPLeaderboard;
                        break;
                }
                break;
            case LeaderboardGame.Golf:
                switch (selectedTimeframe)
                {
                    case LeaderboardTimeframe.AllTimeLeaderboard:
                        tempDictionary = item.AllTimeGolfLeaderboard;
                        break;
                    case LeaderboardTimeframe.MonthlyLeaderboard:
                        tempDictionary = item.MonthlyGolfLeaderboard;
                        break;
                    case LeaderboardTimeframe.WeeklyLeaderboard:
                        tempDictionary = item.WeeklyGolfLeaderboard;
                        break;
                }
                break;
            case LeaderboardGame.Pool:
                switch (selectedTimeframe)
                {
                    case LeaderboardTimeframe.AllTimeLeaderboard:
                        tempDictionary = item.AllTimePoolLeaderboard;
                        break;
                    case LeaderboardTimeframe.MonthlyLeaderboard:
                        tempDictionary = item.MonthlyPoolLeaderboard;
                        break;
                    case LeaderboardTimeframe.WeeklyLeaderboard:
                        tempDictionary = item.WeeklyPoolLeaderboard;
                        break;
                }
                break;
        }

        return tempDictionary;
    }

    private void UpdateGameModeDropdown(LeaderboardGame game)
    {
        // The order of these options defines the mode indices used in SetGameMode and in the
        // SetValueWithoutNotify calls in SetGame.
        List<string> gameOptions = new List<string>();
        gameModeDropdown.ClearOptions();
        switch (game)
        {
            case LeaderboardGame.Global:
                gameOptions.Add("EXPERIENCE");
                break;
            case LeaderboardGame.Golf:
                gameOptions.Add("TARGET GOLF");
                gameOptions.Add("SHRINKING HOLES");
                gameOptions.Add("YARD WIDE");
                gameOptions.Add("PAR 3");
                break;
            case LeaderboardGame.Pool:
                gameOptions.Add("COLOR POOL");
                gameOptions.Add("COMBO POOL");
                gameOptions.Add("PERFECT POTTER");
                gameOptions.Add("SPEED POOL");
                break;
        }
        gameModeDropdown.AddOptions(gameOptions);
    }

    /// <summary>
    /// Gives 1 → "1st", 22 → "22nd", 13 → "13th" and 112 → "112th". Zero and negative numbers come
    /// back with no suffix.
    /// </summary>
    public string GetOrdinal(int number)
    {
        if (number <= 0) return number.ToString(); // Ordinal numbers are typically for positive integers.

        // Handle special cases for 11, 12, and 13
        int lastTwoDigits = number % 100;
        string ordinal;
        // The 11 to 13 check must run first, because 11, 12 and 13 would otherwise get "st", "nd"
        // and "rd" from their last digit.
        if (lastTwoDigits >= 11 && lastTwoDigits <= 13)
        {
            ordinal = "th";
        }
        else
        {
            // Determine the suffix based on the last digit
            switch (number % 10)
            {
                case 1:
                    ordinal = "st";
                    break;
                case 2:
                    ordinal = "nd";
                    break;
                case 3:
                    ordinal = "rd";
                    break;
                default:
                    ordinal = "th";
                    break;
            }
        }

        return number.ToString() + ordinal;   
    }

    //fixes scroll bar after list update
    IEnumerator DelayedScrollBarSet()
    {
        // After half a second, the "NFT Scroll View" child's vertical scrollbar is set to always
        // show.
        yield return new WaitForSeconds(0.5f);
        transform.Find("NFT Scroll View").GetComponent<ScrollRect>().verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.Permanent;
    }

    /// <summary>
    /// Member names serve as dictionary keys, so renaming one changes which stored stat it reads.
    /// The numeric values are not dropdown indices.
    /// </summary>
    public enum LeaderboardDataPoints
    {
        TargetTopScore = 0,
        DecreasingHolesTopScore = 1,
        YardWideTopScore = 2,
        Par3HolesTotal = 3,
        Par3Closest = 4,
        ColorPoolShortestTime = 5,
        ColorPoolMax = 6,
        ComboPoolMaxCombo = 7,
        ComboPoolShortestTime = 8,
        PerfectPottermax = 9,
        SpeedPoolShortestTime = 10,
        SpeedPoolTotalPots = 11,
        ExperiencePoints = 12,
    }

    public enum LeaderboardGame
    {
        Global = 0,
        Golf = 1,
        Pool = 2,
    }

    public enum LeaderboardGameModes
    {
        TargetGolf = 0,
        ShrinkingHoles = 1,
        YardWide = 2,
        Par3 = 3,
        ColorPool = 4,
        ComboPool = 5,
        PerfectPotter = 6,
        SpeedPool = 7,
    }

    public enum LeaderboardTimeframe
    {
        AllTimeLeaderboard = 0,
        MonthlyLeaderboard = 1,
        WeeklyLeaderboard = 2,
    }
}
