/*
 * Shows the first command-line argument after the program path in a UI Text, if one was given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArgsCheck : MonoBehaviour
{
    public Text t;

    void Start()
    {
        string[] stringArgs = System.Environment.GetCommandLineArgs();

        if (stringArgs.Length > 1)
            t.text = stringArgs[1];
    }

}
