/*
 * Sets the rules panel's mode description each time the panel is enabled, based on
 * LauncherManager's gameIndex and modeIndex. The text is either a fixed string or the Rules of an
 * entry in GameModeSettings' golf or pool arcade settings, and it is assigned to
 * rulesDynamicText.modeInfo.Value. Buttons are wired once in Awake: back hides this panel, and the
 * XP button also shows the XP system panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class RulePanel : MonoBehaviour
{
    [Header("Texts")]
    [SerializeField] private TextMeshProUGUI rulesText;
    [SerializeField] private DynamicTexts rulesDynamicText;

    [Header("Buttons")]
    [SerializeField] private Button xpSystemButton;
    [SerializeField] private Button backButton;

    [Header("Panels")]
    [SerializeField] private GameObject wagerPanel;
    [SerializeField] private GameObject xpSystemPanel;

    private void Awake() 
    {
        // Listeners are added once in Awake rather than in OnEnable, so reopening the panel does
        // not stack duplicate handlers.
        SetButtonsListeners();        
    }
    
    private void OnEnable() 
    {
        // The text is rechosen on every enable, so it follows the game and mode selected since the
        // panel was last shown.
        SetRuleText();
    }

    private void SetButtonsListeners()
    {
        xpSystemButton.onClick.AddListener(ShowXpSystemPanel);
        backButton.onClick.AddListener(HideRulesPanel);
    }

    private void SetRuleText()
    {
        // Any gameIndex other than 0, 1, -5 or -6 leaves modeInfo unchanged, so the panel shows
        // whatever text was set last.
        if(LauncherManager.instance.gameIndex == 0)
        {
            // Cases 1 to 3 read GolfArcadeModeSettings entries 0 to 2, one lower than the mode.
            // For example, modeIndex 2 reads entry 1.
            switch (LauncherManager.instance.modeIndex) 
            {
                case 0: //Golf Training
                    rulesDynamicText.modeInfo.Value = "Practice Golf Skills";
                    break;
                case 1: //Golf Arcade
                    rulesDynamicText.modeInfo.Value = GameModeSettings.instance.GolfArcadeModeSettings[0].ArcadeData.Rules;
                    break;
                case 2: //Golf Multiplayer
                    rulesDynamicText.modeInfo.Value = GameModeSettings.instance.GolfArcadeModeSettings[1].ArcadeData.Rules;
                    break; 
                case 3: //Golf Tournaments
                    rulesDynamicText.modeInfo.Value = GameModeSettings.instance.GolfArcadeModeSettings[2].ArcadeData.Rules;
                    break;
                // Modes 4 through 9 all read the same entry, index 3.
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9: //Golf Casino
                    rulesDynamicText.modeInfo.Value = GameModeSettings.instance.GolfArcadeModeSettings[3].ArcadeData.Rules;
                    break;
                // An unlisted modeIndex leaves the value as it was.
                default:
                break;
            }
        }
        else if(LauncherManager.instance.gameIndex == 1)
        {
            // Cases 1 to 4 read PoolArcadeModeSettings entries 0 to 3, again offset by one. Modes
            // 0 and 5 use fixed strings instead of settings.
            switch (LauncherManager.instance.modeIndex) 
            {
                case 0: //Pool Training
                    rulesDynamicText.modeInfo.Value = "Practice Pool Skills";
                    break;
                case 1: //12 Ball Formats
                    rulesDynamicText.modeInfo.Value = GameModeSettings.instance.PoolArcadeModeSettings[0].ArcadeData.Rules;
                    break;
                case 2: //Pool Formats
                    rulesDynamicText.modeInfo.Value = GameModeSettings.instance.PoolArcadeModeSettings[1].ArcadeData.Rules;
                    break;
                case 3: //Pool Tournaments
                    rulesDynamicText.modeInfo.Value = GameModeSettings.instance.PoolArcadeModeSettings[2].ArcadeData.Rules;
                    break; 
                case 4: //Pool Challenge
                    rulesDynamicText.modeInfo.Value = GameModeSettings.instance.PoolArcadeModeSettings[3].ArcadeData.Rules;
                    break;
                case 5: //Pool Multiplayer
                    rulesDynamicText.modeInfo.Value = "Compete against other players!\n\nMake sure you and your opponent are on the same server otherwise you won’t be able to play.\n\nThe player creating the game decides the shot timer (30 sec, 60 sec, or off) and the aim line (on or off).";
                    break; 
                default:
                    break;
            }
        }
        else if(LauncherManager.instance.gameIndex == -5)
        {
            // Only mode 0 sets text here, and other modes keep the previous value.
            if(LauncherManager.instance.modeIndex == 0)
            {
                rulesDynamicText.modeInfo.Value = "Casino: Higher or Lower";
            }
            
        }
        else if(LauncherManager.instance.gameIndex == -6)
        {
            // As in the branch above, only mode 0 changes the text.
            if(LauncherManager.instance.modeIndex == 0)
            {
                rulesDynamicText.modeInfo.Value = "Casino: Blackjack";
            }
            
        }
    }

    private void ShowXpSystemPanel()
    {
        // The XP panel is activated before this object deactivates itself.
        xpSystemPanel.SetActive(true);
        this.gameObject.SetActive(false);
    }

    private void HideRulesPanel()
    {
        this.gameObject.SetActive(false);
    }
}
