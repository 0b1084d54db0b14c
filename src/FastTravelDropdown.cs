/*
 * Shows and hides the dropdown's "Template" child directly: clicking the control or pressing Space
 * toggles it, and a left mouse press outside the open list closes it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FastTravelDropdown : TMP_Dropdown, IPointerClickHandler
{
    public GameObject dropdownList;

    private void Start()
    {
        // Looks up the child by the name "Template" and starts with it hidden.
        dropdownList = transform.Find("Template").gameObject;
        dropdownList.SetActive(false);

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        ToggleDropdown();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            ToggleDropdown();
        }

        if (Input.GetMouseButtonDown(0))
        {
            if (dropdownList.activeSelf)
            {
                // Uses the overload without a camera, which matches a Screen Space - Overlay
                // canvas.
                if (!RectTransformUtility.RectangleContainsScreenPoint(dropdownList.GetComponent<RectTransform>(), Input.mousePosition))
                {
                    dropdownList.SetActive(false);

                }
            }
        }
    }


    private void ToggleDropdown()
    {
        dropdownList.SetActive(!dropdownList.activeSelf);
    }
}
