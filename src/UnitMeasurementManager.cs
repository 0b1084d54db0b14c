/*
 * Switches displayed distances between meters and yards, remembers the choice in PlayerPrefs under
 * "measurementUnit", and converts values for display. Start loads the saved unit, sets the
 * button's localized label to match, and refreshes the stats panel. Each toggle flips the unit,
 * label and saved preference together, then redraws the stats panel with the last shot's distance
 * and elevation, and the Par 3 readouts in arcade par-3 mode.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;

public class UnitMeasurementManager : MonoBehaviour
{
    GameController gameController;

    [SerializeField] TextMeshProUGUI buttonText;
    [SerializeField] LocalizeStringEvent unitStringEvent;

    private string currentUnit = "m";

    LocalizedString metricLocalizedString;
    LocalizedString imperialLocalizedString;

    private const float yardsMultiplier = 1.09361f;
    private const float footMultiplier = 3.28083f;

    // Start is called before the first frame update
    void Start()
    {
        // Expects the GameController two levels up the hierarchy; otherwise it is null and the UI
        // refresh below throws.
        gameController = transform.parent.parent.GetComponent<GameController>();
        
        metricLocalizedString = new LocalizedString("dorveMex_String_Table", "Metric Measurement Button");
        imperialLocalizedString = new LocalizedString("dorveMex_String_Table", "Imperial Measurement Button");

        currentUnit = PlayerPrefs.GetString("measurementUnit");

        if (currentUnit == "m")
            unitStringEvent.StringReference = metricLocalizedString;
        else if (currentUnit == "yds")
            unitStringEvent.StringReference = imperialLocalizedString;
        else
        {
            // A missing or unrecognized saved value falls back to meters and is written back.
            unitStringEvent.StringReference = metricLocalizedString;
            currentUnit = "m";
            PlayerPrefs.SetString("measurementUnit", "m");
        }

        gameController.GetUIManager().UpdateStatsPanelUnits(0.0f, 0.0f);
    }

    public float ConvertMetersToYards(float meters)
    {
        // In yard mode, anything under one yard (1.09361 m) is given in feet instead: 0.5 m gives
        // 1.64 ft, while 10 m gives 10.94 yds.
        if (currentUnit == "yds" && meters < yardsMultiplier)
            return meters * footMultiplier;
        else
            return meters * yardsMultiplier;
    }

    public string GetCurrentUnit(float distance = 0.0f)
    {
        // Uses the same under-a-yard threshold as ConvertMetersToYards so label and value agree; a
        // zero distance reports the base unit.
        if (distance != 0.0f && currentUnit == "yds" && distance < yardsMultiplier)
            return "ft";
        
        return currentUnit;
    }

    public void ToggleMeasurementUnits()
    {
        if (currentUnit == "m")
        {
            currentUnit = "yds";
            unitStringEvent.StringReference = imperialLocalizedString;
            PlayerPrefs.SetString("measurementUnit", "yds");
        }
        else
        {
            currentUnit = "m";
            unitStringEvent.StringReference = metricLocalizedString;
            PlayerPrefs.SetString("measurementUnit", "m");
        }

        // Redraws the stats panel with the last shot's values so they appear in the new unit right
        // away.
        gameController.GetUIManager().UpdateStatsPanelUnits(gameController.GetShotManager().lastDistance, gameController.GetShotManager().lastElevation);

        if (ModeSelector.IsArcadePar3Mode())
        {
            gameController.GetPar3Manager().UpdateDistanceElevationUI();
            gameController.GetPar3Manager().UpdatePrevDistanceFlagText(gameController.GetPar3Manager().prevDistance);
        }
    }
}
