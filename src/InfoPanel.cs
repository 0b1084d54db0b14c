/*
 * Writes a short description of the selected game mode into the shared modeInfo localization
 * variable. The game and mode come from LauncherManager's indices. Practice and multiplayer modes
 * use fixed strings, and arcade modes take their title from the golf or pool arcade lists in
 * GameModeSettings. The method depends on dynamicTexts having finished its Awake, because modeInfo
 * is null until then.
 */
using PoolGame.UI.Home;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

public class InfoPanel : HomeMenuPanel
{
    [Header("Dynamic Info Text")]
    [SerializeField] private DynamicTexts dynamicTexts;

    protected override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Game index 0 selects the golf mode list and 1 selects pool. Any other game index, or a mode
    /// index that no case matches, leaves modeInfo unchanged.
    /// </summary>
    private void SetInfoPanel()
    {
        int gameIndex = LauncherManager.instance.gameIndex;
        switch (gameIndex)
        {
            // golf
            case 0:

                // Mode 0 is practice, and modes 1 to 3 read arcade entries 0 to 2 in order. For
                // example, mode 2 shows the title of GolfArcadeModeSettings[1].
                switch (LauncherManager.instance.modeIndex)
                {
                    default:
                        break;
                    case 0:
                        dynamicTexts.modeInfo.Value = "Practice Golf Skills"; 
                        break;
                    case 1:
                        dynamicTexts.modeInfo.Value = GameModeSettings.instance.GolfArcadeModeSettings[0].ArcadeData.Title;
                        break;
                    case 2:
                        dynamicTexts.modeInfo.Value = GameModeSettings.instance.GolfArcadeModeSettings[1].ArcadeData.Title;
                        break;
                    case 3:
                        dynamicTexts.modeInfo.Value = GameModeSettings.instance.GolfArcadeModeSettings[2].ArcadeData.Title;
                        break;
                    case 4:
                        // Modes 4, 5 and 6 all read golf arcade entry 3, so the golf list needs at
                        // least four entries for these modes.
                        dynamicTexts.modeInfo.Value = GameModeSettings.instance.GolfArcadeModeSettings[3].ArcadeData.Title;
                        break;
                    case 5:
                        dynamicTexts.modeInfo.Value = GameModeSettings.instance.GolfArcadeModeSettings[3].ArcadeData.Title;
                        break;
                    case 6:
                        dynamicTexts.modeInfo.Value = GameModeSettings.instance.GolfArcadeModeSettings[3].ArcadeData.Title;
                        break;
                }
                break;
            // pool
            case 1:
                switch (LauncherManager.instance.modeIndex)
                {
                    default:
                        break;
                    case 0:
                        dynamicTexts.modeInfo.Value = "Practice Pool Skills";
                        break;
                    case 1:
                        // Pool modes 1 to 4 read pool arcade entries 0 to 3 in order, and mode 5
                        // uses a fixed multiplayer string instead of a list entry.
                        dynamicTexts.modeInfo.Value = GameModeSettings.instance.PoolArcadeModeSettings[0].ArcadeData.Title;
                        break;
                    case 2:
                        dynamicTexts.modeInfo.Value = GameModeSettings.instance.PoolArcadeModeSettings[1].ArcadeData.Title;
                        break;
                    case 3:
                        dynamicTexts.modeInfo.Value = GameModeSettings.instance.PoolArcadeModeSettings[2].ArcadeData.Title;
                        break;
                    case 4:
                        dynamicTexts.modeInfo.Value = GameModeSettings.instance.PoolArcadeModeSettings[3].ArcadeData.Title;
                        break;
                    case 5:
                        dynamicTexts.modeInfo.Value = "Play Against Other People"; //multiplayer
                        break;
                }
                break;
        }
    }
}
