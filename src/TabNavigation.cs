/*
 * Moves keyboard focus through selectableFields with Tab and wraps back to the start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabNavigation : MonoBehaviour
{
    public List<Selectable> selectableFields;
    public int inputSelected = 0;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // With three fields the index goes 1, 2, then wraps to 0; FieldSelectedManually lets a
            // click set the position the next Tab moves on from.
            inputSelected++;
            if (inputSelected == selectableFields.Count)
            { inputSelected = 0; }
            selectableFields[inputSelected].Select();
        }
    }

    public void FieldSelectedManually(int position)
    {
        inputSelected = position;
    }
}
