/*
 * Copies TextToCopy's text into ThisText every frame, assigning only when the two differ.
 */
using TMPro;
using UnityEngine;

public class TextCopy : MonoBehaviour
{
    [SerializeField]
    private TMP_Text TextToCopy;
    [SerializeField]
    private TMP_Text ThisText;
    // Update is called once per frame
    void Update()
    {
        if(ThisText.text != TextToCopy.text)
        {
            ThisText.text = TextToCopy.text;
        }
    }
}
