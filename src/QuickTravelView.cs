/*
 * Holds named quick-travel destinations and a static instance; Travel(index) raises TravelToArea
 * with that destination's world position for listeners to act on, then locks the cursor.
 */
using UnityEngine;
[System.Serializable]
public class TravelPoints
{
    public Transform TravelArea;
    public string AreaName;
}
public class QuickTravelManager : MonoBehaviour
{
    public TravelPoints[] QuickTravelAreas;
    public static QuickTravelManager Instance;
    [SerializeField] private GameObject QuickTravelButtonPrefab;
    public delegate void TravelHandler(Vector3 Area);
    public static event TravelHandler TravelToArea;
    void Awake()
	{        
        Instance = this;
    }

    void Start()
    {
    }

    public void Travel (int AreaNumber)
	{
        Debug.Log("travel to");
        TravelToArea?.Invoke(QuickTravelAreas[AreaNumber].TravelArea.position);
        Cursor.lockState = CursorLockMode.Locked;        
    }
}
