/*
 * Fills the end-of-frame panel with frame scores, XP, skill points and profile details each time
 * it is enabled. The last frame's winner is first shown one frame short, and setFrames later shows
 * the real count and turns on that label's popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameEnd : MonoBehaviour
{
    [SerializeField] private Text winnerName;
    [SerializeField] private Text winnerCoins;
    [SerializeField] private Text winnerSkillPoints;
    [SerializeField] private Text GainedSkillPoints;
    [SerializeField] private RawImage winnerImage;

    [SerializeField] private DynamicTexts levelDynamicText;
    [SerializeField] private Text LevelT;
    [SerializeField] private Text FramesWon;
    [SerializeField] private Text FramesLost;
    public DisplayPopUp lEVELSliderPopUp;
    public Slider LevelSlider;
    public Text gainXP;
    void OnEnable()
    {

        // Grants the frame-win reward only while FrameWon differs from FrameCount.
        if (GameModeSettings.instance.FrameWon != GameModeSettings.instance.FrameCount)
        {

            RewardManager.instance.GetPoolRewardsbyname(PoolGameRewardNames.WinFrame, true);
        }
        levelDynamicText.playerLevel.Value = GameModeSettings.instance.StartLevel;
        // A WhoWonLastFrame of 0 lowers FramesWon by one; otherwise FramesLost is lowered. With
        // FrameWon 3 the label first reads 2, and setFrames later shows 3.
        if (GameModeSettings.instance.WhoWonLastFrame == 0)
        {
            FramesWon.text = (GameModeSettings.instance.FrameWon - 1).ToString() ?? "";
            FramesLost.text = GameModeSettings.instance.FrameOppenentWon.ToString() ?? "";
        }
        else
        {
            FramesLost.text = (GameModeSettings.instance.FrameOppenentWon - 1).ToString() ?? "";
            FramesWon.text = GameModeSettings.instance.FrameWon.ToString() ?? "";
        }

        // The slider's range is the XP needed to level up, and it is filled with the XP gained.
        LevelSlider.maxValue = AccountProfile.instance.PlayerStats.LevelUpXP;
        LevelSlider.value = GameModeSettings.instance.GainedXp;
        gainXP.text = "+" + GameModeSettings.instance.GainedXp.ToString();
        GainedSkillPoints.text = " +" + GameModeSettings.instance.GainedSkillPoints.ToString();
        winnerName.text = AccountProfile.instance.UserData.userName;

        winnerImage.texture = AccountProfile.instance.ProfilePic.mainTexture;
        winnerSkillPoints.text = AccountProfile.instance.PlayerStats.SkillPoints.ToString() ?? "";
    }

    public void setFrames()
    {
        if (GameModeSettings.instance.WhoWonLastFrame == 0)
        {
            // Enables the popup on the label whose count is about to increase, then writes the
            // real total.
            FramesWon.GetComponent<DisplayPopUp>().enabled =true;
            FramesWon.text = GameModeSettings.instance.FrameWon.ToString() ?? "";
        }
        else
        {
            FramesLost.GetComponent<DisplayPopUp>().enabled = true;
            FramesLost.text = GameModeSettings.instance.FrameOppenentWon.ToString() ?? "";
        }
    }
}
