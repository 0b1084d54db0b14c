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

	public CasinoPlayingCard currentTopCard;

	public CasinoPlayingCard currentPlayerCard;

	public CasinoPlayingCard.CardNumbers currentCardSymbol;

	public List<GameObject> presetCardListObj;

	public List<CasinoPlayingCard.CardNumbers> cardsInHand;

	public TextMeshPro stickingPaysText;

	public TextMeshPro currentHandText;

	private Transform cardPosition;

	private Transform cardDrawPosition;

	private bool isCardInPosition = true;

	private float transitionSpeed = 1.5f;

	public int currentListIndex;

	private JObject presetCardList;

	private int currentHand;

	private bool betPlaced;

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
			((MonoBehaviour)this).StartCoroutine(CasinoManager.instance.ActivateGameplayControls(this));
		}
		if (CasinoManager.instance.currentWallet >= playFee)
		{
			Button component = ((Component)blackjackChoiceUI.transform.Find("Hit Button")).GetComponent<Button>();
			component.onClick.RemoveAllListeners();
			component.onClick.AddListener(TriggerHitMe);
			Button component2 = ((Component)blackjackChoiceUI.transform.Find("Stick Button")).GetComponent<Button>();
			component2.onClick.RemoveAllListeners();
			component2.onClick.AddListener(TriggerStick);
		}
		else
		{
			((TMP_Text)((Component)blackjackChoiceUI.transform.Find("MessageText")).GetComponent<TextMeshProUGUI>()).text = "YOU DO NOT HAVE THE FUNDS TO PLAY AT THIS TABLE.";
			((Component)blackjackChoiceUI.transform.Find("Hit Button")).GetComponent<Button>().onClick.RemoveAllListeners();
			((Component)blackjackChoiceUI.transform.Find("Stick Button")).GetComponent<Button>().onClick.RemoveAllListeners();
		}
		Button component3 = blackjackBackUI.GetComponent<Button>();
		component3.onClick.RemoveAllListeners();
		component3.onClick.AddListener(CasinoManagerDeactivateTrigger);
		Button component4 = ((Component)confirmWagerUI.transform.Find("Yes Button")).GetComponent<Button>();
		component4.onClick.RemoveAllListeners();
		Button component5 = ((Component)confirmWagerUI.transform.Find("No Button")).GetComponent<Button>();
		component5.onClick.RemoveAllListeners();
		component5.onClick.AddListener(DeclineConfirm);
		Button component6 = ((Component)winLossPanel.transform.Find("Continue Button")).GetComponent<Button>();
		component6.onClick.RemoveAllListeners();
		component6.onClick.AddListener(PlayAgain);
		cardPosition = ((Component)this).transform.Find("Positions/CardPosition");
		cardDrawPosition = ((Component)this).transform.Find("CardStack/TopCardPositionHolder");
		LoadPresetCardListJSON();
		if (currentListIndex >= presetCardListObj.Count)
		{
			currentListIndex = 0;
		}
		DisableStickButton();
		DrawTopCard();
	}

	private void PlayAgain()
	{
		if ((UnityEngine.Object)currentPlayerCard != (UnityEngine.Object)null)
		{
			UnityEngine.Object.Destroy(((Component)currentPlayerCard).gameObject);
			currentPlayerCard = null;
		}
		if ((UnityEngine.Object)currentTopCard != (UnityEngine.Object)null)
		{
			UnityEngine.Object.Destroy(((Component)currentTopCard).gameObject);
			currentTopCard = null;
		}
		winLossPanel.SetActive(value: false);
		blackjackChoiceUI.SetActive(value: true);
		ResetGameMode();
		gameIsActive = true;
		StartGame();
	}

	private void EnableStickButton()
	{
		((Behaviour)((Component)blackjackChoiceUI.transform.Find("Stick Button")).GetComponent<Button>()).enabled = true;
		((Component)blackjackChoiceUI.transform.Find("Stick Button/Disabled Sprite")).gameObject.SetActive(value: false);
	}

	private void DisableStickButton()
	{
		((Behaviour)((Component)blackjackChoiceUI.transform.Find("Stick Button")).GetComponent<Button>()).enabled = false;
		((Component)blackjackChoiceUI.transform.Find("Stick Button/Disabled Sprite")).gameObject.SetActive(value: true);
	}

	private void CasinoManagerDeactivateTrigger()
	{
		((MonoBehaviour)this).StartCoroutine(CasinoManager.instance.DeactivateGameplayControls(this));
	}

	private void DeclineConfirm()
	{
		blackjackChoiceUI.SetActive(value: true);
		confirmWagerUI.SetActive(value: false);
	}

	private void TriggerHitMe()
	{
		((TMP_Text)((Component)confirmWagerUI.transform.Find("MessageText")).GetComponent<TextMeshProUGUI>()).text = "You choose to (HIT) with a hand of (" + currentHand + ")";
		if (gameIsActive)
		{
			TextMeshProUGUI component = ((Component)confirmWagerUI.transform.Find("MessageText")).GetComponent<TextMeshProUGUI>();
			((TMP_Text)component).text = ((TMP_Text)component).text + "\nYou will wager (" + playFee + " $RALVOTIX)";
		}
		blackjackChoiceUI.SetActive(value: false);
		Button component2 = ((Component)confirmWagerUI.transform.Find("Yes Button")).GetComponent<Button>();
		component2.onClick.RemoveAllListeners();
		component2.onClick.AddListener(PlaceBet);
		component2.onClick.AddListener(TriggerDrawPlayerCard);
		DisplayConfirmWagerPanel();
		gameIsActive = true;
	}

	private void TriggerStick()
	{
		((TMP_Text)((Component)confirmWagerUI.transform.Find("MessageText")).GetComponent<TextMeshProUGUI>()).text = "You choose to (STICK) with a hand of (" + currentHand + ")";
		if (gameIsActive)
		{
			TextMeshProUGUI component = ((Component)confirmWagerUI.transform.Find("MessageText")).GetComponent<TextMeshProUGUI>();
			((TMP_Text)component).text = ((TMP_Text)component).text + "\nYou will wager  (" + playFee + " $RALVOTIX)";
		}
		blackjackChoiceUI.SetActive(value: false);
		Button component2 = ((Component)confirmWagerUI.transform.Find("Yes Button")).GetComponent<Button>();
		component2.onClick.RemoveAllListeners();
		component2.onClick.AddListener(CheckCardWin);
		DisplayConfirmWagerPanel();
		gameIsActive = true;
	}

	private void PlaceBet()
	{
		if (!betPlaced)
		{
			CasinoManager.instance.prevWallet = CasinoManager.instance.currentWallet;
			CasinoManager.instance.currentWallet -= playFee;
			CasinoManager.instance.winAmount = (float)(-playFee);
			UpdateCurrentWallet();
			betPlaced = true;
		}
	}

	private void DrawTopCard()
	{
		if ((UnityEngine.Object)currentTopCard != (UnityEngine.Object)null)
		{
			UnityEngine.Object.Destroy(((Component)currentTopCard).gameObject);
			currentTopCard = null;
		}
		((MonoBehaviour)this).StartCoroutine(UpdatePrevCards());
		GameObject val = UnityEngine.Object.Instantiate<GameObject>(presetCardListObj[currentListIndex], ((Component)this).transform.Find("Cards"));
		val.transform.position = cardPosition.position;
		currentTopCard = val.GetComponent<CasinoPlayingCard>();
		currentCardSymbol = val.GetComponent<CasinoPlayingCard>().CardNumber;
		cardsInHand.Add(currentTopCard.CardNumber);
		SetOddsText(currentTopCard);
		SetWagerAmountText();
		currentHand += ((BlackjackPlayingCard)val.GetComponent(typeof(BlackjackPlayingCard))).priority;
		((TMP_Text)currentHandText).text = "CURRENT HAND\n" + currentHand;
	}

	private IEnumerator UpdatePrevCards()
	{
		((MonoBehaviour)this).StartCoroutine(ClearPrevCards());
		List<CasinoPlayingCard.CardNumbers> tmpCardsInHand = new List<CasinoPlayingCard.CardNumbers>(cardsInHand);
		tmpCardsInHand.Reverse();
		for (int i = 1; i < tmpCardsInHand.Count; i++)
		{
			yield return (object)new WaitForSeconds(0.1f);
			GameObject prevCardObj = null;
			foreach (GameObject allBlackjackCardPrefab in CasinoManager.instance.allBlackjackCardPrefabs)
			{
				if (allBlackjackCardPrefab.GetComponent<CasinoPlayingCard>().CardNumber == tmpCardsInHand[i])
				{
					prevCardObj = allBlackjackCardPrefab;
				}
			}
			GameObject prevCard = UnityEngine.Object.Instantiate<GameObject>(prevCardObj, ((Component)prevCardPositions[i]).transform);
			prevCard.transform.position = ((Component)prevCardPositions[i - 1]).transform.position;
			prevCard.transform.localEulerAngles = Vector3.zero;
		}
	}

	private IEnumerator ClearPrevCards()
	{
		foreach (Transform prevCardPosition in prevCardPositions)
		{
			if (prevCardPosition.childCount > 1)
			{
				yield return (object)new WaitForSeconds(0.1f);
				if (prevCardPosition.childCount > 1)
				{
					UnityEngine.Object.Destroy((UnityEngine.Object)(object)((Component)prevCardPosition.GetChild(1)).gameObject);
				}
			}
		}
	}

	private void SetOddsText(CasinoPlayingCard newCard)
	{
		float num = 0f;
		if (currentHand == 16)
		{
			num = 1f;
		}
		else if (currentHand == 17)
		{
			num = 10f;
		}
		else if (currentHand == 18)
		{
			num = 50f;
		}
		else if (currentHand == 19)
		{
			num = 100f;
		}
		else if (currentHand == 20)
		{
			num = 200f;
		}
		else if (currentHand == 21)
		{
			num = 300f;
		}
		((TMP_Text)stickingPaysText).text = "STICKING PAYS\n" + num + " RALVOTIX";
	}

	private void SetWagerAmountText()
	{
		((TMP_Text)wagerAmountText).text = "WAGER AMOUNT: " + playFee + " $RALVOTIX";
	}

	private void TriggerDrawPlayerCard()
	{
		((MonoBehaviour)this).StartCoroutine(DrawPlayerCard());
	}

	private IEnumerator DrawPlayerCard()
	{
		if ((UnityEngine.Object)currentPlayerCard != (UnityEngine.Object)null)
		{
			UnityEngine.Object.Destroy(((Component)currentPlayerCard).gameObject);
			currentPlayerCard = null;
		}
		currentListIndex++;
		PlayerPrefs.SetInt("BlackjackListIndex", currentListIndex);
		if (currentListIndex >= presetCardListObj.Count)
		{
			currentListIndex = 0;
		}
		GameObject Card = UnityEngine.Object.Instantiate<GameObject>(presetCardListObj[currentListIndex], ((Component)this).transform.Find("Cards"));
		currentPlayerCard = Card.GetComponent<CasinoPlayingCard>();
		Card.transform.position = cardDrawPosition.position;
		Card.transform.rotation = cardDrawPosition.rotation;
		cardsInHand.Add(currentPlayerCard.CardNumber);
		confirmWagerUI.SetActive(value: false);
		if ((UnityEngine.Object)currentTopCard != (UnityEngine.Object)null)
		{
			UnityEngine.Object.Destroy(((Component)currentTopCard).gameObject);
		}
		((MonoBehaviour)this).StartCoroutine(UpdatePrevCards());
		isCardInPosition = false;
		yield return (object)new WaitUntil((Func<bool>)(() => isCardInPosition));
		currentHand += ((BlackjackPlayingCard)Card.GetComponent(typeof(BlackjackPlayingCard))).priority;
		((TMP_Text)currentHandText).text = "CURRENT HAND\n" + currentHand;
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
		if (currentHand >= 16 && currentHand <= 21)
		{
			float num = 0f;
			if (currentHand == 16)
			{
				num = 1f;
			}
			else if (currentHand == 17)
			{
				num = 10f;
			}
			else if (currentHand == 18)
			{
				num = 50f;
			}
			else if (currentHand == 19)
			{
				num = 100f;
			}
			else if (currentHand == 20)
			{
				num = 200f;
			}
			else if (currentHand == 21)
			{
				num = 300f;
			}
			if (currentHand == 21)
			{
				if (cardsInHand.Count == 2)
				{
					((TMP_Text)((Component)winLossPanel.transform.Find("MessageText")).GetComponent<TextMeshProUGUI>()).text = "BLACKJACK! YOU PROFITED " + num + " $RALVOTIX!";
				}
				else
				{
					((TMP_Text)((Component)winLossPanel.transform.Find("MessageText")).GetComponent<TextMeshProUGUI>()).text = "21! YOU PROFITED " + num + " $RALVOTIX!";
				}
			}
			else
			{
				((TMP_Text)((Component)winLossPanel.transform.Find("MessageText")).GetComponent<TextMeshProUGUI>()).text = "YOU WIN! YOU PROFITED " + num + " $RALVOTIX!";
			}
			CasinoManager.instance.winAmount = (float)playFee + num;
			CasinoManager.instance.prevWallet = CasinoManager.instance.currentWallet;
			CasinoManager.instance.currentWallet += CasinoManager.instance.winAmount;
			UpdateCurrentWallet();
			IncrementWinStreak();
			confirmWagerUI.SetActive(value: false);
			((MonoBehaviour)this).StartCoroutine(EnableWinLossContinueButton());
		}
	}

	private void CheckCardBust()
	{
		confirmWagerUI.SetActive(value: false);
		if (currentHand > 21)
		{
			int num = 0;
			int num2 = 0;
			bool flag = false;
			foreach (CasinoPlayingCard.CardNumbers item in cardsInHand)
			{
				if (item == CasinoPlayingCard.CardNumbers.Ace)
				{
					num2++;
					flag = true;
				}
				num++;
				if (num >= cardsInHand.Count)
				{
					break;
				}
			}
			bool flag2 = false;
			if (flag)
			{
				if (!trimmedAce1 && num2 >= 1)
				{
					currentHand -= 10;
					trimmedAce1 = true;
					flag2 = true;
				}
				else if (!trimmedAce2 && num2 >= 2)
				{
					if (!trimmedAce1)
					{
						currentHand -= 10;
						trimmedAce1 = true;
						flag2 = true;
					}
					else
					{
						currentHand -= 10;
						trimmedAce2 = true;
						flag2 = true;
					}
					if (currentHand <= 0)
					{
						currentHand += 10;
						trimmedAce2 = false;
					}
				}
				else if (trimmedAce1 && trimmedAce2 && extraTrimmedAces < num2 - 2)
				{
					currentHand -= 10;
					extraTrimmedAces++;
					flag2 = true;
				}
				if (flag2)
				{
					if (currentHand == 21)
					{
						CheckCardWin();
					}
					else
					{
						((TMP_Text)currentHandText).text = "CURRENT HAND\n" + currentHand;
						blackjackChoiceUI.SetActive(value: true);
					}
					return;
				}
			}
			((TMP_Text)((Component)winLossPanel.transform.Find("MessageText")).GetComponent<TextMeshProUGUI>()).text = "YOU BUST! NICE TRY...";
			ResetWinStreak();
			ResetGameMode();
			((MonoBehaviour)this).StartCoroutine(EnableWinLossContinueButton());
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
		((Component)winLossPanel.transform.Find("Continue Button")).gameObject.SetActive(false);
		yield return (object)new WaitForSeconds(2f);
		((Component)winLossPanel.transform.Find("Continue Button")).gameObject.SetActive(true);
	}

	private void SetPresetCardList()
	{
		presetCardList = new JObject();
		List<GameObject> list = new List<GameObject>(CasinoManager.instance.allBlackjackCardPrefabs);
		for (int i = 0; i < 10; i++)
		{
			for (int j = list.Count - 1; j > 0; j--)
			{
				int k = UnityEngine.Random.Range(0, j + 1);
				GameObject swap = list[j];
				list[j] = list[k];
				list[k] = swap;
			}
			foreach (GameObject item in list)
			{
				presetCardList.Add("Card_List" + i + "_" + item.GetComponent<BlackjackPlayingCard>().CardNumber, item.GetComponent<BlackjackPlayingCard>().CardNumber.ToString());
			}
		}
	}

	private void GetPresetCardListObjs()
	{
		presetCardListObj = new List<GameObject>();
		foreach (var item2 in presetCardList)
		{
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
		string text = Application.persistentDataPath + "/Casino/Blackjack/";
		if (!Directory.Exists(text))
		{
			SetPresetCardList();
			SavePresetCardListJSON();
		}
		if (File.ReadAllText(text + "PresetCardList.txt") != "")
		{
			presetCardList = new JObject();
			string text2 = File.ReadAllText(text + "PresetCardList.txt");
			presetCardList = JObject.Parse(text2);
		}
		GetPresetCardListObjs();
	}

	public void SavePresetCardListJSON()
	{
		string text = Application.persistentDataPath + "/Casino/Blackjack/";
		if (!Directory.Exists(text))
		{
			Directory.CreateDirectory(text);
		}
		string text2 = text + "PresetCardList.txt";
		File.WriteAllText(text2, ((object)presetCardList).ToString());
	}

	public override void ResetGameMode()
	{
		base.ResetGameMode();
		if ((UnityEngine.Object)currentPlayerCard != (UnityEngine.Object)null)
		{
			UnityEngine.Object.Destroy(((Component)currentPlayerCard).gameObject);
		}
		currentPlayerCard = null;
		if ((UnityEngine.Object)currentTopCard != (UnityEngine.Object)null)
		{
			UnityEngine.Object.Destroy(((Component)currentTopCard).gameObject);
		}
		currentTopCard = null;
		currentHand = 0;
		((TMP_Text)stickingPaysText).text = "STICKING PAYS\n0 RALVOTIX";
		((TMP_Text)currentHandText).text = "CURRENT HAND\n0";
		((MonoBehaviour)this).StartCoroutine(ClearPrevCards());
		cardsInHand.Clear();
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
