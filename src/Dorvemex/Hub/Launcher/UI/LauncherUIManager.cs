/*
 * Shows and hides one interaction prompt made of a background, a text label and a button. Each
 * call to ShowInteractDisplay rebinds the button, so a click runs only the action from the latest
 * call. An editor context menu command fills in the text and button references by searching the
 * scene.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace dorveMex.Hub.Launcher.UI
{
    public class LauncherUIManager: MonoBehaviour
    {
        [Header("Interaction Panel")]
        [SerializeField] private GameObject interactBackground;
        [SerializeField] private TextMeshProUGUI interactText;
        [SerializeField] private Button interactButton;

        public void ShowInteractDisplay(string displayMessage, Action interact)
        {
            interactBackground.SetActive(true);
            interactText.text = displayMessage;
            interactText.gameObject.SetActive(true);
            // Clearing the old listeners first stops actions from earlier prompts from firing too;
            // a null interact leaves the button doing nothing.
            interactButton.onClick.RemoveAllListeners();
            interactButton.onClick.AddListener(() =>
            {
                interact?.Invoke();
            });
        }

        public void HideInteractDisplay()
        {
            // The button listener is left in place after hiding and is replaced on the next show.
            interactText.gameObject.SetActive(false);
            interactBackground.SetActive(false);
        }

        [ContextMenu("Set References")]
        void SetReferences()
        {
            // Both references come from the child named InteractionText under the object named UI.
            // interactBackground is not set by this command.
            interactText = GameObject.Find("UI").transform.Find("InteractionText").GetComponent<TextMeshProUGUI>();
            interactButton = GameObject.Find("UI").transform.Find("InteractionText").GetComponent<Button>();
        }
    }
}
