/*
 * Tracks whether the pointer is over UI and whether the current mouse press began over UI. The
 * meter reads these flags to ignore clicks meant for the interface. It also formats ball distance
 * and stats panel values, converting them to yards when the unit manager's current unit is "yds".
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIManager : MonoBehaviour
{
    private GameController gameController;

    public bool IsHoveringUI { get; private set; }
    public bool IsClickingUI { get; private set; }

    public GameObject mainUI;
    
    [Header("Stats")]
    public TextMeshProUGUI statsBallDistanceText;
    public TextMeshProUGUI distanceToPinText;
    public TextMeshProUGUI prevDistanceToPinText;

    [Header("Round")]
    public TextMeshProUGUI shotsTakenText;
    
    [Header("Accuracy")] 
    public GameObject swipeScreenPrompt;

    public GameObject scoreboard;

    public ForwardBackspinManager forwardBackspinManager;

    private void Awake()
    {
        gameController = transform.parent.parent.GetComponent<GameController>();
    }

    /// <summary>
    /// IsClickingUI turns on only when a press starts over UI, and stays on until release even if
    /// the pointer moves off. A drag that starts on a button therefore never counts as a game
    /// click.
    /// </summary>
    void Update()
    {
        IsPointerOverUI();
        if (IsHoveringUI && Input.GetMouseButtonDown(0))
        {
            IsClickingUI = true;
        }

        if (IsClickingUI && Input.GetMouseButtonUp(0))
        {
            IsClickingUI = false;
        }
    }

    public void IsPointerOverUI()
    {
        IsHoveringUI = EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// The unit is chosen by comparing GetCurrentUnit(0) with "yds". Only in that case is the
    /// distance converted, and either way it is shown with two decimals.
    /// </summary>
    public void UpdateBallDistanceText(float distance)
    {
        float convertedOutput;
        string convertedText;
        if (gameController.GetUnitMeasurementManager().GetCurrentUnit(0) == "yds")
        {
            convertedOutput = gameController.GetUnitMeasurementManager().ConvertMetersToYards(distance);
            convertedText = convertedOutput.ToString("F2");
            statsBallDistanceText.text = convertedText + gameController.GetUnitMeasurementManager().GetCurrentUnit(distance);
        }
        else
        {
            convertedText = distance.ToString("F2");
            statsBallDistanceText.text = convertedText + gameController.GetUnitMeasurementManager().GetCurrentUnit(distance);
        }
    }

    public void UpdateStatsPanelUnits(float distance, float elevation)
    {
        // When both values are zero, "0.00" is written straight away with the unit from
        // GetCurrentUnit(0), and no conversion is done.
        if (distance == 0 && elevation == 0)
        {
            distanceToPinText.text = distance.ToString("F2") + gameController.GetUnitMeasurementManager().GetCurrentUnit(0);
            prevDistanceToPinText.text = elevation.ToString("F2") + gameController.GetUnitMeasurementManager().GetCurrentUnit(0);
            return;
        }
        
        float convertedOutput;
        float convertedOutput2;
        if (gameController.GetUnitMeasurementManager().GetCurrentUnit(0) == "yds")
        {
            convertedOutput = gameController.GetUnitMeasurementManager().ConvertMetersToYards(distance);
            convertedOutput2 = gameController.GetUnitMeasurementManager().ConvertMetersToYards(elevation);
        }
        else
        {
            convertedOutput = distance;
            convertedOutput2 = elevation;
        }
        
        // distanceToPinText receives the distance and prevDistanceToPinText receives the elevation
        // value.
        distanceToPinText.text = convertedOutput.ToString("F2") + gameController.GetUnitMeasurementManager().GetCurrentUnit(distance);
        prevDistanceToPinText.text = convertedOutput2.ToString("F2") + gameController.GetUnitMeasurementManager().GetCurrentUnit(elevation);
    }
}
