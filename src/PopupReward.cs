/*
 * Shows a reward popup whose message, XP, token and skill-point rows are chosen by the Show flags,
 * which callers must set before activating the object. OnEnable applies the flags and OnDisable
 * clears them along with the rows, so each showing starts blank. ResetColor, ChangeToLostColor and
 * ChangeToStrikeThroughText restyle the Message, XP and SkillPoint texts; Tokens is never
 * restyled.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PopupReward : MonoBehaviour
{
    public GameObject MessageHolder;
    public GameObject XPHolder;
    public GameObject TokensHolder;
    public GameObject SkillPointHolder;
    public TextMeshProUGUI Message;
    public TextMeshProUGUI XP;
    public TextMeshProUGUI Tokens;
    public TextMeshProUGUI SkillPoint;

    public bool ShowMessage;
    public bool ShowXP;
    public bool ShowTokens;
    public bool ShowSkillPoint;

    public string MessageSFX;
    public string XPeSFX;
    public string TokenseSFX;
    public string SkillPointeSFX;

    public bool AlreadyActive;

    public TimeDisabler Timer;

    /// <summary>
    /// Clearing the flags here means a later enable shows no rows unless the caller sets the flags
    /// again first.
    /// </summary>
    public void OnDisable()
    {
        AlreadyActive = false;
        ShowMessage = false;
        MessageHolder.SetActive(false);
        ShowXP = false;
        XPHolder.SetActive(false);
        ShowTokens = false;
        TokensHolder.SetActive(false);
        ShowSkillPoint = false;
        SkillPointHolder.SetActive(false);
    }

    public void OnEnable()
    {
        AlreadyActive = true;

        MessageHolder.SetActive(false);
        XPHolder.SetActive(false);
        TokensHolder.SetActive(false);
        SkillPointHolder.SetActive(false);

        MessageHolder.SetActive(ShowMessage);
        XPHolder.SetActive(ShowXP);
        TokensHolder.SetActive(ShowTokens);
        SkillPointHolder.SetActive(ShowSkillPoint);

        // Falls back to a TimeDisabler on this same object when none was assigned.
        if (Timer == null)
            Timer = GetComponent<TimeDisabler>();

        // Colors are reset on every showing so that a lost-color fade from an earlier showing does
        // not carry over.
        ResetColor();
    }

    public Color lostColor = new Color(1f, 0.3f, 0.31f);

    public void ResetColor()
    {
        Color active = new Color(255f/255f, 255f/255f, 255f/255f);
        Message.color = active;
        SkillPoint.color = active;
        XP.color = active;
    }

    public IEnumerator ChangeToLostColor()
    {
        float transitionSpeed = 0.1f;

        // Each frame moves every color a tenth of the remaining way toward lostColor, so the steps
        // shrink as it nears; the loop ends only once Message compares equal to lostColor, and XP
        // and SkillPoint are stepped alongside it.
        while (Message.color != lostColor)
        {
            Message.color = Color.Lerp(Message.color, lostColor, transitionSpeed);
            XP.color = Color.Lerp(XP.color, lostColor, transitionSpeed);
            SkillPoint.color = Color.Lerp(SkillPoint.color, lostColor, transitionSpeed);

            yield return null;
        }
    }

    public void ChangeToStrikeThroughText()
    {
        // Wraps each text in TextMeshPro strike-through tags; calling this again nests a second
        // pair around the first.
        Message.text = "<s>" + Message.text + "</s>";
        XP.text = "<s>" + XP.text + "</s>";
        SkillPoint.text = "<s>" + SkillPoint.text + "</s>";
    }

}
