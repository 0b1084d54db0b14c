/*
 * Animates up to two trailing dots on this object's TextMeshPro text every half second, and starts
 * a fresh cycle each time the object is enabled.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class LoadingTextUpdater : MonoBehaviour
{
    private TextMeshProUGUI loadingText;

    private int activeDots;

    private void Awake()
    {
        loadingText = GetComponent<TextMeshProUGUI>();
    }

    private void OnEnable()
    {
        activeDots = 1;
        StartCoroutine(LoadingTextUpdaterCO());
    }

    private IEnumerator LoadingTextUpdaterCO()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);

            var finalText = "";
            // Starting from Loading, the text becomes Loading., then Loading.., then state 3 cuts
            // the last two characters back to Loading. It edits whatever text is current,
            // including text set by other code.
            switch (activeDots)
            {
                case 3:
                    finalText = loadingText.text.Substring(0, loadingText.text.Length - 2);
                    activeDots = 1;
                    break;
                case 2:
                    finalText = loadingText.text += ".";
                    activeDots = 3;
                    break;
                case 1:
                    finalText = loadingText.text += ".";
                    activeDots = 2;
                    break;
            }

            loadingText.text = finalText;
        }
    }
}
