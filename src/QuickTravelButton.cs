/*
 * Shows the configured area name on a label and, when the button is clicked, asks the
 * QuickTravelManager singleton to travel to AreaNumber. The field is read at click time, so later
 * changes to it take effect.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuickTravelButton : MonoBehaviour
{
    public int AreaNumber;
    public string AreaName;

    public Button SelectButton;

    [SerializeField] private TextMeshProUGUI nameText; 
    // Start is called before the first frame update

    private void Start()
    {
        nameText.text = AreaName;
        SelectButton.onClick.AddListener(() =>
        {
            QuickTravelManager.Instance.Travel(AreaNumber);
        });
    }
}
