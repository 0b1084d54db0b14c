/*
 * Caches typed handles to the variables in the "global" group of the localization
 * persistent-variables source, so other components can set their Value and localized strings that
 * reference them are refreshed. Awake looks up each variable by name and casts it with as. A
 * missing name, or a variable of another type, leaves that field null. Components such as
 * InfoPanel and PlayerProfileUI reach these handles through a serialized reference, and they can
 * use them only after this Awake has run.
 */
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

public class DynamicTexts : MonoBehaviour
{
    /// <summary>
    /// Hidden from the inspector because Awake assigns every handle, which overwrites anything
    /// serialized here.
    /// </summary>
    [HideInInspector]
    public FloatVariable totalDownloadSize;
    [HideInInspector]
    public FloatVariable downloadPercentage;
    [HideInInspector]
    public FloatVariable wagerAmount;
    [HideInInspector]
    public FloatVariable distanceToPin;
    [HideInInspector]
    public FloatVariable pinElevation;
    [HideInInspector]
    public FloatVariable prevBallDistanceToPin;
    [HideInInspector]
    public IntVariable playerLevel;
    [HideInInspector]
    public IntVariable playerSkillPoints;
    [HideInInspector]
    public IntVariable ballID;
    [HideInInspector]
    public IntVariable nextBallToPot;
    [HideInInspector]
    public IntVariable nextBall;
    [HideInInspector]
    public IntVariable frameCount;
    [HideInInspector]
    public IntVariable totalFrames;
    [HideInInspector]
    public StringVariable gameName;
    [HideInInspector]
    public StringVariable modeInfo;
    [HideInInspector]
    public StringVariable releaseVersion;
    [HideInInspector]
    public StringVariable unit;
    [HideInInspector]
    public StringVariable otherPlayerName;
    [HideInInspector]
    public ULongVariable downloadedBytes;
    /// <summary>
    /// The handles point at the shared global variables, so every DynamicTexts instance gets the
    /// same objects. A value set through one instance is seen through all of them.
    /// </summary>
    private void Awake()
    {
        // Get the SmartFormat extension that supports PersistentVariables
        var persistenVariablesSource = LocalizationSettings.StringDatabase.SmartFormatter.GetSourceExtension<PersistentVariablesSource>();

        // Get the collection that contains our variables
        totalDownloadSize = persistenVariablesSource["global"]["totalDownloadSize"] as FloatVariable;
        downloadPercentage = persistenVariablesSource["global"]["downloadPercentage"] as FloatVariable;
        distanceToPin = persistenVariablesSource["global"]["distanceToPin"] as FloatVariable;
        pinElevation = persistenVariablesSource["global"]["pinElevation"] as FloatVariable;
        prevBallDistanceToPin = persistenVariablesSource["global"]["prevBallDistanceToPin"] as FloatVariable;
        wagerAmount = persistenVariablesSource["global"]["wagerAmount"] as FloatVariable;
        playerLevel = persistenVariablesSource["global"]["playerLevel"] as IntVariable;
        playerSkillPoints = persistenVariablesSource["global"]["playerSkillPoints"] as IntVariable;
        ballID = persistenVariablesSource["global"]["ballID"] as IntVariable;
        nextBallToPot = persistenVariablesSource["global"]["nextBallToPot"] as IntVariable;
        nextBall = persistenVariablesSource["global"]["nextBall"] as IntVariable;
        frameCount = persistenVariablesSource["global"]["frameCount"] as IntVariable;
        totalFrames = persistenVariablesSource["global"]["totalFrames"] as IntVariable;
        gameName = persistenVariablesSource["global"]["gameName"] as StringVariable;
        modeInfo = persistenVariablesSource["global"]["modeInfo"] as StringVariable;
        releaseVersion = persistenVariablesSource["global"]["releaseVersion"] as StringVariable;
        unit = persistenVariablesSource["global"]["unit"] as StringVariable;
        otherPlayerName = persistenVariablesSource["global"]["otherPlayerName"] as StringVariable;
        // Uses the unsigned 64-bit variable type, so byte counts beyond int range still fit.
        downloadedBytes = persistenVariablesSource["global"]["downloadedBytes"] as ULongVariable;
    }
}
