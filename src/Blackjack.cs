/*
 * Runs a single-player blackjack table that deals cards from a fixed, pre-shuffled sequence stored
 * on disk, so the deal order carries over between sessions. StartGame wires the UI buttons, loads
 * the sequence and shows the first card. Each Hit goes through the confirm panel, which charges
 * the fee once per round and animates a new card into place before its value is added to the hand.
 * On a bust, aces can drop the total by 10 one at a time. Sticking on 16 to 21, or reaching 21,
 * pays a fixed profit. The win/loss panel's Continue button resets state and starts the next
 * round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Blackjack : CasinoGameMode
{
	public GameObject blackjackChoiceUI;

	public GameObject blackjackBackUI;

	/// <summary>
	/// The card shown on the table at the start of a round; it is also counted in cardsInHand and
	/// currentHand.
	/// </summary>
	public CasinoPlayingCard currentTopCard;

	/// <summary>
	/// The card most recently drawn by a Hit; Update moves it from the draw stack to cardPosition.
	/// </summary>
	public CasinoPlayingCard currentPlayerCard;

	public CasinoPlayingCard.CardNumbers currentCardSymbol;

	/// <summary>
	/// Prefabs in deal order, built from presetCardList by GetPresetCardListObjs; currentListIndex
	/// walks through it and wraps to 0.
	/// </summary>
	public List<GameObject> presetCardListObj;

	/// <summary>
	/// Every card counted this round, oldest first; ace trimming and the previous-cards display
	/// read it.
	/// </summary>
	public List<CasinoPlayingCard.CardNumbers> cardsInHand;

	public TextMeshPro stickingPaysText;

	public TextMeshPro currentHandText;

	private Transform cardPosition;

	private Transform cardDrawPosition;

	/// <summary>
	/// While false, Update moves currentPlayerCard one step per frame; DrawPlayerCard waits for it
	/// to become true again.
	/// </summary>
	private bool isCardInPosition = true;

	private float transitionSpeed = 1.5f;

	/// <summary>
	/// Position in presetCardListObj. It is saved to PlayerPrefs under "BlackjackListIndex" before
	/// wrapping, so a saved value can equal the list length; StartGame wraps it after loading.
	/// </summary>
	public int currentListIndex;

	private JObject presetCardList;

	/// <summary>
	/// Running total of the cards' priority values, reduced by 10 for each ace trimmed.
	/// </summary>
	private int currentHand;

	/// <summary>
	/// Makes PlaceBet charge the fee only once per round, however many Hits are confirmed.
	/// </summary>
	private bool betPlaced;

	/// <summary>
	/// Whether a first, second or further ace has already been counted down by 10 this round;
	/// ResetGameMode clears all three.
	/// </summary>
	private bool trimmedAce1;

	private bool trimmedAce2;

	private int extraTrimmedAces;

	private void Start()
	{
		cardsInHand = new List<CasinoPlayingCard.CardNumbers>();
	}

	private void Update()
	{
		if (!isCardInPosition)
		{
			isCardInPosition = MoveCardToPosition(currentPlayerCard.transform, cardPosition, transitionSpeed);
		}
	}

	public override void StartGame()
	{
		base.StartGame();
		if (!gameIsActive)
		{
			// Controls are activated only when no round is running, so PlayAgain, which sets
			// gameIsActive first, skips this.
			StartCoroutine(CasinoManager.instance.ActivateGameplayControls(this));
		}
		// Without enough funds, Hit and Stick lose their listeners and do nothing, but the table
		// is still set up and a top card is still drawn.
		if (CasinoManager.instance.currentWallet >= playFee)
		{
			Button hitButton = blackjackChoiceUI.transform.Find("Hit Button").GetComponent<Button>();
			// Listeners are cleared before being added because StartGame runs again every round;
			// without this, each click would fire once per round played.
			hitButton.onClick.RemoveAllListeners();
			hitButton.onClick.AddListener(TriggerHitMe);
			Button stickButton = blackjackChoiceUI.transform.Find("Stick Button").GetComponent<Button>();
			stickButton.onClick.RemoveAllListeners();
			stickButton.onClick.AddListener(TriggerStick);
		}
		else
		{
			blackjackChoiceUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "YOU DO NOT HAVE THE FUNDS TO PLAY AT THIS TABLE.";
			blackjackChoiceUI.transform.Find("Hit Button").GetComponent<Button>().onClick.RemoveAllListeners();
			blackjackChoiceUI.transform.Find("Stick Button").GetComponent<Button>().onClick.RemoveAllListeners();
		}
		Button backButton = blackjackBackUI.GetComponent<Button>();
		backButton.onClick.RemoveAllListeners();
		backButton.onClick.AddListener(CasinoManagerDeactivateTrigger);
		Button yesButton = confirmWagerUI.transform.Find("Yes Button").GetComponent<Button>();
		yesButton.onClick.RemoveAllListeners();
		Button noButton = confirmWagerUI.transform.Find("No Button").GetComponent<Button>();
		noButton.onClick.RemoveAllListeners();
		noButton.onClick.AddListener(DeclineConfirm);
		Button continueButton = winLossPanel.transform.Find("Continue Button").GetComponent<Button>();
		continueButton.onClick.RemoveAllListeners();
		continueButton.onClick.AddListener(PlayAgain);
		cardPosition = transform.Find("Positions/CardPosition");
		cardDrawPosition = transform.Find("CardStack/TopCardPositionHolder");
		// The sequence is reloaded from disk on every start, and currentListIndex is restored from
		// PlayerPrefs.
		LoadPresetCardListJSON();
		if (currentListIndex >= presetCardListObj.Count)
		{
			currentListIndex = 0;
		}
		// The hand holds a single card at this point, so sticking stays blocked until
		// CheckCardBust sees a total of 16 or more.
		DisableStickButton();
		DrawTopCard();
	}

	private void PlayAgain()
	{
		if (currentPlayerCard != null)
		{
			UnityEngine.Object.Destroy(currentPlayerCard.gameObject);
			currentPlayerCard = null;
		}
		if (currentTopCard != null)
		{
			UnityEngine.Object.Destroy(currentTopCard.gameObject);
			currentTopCard = null;
		}
		winLossPanel.SetActive(value: false);
		blackjackChoiceUI.SetActive(value: true);
		// ResetGameMode advances the deal index, so StartGame's DrawTopCard takes the next card in
		// the sequence.
		ResetGameMode();
		gameIsActive = true;
		StartGame();
	}

	private void EnableStickButton()
	{
		blackjackChoiceUI.transform.Find("Stick Button").GetComponent<Button>().enabled = true;
		blackjackChoiceUI.transform.Find("Stick Button/Disabled Sprite").gameObject.SetActive(value: false);
	}

	private void DisableStickButton()
	{
		blackjackChoiceUI.transform.Find("Stick Button").GetComponent<Button>().enabled = false;
		blackjackChoiceUI.transform.Find("Stick Button/Disabled Sprite").gameObject.SetActive(value: true);
	}

	private void CasinoManagerDeactivateTrigger()
	{
		StartCoroutine(CasinoManager.instance.DeactivateGameplayControls(this));
	}

	private void DeclineConfirm()
	{
		blackjackChoiceUI.SetActive(value: true);
		confirmWagerUI.SetActive(value: false);
	}

	private void TriggerHitMe()
	{
		// The wager line is appended only while gameIsActive is already set.
		confirmWagerUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "You choose to (HIT) with a hand of (" + currentHand + ")";
		if (gameIsActive)
		{
			TextMeshProUGUI messageText = confirmWagerUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>();
			messageText.text = messageText.text + "\nYou will wager (" + playFee + " $RALVOTIX)";
		}
		blackjackChoiceUI.SetActive(value: false);
		Button yesButton = confirmWagerUI.transform.Find("Yes Button").GetComponent<Button>();
		yesButton.onClick.RemoveAllListeners();
		// Confirming runs PlaceBet first, which charges only on the round's first Hit, and then
		// starts the draw.
		yesButton.onClick.AddListener(PlaceBet);
		yesButton.onClick.AddListener(TriggerDrawPlayerCard);
		DisplayConfirmWagerPanel();
		gameIsActive = true;
	}

	private void TriggerStick()
	{
		confirmWagerUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "You choose to (STICK) with a hand of (" + currentHand + ")";
		if (gameIsActive)
		{
			TextMeshProUGUI messageText = confirmWagerUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>();
			messageText.text = messageText.text + "\nYou will wager  (" + playFee + " $RALVOTIX)";
		}
		blackjackChoiceUI.SetActive(value: false);
		Button yesButton = confirmWagerUI.transform.Find("Yes Button").GetComponent<Button>();
		yesButton.onClick.RemoveAllListeners();
		// Sticking charges nothing here and goes straight to CheckCardWin, which pays only for
		// totals 16 to 21.
		yesButton.onClick.AddListener(CheckCardWin);
		DisplayConfirmWagerPanel();
		gameIsActive = true;
	}

	private void PlaceBet()
	{
		if (!betPlaced)
		{
			CasinoManager.instance.prevWallet = CasinoManager.instance.currentWallet;
			// winAmount is set to the negative fee so that UpdateCurrentWallet reports the charge.
			CasinoManager.instance.currentWallet -= playFee;
			CasinoManager.instance.winAmount = -playFee;
			UpdateCurrentWallet();
			betPlaced = true;
		}
	}

	private void DrawTopCard()
	{
		if (currentTopCard != null)
		{
			UnityEngine.Object.Destroy(currentTopCard.gameObject);
			currentTopCard = null;
		}
		StartCoroutine(UpdatePrevCards());
		// The top card takes the current index without advancing it; DrawPlayerCard advances
		// before each Hit, so the top card and the drawn cards never share an index.
		GameObject card = UnityEngine.Object.Instantiate<GameObject>(presetCardListObj[currentListIndex], transform.Find("Cards"));
		card.transform.position = cardPosition.position;
		currentTopCard = card.GetComponent<CasinoPlayingCard>();
		currentCardSymbol = card.GetComponent<CasinoPlayingCard>().CardNumber;
		cardsInHand.Add(currentTopCard.CardNumber);
		// SetOddsText reads currentHand, which is updated only two lines later, so the displayed
		// payout reflects the total before this card.
		SetOddsText(currentTopCard);
		SetWagerAmountText();
		currentHand += card.GetComponent<BlackjackPlayingCard>().priority;
		currentHandText.text = "CURRENT HAND\n" + currentHand;
	}

	private IEnumerator UpdatePrevCards()
	{
		StartCoroutine(ClearPrevCards());
		// The copy is reversed so index 0 is the newest card, which is skipped because it is shown
		// as the main card. Example: hand [Five, King, Two] gives [Two, King, Five]; King is
		// placed at slot 0's position and Five at slot 1's.
		List<CasinoPlayingCard.CardNumbers> tmpCardsInHand = new List<CasinoPlayingCard.CardNumbers>(cardsInHand);
		tmpCardsInHand.Reverse();
		for (int i = 1; i < tmpCardsInHand.Count; i++)
		{
			// This runs alongside ClearPrevCards, not after it. Both wait 0.1 seconds per step, so
			// old cards are removed while new ones appear.
			yield return new WaitForSeconds(0.1f);
			GameObject prevCardObj = null;
			foreach (GameObject allBlackjackCardPrefab in CasinoManager.instance.allBlackjackCardPrefabs)
			{
				// If several prefabs share a card number, the last match in
				// allBlackjackCardPrefabs is used.
				if (allBlackjackCardPrefab.GetComponent<CasinoPlayingCard>().CardNumber == tmpCardsInHand[i])
				{
					prevCardObj = allBlackjackCardPrefab;
				}
			}
			// The card is parented to slot i but placed at slot i-1's position. prevCardPositions
			// needs at least as many slots as cards in hand minus one.
			GameObject prevCard = UnityEngine.Object.Instantiate<GameObject>(prevCardObj, prevCardPositions[i].transform);
			prevCard.transform.position = prevCardPositions[i - 1].transform.position;
			prevCard.transform.localEulerAngles = Vector3.zero;
		}
	}

	private IEnumerator ClearPrevCards()
	{
		foreach (Transform prevCardPosition in prevCardPositions)
		{
			// Child 0 of each slot is always kept; only the card at child 1 is removed. The count
			// is checked again after the wait because another coroutine may already have removed
			// it.
			if (prevCardPosition.childCount > 1)
			{
				yield return new WaitForSeconds(0.1f);
				if (prevCardPosition.childCount > 1)
				{
					UnityEngine.Object.Destroy(prevCardPosition.GetChild(1).gameObject);
				}
			}
		}
	}

	private void SetOddsText(CasinoPlayingCard newCard)
	{
		// Totals below 16 or above 21 show 0; the table matches the profits paid in CheckCardWin.
		float stickingPays = 0f;
		if (currentHand == 16)
		{
			stickingPays = 1f;
		}
		else if (currentHand == 17)
		{
			stickingPays = 10f;
		}
		else if (currentHand == 18)
		{
			stickingPays = 50f;
		}
		else if (currentHand == 19)
		{
			stickingPays = 100f;
		}
		else if (currentHand == 20)
		{
			stickingPays = 200f;
		}
		else if (currentHand == 21)
		{
			stickingPays = 300f;
		}
		stickingPaysText.text = "STICKING PAYS\n" + stickingPays + " RALVOTIX";
	}

	private void SetWagerAmountText()
	{
		wagerAmountText.text = "WAGER AMOUNT: " + playFee + " $RALVOTIX";
	}

	private void TriggerDrawPlayerCard()
	{
		StartCoroutine(DrawPlayerCard());
	}

	private IEnumerator DrawPlayerCard()
	{
		if (currentPlayerCard != null)
		{
			UnityEngine.Object.Destroy(currentPlayerCard.gameObject);
			currentPlayerCard = null;
		}
		// The index advances before the card is instantiated, so the first Hit of a round deals
		// the card after the top card.
		currentListIndex++;
		PlayerPrefs.SetInt("BlackjackListIndex", currentListIndex);
		if (currentListIndex >= presetCardListObj.Count)
		{
			currentListIndex = 0;
		}
		GameObject Card = UnityEngine.Object.Instantiate<GameObject>(presetCardListObj[currentListIndex], transform.Find("Cards"));
		currentPlayerCard = Card.GetComponent<CasinoPlayingCard>();
		Card.transform.position = cardDrawPosition.position;
		Card.transform.rotation = cardDrawPosition.rotation;
		cardsInHand.Add(currentPlayerCard.CardNumber);
		confirmWagerUI.SetActive(value: false);
		if (currentTopCard != null)
		{
			UnityEngine.Object.Destroy(currentTopCard.gameObject);
		}
		StartCoroutine(UpdatePrevCards());
		// Clearing the flag hands the movement to Update; the hand total is updated only after the
		// card reaches cardPosition.
		isCardInPosition = false;
		yield return new WaitUntil(() => isCardInPosition);
		currentHand += Card.GetComponent<BlackjackPlayingCard>().priority;
		currentHandText.text = "CURRENT HAND\n" + currentHand;
		// Reaching exactly 21 ends the round as a win. Any other total goes through the bust
		// check, which also enables the Stick button from 16 upwards.
		if (currentHand == 21)
		{
			CheckCardWin();
		}
		else
		{
			CheckCardBust();
			SetOddsText(currentPlayerCard);
		}
	}

	private void CheckCardWin()
	{
		// Totals outside 16 to 21 leave the round unchanged and no panel is shown.
		if (currentHand >= 16 && currentHand <= 21)
		{
			float profit = 0f;
			if (currentHand == 16)
			{
				profit = 1f;
			}
			else if (currentHand == 17)
			{
				profit = 10f;
			}
			else if (currentHand == 18)
			{
				profit = 50f;
			}
			else if (currentHand == 19)
			{
				profit = 100f;
			}
			else if (currentHand == 20)
			{
				profit = 200f;
			}
			else if (currentHand == 21)
			{
				profit = 300f;
			}
			if (currentHand == 21)
			{
				// Two cards means the top card plus one Hit.
				if (cardsInHand.Count == 2)
				{
					winLossPanel.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "BLACKJACK! YOU PROFITED " + profit + " $RALVOTIX!";
				}
				else
				{
					winLossPanel.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "21! YOU PROFITED " + profit + " $RALVOTIX!";
				}
			}
			else
			{
				winLossPanel.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "YOU WIN! YOU PROFITED " + profit + " $RALVOTIX!";
			}
			// The fee is returned along with the profit. Example: fee 5 with a hand of 18 adds 55
			// to the wallet.
			CasinoManager.instance.winAmount = playFee + profit;
			CasinoManager.instance.prevWallet = CasinoManager.instance.currentWallet;
			CasinoManager.instance.currentWallet += CasinoManager.instance.winAmount;
			UpdateCurrentWallet();
			IncrementWinStreak();
			confirmWagerUI.SetActive(value: false);
			StartCoroutine(EnableWinLossContinueButton());
		}
	}

	private void CheckCardBust()
	{
		confirmWagerUI.SetActive(value: false);
		if (currentHand > 21)
		{
			int cardsCounted = 0;
			int aceCount = 0;
			bool hasAce = false;
			// Counts the aces across the whole hand; the break fires only after the last card.
			foreach (CasinoPlayingCard.CardNumbers item in cardsInHand)
			{
				if (item == CasinoPlayingCard.CardNumbers.Ace)
				{
					aceCount++;
					hasAce = true;
				}
				cardsCounted++;
				if (cardsCounted >= cardsInHand.Count)
				{
					break;
				}
			}
			bool aceTrimmed = false;
			// At most one ace is trimmed per call. Example: Ace and King, then a Five, gives a
			// total over 21; trimmedAce1 then takes 10 off. A later bust needs a second ace in the
			// hand before more can come off.
			if (hasAce)
			{
				if (!trimmedAce1 && aceCount >= 1)
				{
					currentHand -= 10;
					trimmedAce1 = true;
					aceTrimmed = true;
				}
				else if (!trimmedAce2 && aceCount >= 2)
				{
					if (!trimmedAce1)
					{
						currentHand -= 10;
						trimmedAce1 = true;
						aceTrimmed = true;
					}
					else
					{
						currentHand -= 10;
						trimmedAce2 = true;
						aceTrimmed = true;
					}
					// If the second trim takes the total to 0 or below, it is undone and
					// trimmedAce2 is cleared so that ace can be used later.
					if (currentHand <= 0)
					{
						currentHand += 10;
						trimmedAce2 = false;
					}
				}
				else if (trimmedAce1 && trimmedAce2 && extraTrimmedAces < aceCount - 2)
				{
					currentHand -= 10;
					extraTrimmedAces++;
					aceTrimmed = true;
				}
				// After a trim, the round continues, or wins if the total lands exactly on 21. The
				// Stick button state is not recalculated on this path.
				if (aceTrimmed)
				{
					if (currentHand == 21)
					{
						CheckCardWin();
					}
					else
					{
						currentHandText.text = "CURRENT HAND\n" + currentHand;
						blackjackChoiceUI.SetActive(value: true);
					}
					return;
				}
			}
			// A true bust resets the round at once; the Continue button later resets it again
			// through PlayAgain.
			winLossPanel.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "YOU BUST! NICE TRY...";
			ResetWinStreak();
			ResetGameMode();
			StartCoroutine(EnableWinLossContinueButton());
		}
		else
		{
			if (currentHand < 16)
			{
				DisableStickButton();
			}
			else
			{
				EnableStickButton();
			}
			blackjackChoiceUI.SetActive(value: true);
		}
	}

	private IEnumerator EnableWinLossContinueButton()
	{
		DisplayWinLossPanel();
		winLossPanel.transform.Find("Continue Button").gameObject.SetActive(false);
		// The Continue button stays hidden for two seconds so the result cannot be skipped
		// straight away.
		yield return new WaitForSeconds(2f);
		winLossPanel.transform.Find("Continue Button").gameObject.SetActive(true);
	}

	private void SetPresetCardList()
	{
		presetCardList = new JObject();
		List<GameObject> list = new List<GameObject>(CasinoManager.instance.allBlackjackCardPrefabs);
		// Builds ten independent shuffles of the full prefab deck, one after another, so the
		// sequence is ten deck lengths long.
		for (int i = 0; i < 10; i++)
		{
			for (int j = list.Count - 1; j > 0; j--)
			{
				// Random.Range with ints excludes the upper bound, so k falls in 0..j: a
				// Fisher–Yates shuffle.
				int k = UnityEngine.Random.Range(0, j + 1);
				GameObject swap = list[j];
				list[j] = list[k];
				list[k] = swap;
			}
			foreach (GameObject item in list)
			{
				// Keys combine the shuffle number with the card name, for example
				// Card_List3_Queen. Card numbers must therefore be unique among the prefabs, since
				// JObject.Add rejects a repeated key.
				presetCardList.Add("Card_List" + i + "_" + item.GetComponent<BlackjackPlayingCard>().CardNumber, item.GetComponent<BlackjackPlayingCard>().CardNumber.ToString());
			}
		}
	}

	private void GetPresetCardListObjs()
	{
		presetCardListObj = new List<GameObject>();
		// JObject enumerates properties in insertion order, which preserves the deal order.
		foreach (var item2 in presetCardList)
		{
			// Each entry prints as "[key, value]", so "Ace," matches the card name at the end of
			// the key. Each name maps to a fixed prefab index, Ace at 0 through King at 12.
			if (item2.ToString().Contains("Ace,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[0]);
			}
			else if (item2.ToString().Contains("Two,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[1]);
			}
			else if (item2.ToString().Contains("Three,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[2]);
			}
			else if (item2.ToString().Contains("Four,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[3]);
			}
			else if (item2.ToString().Contains("Five,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[4]);
			}
			else if (item2.ToString().Contains("Six,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[5]);
			}
			else if (item2.ToString().Contains("Seven,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[6]);
			}
			else if (item2.ToString().Contains("Eight,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[7]);
			}
			else if (item2.ToString().Contains("Nine,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[8]);
			}
			else if (item2.ToString().Contains("Ten,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[9]);
			}
			else if (item2.ToString().Contains("Jack,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[10]);
			}
			else if (item2.ToString().Contains("Queen,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[11]);
			}
			else if (item2.ToString().Contains("King,"))
			{
				presetCardListObj.Add(CasinoManager.instance.allBlackjackCardPrefabs[12]);
			}
		}
	}

	public void LoadPresetCardListJSON()
	{
		currentListIndex = PlayerPrefs.GetInt("BlackjackListIndex");
		string folder = Application.persistentDataPath + "/Casino/Blackjack/";
		// The list is generated and saved only when the folder does not exist yet. After that the
		// same sequence is read back on every start.
		if (!Directory.Exists(folder))
		{
			SetPresetCardList();
			SavePresetCardListJSON();
		}
		// An empty file leaves presetCardList as whatever is already in memory.
		if (File.ReadAllText(folder + "PresetCardList.txt") != "")
		{
			presetCardList = new JObject();
			string savedList = File.ReadAllText(folder + "PresetCardList.txt");
			presetCardList = JObject.Parse(savedList);
		}
		GetPresetCardListObjs();
	}

	public void SavePresetCardListJSON()
	{
		string folder = Application.persistentDataPath + "/Casino/Blackjack/";
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		string file = folder + "PresetCardList.txt";
		File.WriteAllText(file, presetCardList.ToString());
	}

	public override void ResetGameMode()
	{
		base.ResetGameMode();
		if (currentPlayerCard != null)
		{
			UnityEngine.Object.Destroy(currentPlayerCard.gameObject);
		}
		currentPlayerCard = null;
		if (currentTopCard != null)
		{
			UnityEngine.Object.Destroy(currentTopCard.gameObject);
		}
		currentTopCard = null;
		// Clearing the total, the hand and the ace flags lets trimming start fresh for the next
		// hand.
		currentHand = 0;
		stickingPaysText.text = "STICKING PAYS\n0 RALVOTIX";
		currentHandText.text = "CURRENT HAND\n0";
		StartCoroutine(ClearPrevCards());
		cardsInHand.Clear();
		// The index advances here too, so each round begins with a new top card.
		currentListIndex++;
		PlayerPrefs.SetInt("BlackjackListIndex", currentListIndex);
		if (currentListIndex >= presetCardListObj.Count)
		{
			currentListIndex = 0;
		}
		betPlaced = false;
		trimmedAce1 = false;
		trimmedAce2 = false;
		extraTrimmedAces = 0;
	}
}
