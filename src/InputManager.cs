/*
 * Switches shot input between swipe and three-click control and saves the choice in PlayerPrefs
 * under "inputMethod". Start restores the saved or default method, and ToggleInputMethod flips it.
 * SetInputMethod enables one manager, disables the other, swaps their UI and updates the localized
 * label.
 */
using UnityEngine;
using UnityEngine.Localization;
using TMPro;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Tables;

public class InputManager : MonoBehaviour
{
	private GameController gameController;

	public string currentInput;

	private TextMeshProUGUI currentInputText;
	private LocalizeStringEvent currentInputTextEvent;
	private LocalizedString currentLocalizedString;

	private Coroutine fadeRoutine;


	private void Awake()
	{
		// The GameController is expected two levels above this object. Awake runs before Start, so
		// the label references are ready when Start calls SetInputMethod.
		gameController = transform.parent.parent.GetComponent<GameController>();

		currentInputText = gameController.transform.Find("Canvas").Find("Main").Find("CurrentInputText")
		                                 .GetComponent<TextMeshProUGUI>();
		currentInputTextEvent = currentInputText.GetComponent<LocalizeStringEvent>();
	}

	private void Start()
	{
		// The saved method is used if present; otherwise the else branch falls back to
		// currentInput.
		string inputMethod = PlayerPrefs.GetString("inputMethod", "");

		// A saved value other than "Swipe" or "Click" matches no case, so no input method is
		// applied.
		if (inputMethod != "")
		{
			switch (inputMethod)
			{
				case "Swipe":
					SetInputMethod("Swipe");

					break;
				case "Click":
					SetInputMethod("Click");

					break;
			}
		}
		else
		{
			// With nothing saved, a currentInput that is neither value defaults to Swipe.
			if (currentInput == "Swipe")
			{
				SetInputMethod("Swipe");
			}
			else
			{
				if (currentInput == "Click")
				{
					SetInputMethod("Click");
				}
				else
				{
					SetInputMethod("Swipe");
				}
			}
		}
	}


	public void ToggleInputMethod()
	{
		// Toggling is ignored while a three-click swing is in progress. A currentInput that is
		// neither value also leaves everything unchanged.
		if (gameController.GetThreeClickManager().isRunning)
		{
			return;
		}

		if (currentInput == "Swipe")
		{
			SetInputMethod("Click");
		}
		else
		{
			if (currentInput == "Click")
			{
				SetInputMethod("Swipe");
			}
		}
	}

	public void SetInputMethod(string input)
	{
		// The value is stored even when it matches neither branch, in which case no manager, UI or
		// saved preference changes.
		currentInput = input;
		if (currentInput == "Swipe")
		{
			gameController.GetSwingManager().enabled = true;
			gameController.GetSwingManager().accuracyUI.SetActive(true);

			//Turn off ThreeClick
			gameController.GetThreeClickManager().uiHolder.SetActive(false);
			// Three-click state is reset before its manager is disabled.
			gameController.GetThreeClickManager().ResetThreeClick();
			gameController.GetThreeClickManager().enabled = false;

			//Text that shows current intup method
			currentLocalizedString =
				new LocalizedString("dorveMex_String_Table", "Swipe Current Input Text");
			currentInputTextEvent.StringReference = currentLocalizedString;


			PlayerPrefs.SetString("inputMethod", "Swipe");
		}

		if (currentInput == "Click")
		{
			gameController.GetThreeClickManager().enabled = true;
			gameController.GetThreeClickManager().uiHolder.SetActive(true);
			gameController.GetSwingManager().accuracyUI.SetActive(false);

			//Turn off swipe
			gameController.GetSwingManager().enabled = false;

			//Text that shows current intup method
			currentLocalizedString =
				new LocalizedString("dorveMex_String_Table", "ThreeClick Current Input Text");
			currentInputTextEvent.StringReference = currentLocalizedString;

			//Save
			PlayerPrefs.SetString("inputMethod", "Click");
		}
	}
}
