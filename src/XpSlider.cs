/*
 * Drives an XP slider from AccountProfile. On account load it waits until the profile is
 * initialised, then animates the value toward PlayerXP and sets the maximum to LevelUpXP. On
 * level-up it zeroes the value, updates both and refreshes the profile UI. It subscribes to events
 * only while enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class XpSlider : MonoBehaviour {
    [SerializeField] private Slider XPSlider; // The slider component for XP
    readonly float constant = 0.2f;

    private void OnEnable() {
        AccountProfile.OnLevelUp += AccountProfile_OnLevelUp;
        AccountProfile.AccountLoaded += AccountProfile_AccountLoaded;
    }

    private void OnDisable() {
        AccountProfile.OnLevelUp -= AccountProfile_OnLevelUp;
        AccountProfile.AccountLoaded -= AccountProfile_AccountLoaded;

    }

    private void AccountProfile_AccountLoaded() {
        StartCoroutine(InitCO());
    }

    private void AccountProfile_OnLevelUp() {

        XPSlider.value = 0;
        SetMaxValue();
        SetSliderValue();
        PlayerProfileUI.instance.SetPlayer();
    }

    private IEnumerator InitCO() {
        yield return new WaitUntil(() => AccountProfile.instance.IsInit);
        SetSliderValue();
        SetMaxValue();
    }

    

    /// <summary>
    /// Every running SetSliderValueCO shares this timer, so starting another one restarts the lerp
    /// of any still running.
    /// </summary>
    float waitTime;
    public void SetSliderValue() {
        StartCoroutine(SetSliderValueCO());
    }

    public IEnumerator SetSliderValueCO() {
        waitTime = 0;
        // waitTime rises 0.2 per second, so the loop lasts about five seconds. The lerp factor
        // grows from 0 to 1, so the value closes on PlayerXP ever faster.
        while (waitTime <= 1f) {
            XPSlider.value = Mathf.Lerp(XPSlider.value, AccountProfile.instance.PlayerStats.PlayerXP, waitTime);
            waitTime += constant * Time.deltaTime;
            yield return null;
        }
    }


    public void SetMaxValue() {
        XPSlider.maxValue = AccountProfile.instance.PlayerStats.LevelUpXP;
    }
}
