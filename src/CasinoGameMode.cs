/*
 * Abstract base for casino table games. It holds the shared wager and win/loss panels, the fee and
 * the streak, and forwards wallet and streak updates to CasinoManager. Subclasses override
 * StartGame and ResetGameMode and call MoveCardToPosition once per frame to animate cards.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public abstract class CasinoGameMode : MonoBehaviour
{
	public enum GameModes
	{
		HigherOrLower,
		Blackjack
	}

	public GameObject confirmWagerUI;

	public GameObject winLossPanel;

	public TextMeshPro winStreakText;

	public TextMeshProUGUI wagerAmountText;

	public List<Transform> prevCardPositions;

	public GameModes GameMode;

	public bool gameIsActive;

	public int WinStreak;

	public float playFee;

	public virtual void StartGame()
	{
	}

	public virtual void DisplayConfirmWagerPanel()
	{
		confirmWagerUI.SetActive(value: true);
	}

	public virtual void HideConfirmWagerPanel()
	{
		confirmWagerUI.SetActive(value: false);
	}

	public virtual void DisplayWinLossPanel()
	{
		winLossPanel.SetActive(value: true);
	}

	public virtual void HideWinLossPanel()
	{
		winLossPanel.SetActive(value: false);
	}

	public virtual void ResetGameMode()
	{
		gameIsActive = false;
	}

	public int GetWinStreak()
	{
		return WinStreak;
	}

	public void ResetWinStreak()
	{
		CasinoManager.instance.ResetWinStreak(winStreakText, this);
	}

	public void IncrementWinStreak()
	{
		CasinoManager.instance.IncrementWinStreak(winStreakText, this);
		// The label is refreshed here from WinStreak after CasinoManager updates it.
		winStreakText.text = "STREAK: " + GetWinStreak();
	}

	public void UpdateCurrentWallet()
	{
		// Reads the wallet values that the caller has just set on CasinoManager.
		CasinoManager.instance.UpdateCurrentWallet(CasinoManager.instance.currentWallet, CasinoManager.instance.prevWallet, CasinoManager.instance.winAmount, playFee);
	}

	public virtual bool MoveCardToPosition(Transform currentPlayerCard, Transform cardPosition, float transitionSpeed)
	{
		// Each call moves a fraction deltaTime*speed of the remaining distance. Example: at 60 fps
		// with speed 1.5, that is 2.5% per frame, so the card eases in and slows down.
		Vector3 position = Vector3.Lerp(currentPlayerCard.position, cardPosition.position, Time.deltaTime * transitionSpeed);
		Quaternion rotation = Quaternion.Slerp(currentPlayerCard.rotation, cardPosition.rotation, Time.deltaTime * transitionSpeed * 1.25f);
		currentPlayerCard.transform.SetPositionAndRotation(position, rotation);
		bool result = false;
		// The card snaps to the target once it is within 0.005 units, because easing alone would
		// never quite arrive. Callers keep calling until this returns true.
		if (Vector3.Distance(currentPlayerCard.transform.position, cardPosition.position) < 0.005f)
		{
			currentPlayerCard.position = cardPosition.position;
			currentPlayerCard.rotation = cardPosition.rotation;
			result = true;
		}
		return result;
	}
}
