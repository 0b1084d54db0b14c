/*
 * Toggles a buildings list with the M key and ties the cursor to it: while the list is shown the
 * cursor is visible and free, and while it is hidden the cursor is invisible and locked. uiOpen
 * records the last state set, so each M press flips it.
 */
using UnityEngine;

public class BuildingsListListener : MonoBehaviour
{
    private GameObject buildingsListUI;
    private bool uiOpen = false;

    void Start()
    {
        // The list is this object's first child, so the object needs at least one child.
        buildingsListUI = transform.GetChild(0).gameObject;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            if (uiOpen)
            {
                HideBuildingsList();
            }
            else
            {
                ShowBuildingsList();
            }
        }
    }

    void ShowBuildingsList()
    {
        buildingsListUI.SetActive(true);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        uiOpen = true;
    }

    /// <summary>
    /// Public, so code outside the key toggle can close the list; resetting uiOpen means the next M
    /// press opens it again.
    /// </summary>
    public void HideBuildingsList()
    {
        buildingsListUI.SetActive(false);
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        uiOpen = false;
    }
}
