using Photon.Pun;
using UnityEngine;

public class MinimapManager : MonoBehaviour
{
    public static MinimapManager instance;
    public RectTransform minimapMask; // The mask
    public RectTransform playerCenter;
    public RectTransform playerIcon; // Player's icon on the minimap
    private Vector2 minimapSize; // Size of the minimap (mask size)
    private Vector2 minimapCenter;

    void Start()
    {
        instance = this;
        // Size is read once at start, so a later resize of the mask is not picked up.
        minimapSize = minimapMask.rect.size; // Get the mask size
        // Calculate the center position dynamically using the size
        minimapCenter = new Vector2(
            minimapMask.rect.width / 2f,
            minimapMask.rect.height / 2f
        );
    }

    void Update()
    {
        
        // Nothing moves until both transforms are assigned.
        if (playerIcon == null || playerCenter == null) { return; }

        Vector2 position = playerIcon.localPosition;
        // Moves the map opposite the icon's offset from the mask's centre, so an icon at (40, -10)
        // under a 100 x 100 mask gives (10, 60).
        playerCenter.localPosition = -position;
        playerCenter.anchoredPosition = minimapCenter - position;
    }
}
