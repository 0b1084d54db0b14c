/*
 * Runs a higher-or-lower card table on top of the shared casino code. StartGame resets the table,
 * has CasinoManager move the camera in and wires the buttons. It then loads a fixed card sequence
 * from a JSON file under persistentDataPath, building a shuffled one if the folder is missing, and
 * lays out the card at currentListIndex. Choosing higher or lower opens a confirm panel. Yes
 * advances the index, flies the next card in from the stack through Update, compares its priority
 * with the table card and updates the wallet. Because the sequence is saved, each index always
 * deals the same card.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HigherOrLower : CasinoGameMode
{
    public CasinoPlayingCard currentTopCard;
    public CasinoPlayingCard currentPlayerCard;
    /// <summary>
    /// Card number of the card the player bets against, shown in the confirm message.
    /// </summary>
    public CasinoPlayingCard.CardNumbers currentCardSymbol;
    /// <summary>
    /// Card prefabs in deal order, built from the JSON sequence; currentListIndex points into it
    /// and wraps to 0 at the end.
    /// </summary>
    public List<GameObject> presetCardListObj = new List<GameObject>();
    public TextMeshPro higherOddsText;
    public TextMeshPro lowerOddsText;
    /// <summary>
    /// While this is false, Update moves currentPlayerCard and stores the result of the base
    /// class's MoveCardToPosition here; DrawPlayerCard waits for it to turn true.
    /// </summary>
    bool isCardInPosition = true;
    public GameObject higherOrLowerChoiceUI;
    public GameObject higherOrLowerBackUI;
    float transitionSpeed = 1.5f;
    Transform cardPosition;
    Transform cardDrawPosition;
    /// <summary>
    /// Position in presetCardListObj of the card on the table; also stored in PlayerPrefs after
    /// each draw.
    /// </summary>
    int currentListIndex = 0;
    JObject presetCardList;
    /// <summary>
    /// Set by the higher and lower buttons and read by CheckCardWin once the drawn card lands.
    /// </summary>
    bool playerChoseHigher = false;

    /// <summary>
    /// Card whose payout percentages CheckCardWin uses; DrawTopCard points it at the table card.
    /// </summary>
    CasinoPlayingCard prevPlayerCard;

    private void Start()
    {
        // Clears the saved index each run, so LoadPresetCardListJSON starts at 0 in a new session
        // but resumes from the last draw when the table is re-entered in the same session.
        PlayerPrefs.DeleteKey("HigherOrLowerListIndex");
    }

    private void Update()
    {
        if (!isCardInPosition)
        {
            isCardInPosition = MoveCardToPosition(currentPlayerCard.transform, cardPosition, transitionSpeed);
        }
    }

    //GAME START
    public override void StartGame()
    {
        base.StartGame();
        ResetGameMode();

        //DEACTIVATE TRIGGER AND MOVE CAMERA TO HIGHER OR LOWER TABLE
        StartCoroutine(CasinoManager.instance.ActivateGameplayControls(this));

        //HIGHER OR LOWER BUTTONS INIT
        higherOrLowerChoiceUI.transform.Find("Higher Button").GetComponent<Button>().onClick.RemoveAllListeners();
        higherOrLowerChoiceUI.transform.Find("Higher Button").GetComponent<Button>().onClick.AddListener(SetChoiceHigher);
        higherOrLowerChoiceUI.transform.Find("Lower Button").GetComponent<Button>().onClick.RemoveAllListeners();
        higherOrLowerChoiceUI.transform.Find("Lower Button").GetComponent<Button>().onClick.AddListener(SetChoiceLower);

        //CONFIRM WAGER BUTTONS INIT
        confirmWagerUI.transform.Find("Yes Button").GetComponent<Button>().onClick.RemoveAllListeners();
        confirmWagerUI.transform.Find("Yes Button").GetComponent<Button>().onClick.AddListener(TriggerDrawPlayerCard);
        confirmWagerUI.transform.Find("No Button").GetComponent<Button>().onClick.RemoveAllListeners();
        confirmWagerUI.transform.Find("No Button").GetComponent<Button>().onClick.AddListener(DeclineConfirm);

        //BACK BUTTON INIT
        higherOrLowerBackUI.GetComponent<Button>().onClick.RemoveAllListeners();
        higherOrLowerBackUI.GetComponent<Button>().onClick.AddListener(CasinoManagerDeactivateTrigger);

        //NEXT CONTINUE BUTTON INIT
        winLossPanel.transform.Find("Continue Button").GetComponent<Button>().onClick.RemoveAllListeners();
        winLossPanel.transform.Find("Continue Button").GetComponent<Button>().onClick.AddListener(PlayAgain);

        //SET TRANSFORM POSITIONS
        cardPosition = transform.Find("Positions/CardPosition");
        cardDrawPosition = transform.Find("CardStack/TopCardPositionHolder");

        // The list must be loaded before DrawTopCard indexes into presetCardListObj.
        LoadPresetCardListJSON();
        DrawTopCard();
    }

    void PlayAgain()
    {
        winLossPanel.SetActive(false);
        // Both cards are cleared so DrawTopCard lays out the card at the current index, which
        // after a draw is the card the player just drew.
        if (currentPlayerCard != null)
        {
            Destroy(currentPlayerCard.gameObject);
            currentPlayerCard = null;
        }
        if (currentTopCard != null)
        {
            Destroy(currentTopCard.gameObject);
            currentTopCard = null;
        }
        DrawTopCard();
        higherOrLowerChoiceUI.SetActive(true);
    }

    //FUNCTIONS
    void CasinoManagerDeactivateTrigger()
    {
        StartCoroutine(CasinoManager.instance.DeactivateGameplayControls(this));
    }

    //PLAYER CHOICE FUNCTIONS
    void DeclineConfirm()
    {
        higherOrLowerChoiceUI.SetActive(true);
        confirmWagerUI.SetActive(false);
    }

    void SetChoiceHigher()
    {
        playerChoseHigher = true;
        confirmWagerUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "You will play (HIGHER) on card (" + currentCardSymbol.ToString().ToUpper() + ")";
        confirmWagerUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text += "\nYou will wager (" + playFee.ToString() + " RALVOTIX)";
        higherOrLowerChoiceUI.SetActive(false);
        DisplayConfirmWagerPanel();
    }
    void SetChoiceLower()
    {
        playerChoseHigher = false;
        confirmWagerUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "You will play (LOWER) on card (" + currentCardSymbol.ToString().ToUpper() + ")";
        confirmWagerUI.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text += "\nYou will wager  (" + playFee.ToString() + " RALVOTIX)";
        higherOrLowerChoiceUI.SetActive(false);
        DisplayConfirmWagerPanel();
    }

    //DRAW FUNCTIONS
    void DrawTopCard()
    {
        if (currentTopCard != null)
        {
            Destroy(currentTopCard.gameObject);
            currentTopCard = null;
        }

        // Started without waiting, so the previous-card row refills over the next frames while the
        // new table card appears at once.
        StartCoroutine(UpdatePrevCards());
        var holder = Instantiate(presetCardListObj[currentListIndex], transform.Find("Cards"));
        holder.transform.position = cardPosition.position;
        currentTopCard = holder.GetComponent<CasinoPlayingCard>();
        currentCardSymbol = holder.GetComponent<CasinoPlayingCard>().CardNumber;

        // CheckCardWin reads payouts from prevPlayerCard, so it must point at the card the bet is
        // placed on.
        prevPlayerCard = currentTopCard;

        SetOddsText(currentTopCard);
        EnableDisableHigherLowerButtons(currentTopCard);
        SetWagerAmountText();
    }

    IEnumerator UpdatePrevCards()
    {
        StartCoroutine(ClearPrevCards());

        // Slot i-1 gets the card i places before the current index, one every 0.1 s: with
        // currentListIndex 5 and three slots the row shows cards 4, 3 and 2. Indices below 0 are
        // skipped near the start of the list.
        for (int i = 1; i <= prevCardPositions.Count; i ++)
        {
            yield return new WaitForSeconds(.1f);

            if (currentListIndex - i < 0)
            {
                continue;
            }

            if (presetCardListObj[currentListIndex - i] == null)
            {
                continue;
            }

            var holder = Instantiate(presetCardListObj[currentListIndex - i], prevCardPositions[i - 1]);
            holder.transform.position = prevCardPositions[i-1].transform.position;
            holder.transform.localEulerAngles = Vector3.zero;
        }
    }

    IEnumerator ClearPrevCards()
    {
        foreach (Transform prevPos in prevCardPositions)
        {
            // Each slot keeps its first child; only the card at child index 1 is removed, with 0.1
            // s between removals.
            if (prevPos.childCount > 1)
            {
                yield return new WaitForSeconds(.1f);
                Destroy(prevPos.GetChild(1).gameObject);
            }
        }
    }

    //CARD WIN LOGIC
    void SetOddsText(CasinoPlayingCard newCard)
    {
        float higherOdds = 0;
        float lowerOdds = 0;
        HigherOrLowerPlayingCard temp = (HigherOrLowerPlayingCard)newCard.GetComponent(typeof(HigherOrLowerPlayingCard));
        // Ace counts as the lowest card and King as the highest, so each pays on one side only and
        // the other stays 0. Payouts are percentages of the fee: a fee of 10 and a higherPayout of
        // 150 show 15.
        if (newCard.CardNumber == CasinoPlayingCard.CardNumbers.Ace) // IF ACE PAY, SHOW HIGHER PAYOUT
        {
            higherOdds = playFee * (temp.higherPayout / 100f);
        }else if (newCard.CardNumber == CasinoPlayingCard.CardNumbers.King) // IF KING PAY, SHOW LOWER PAYOUT
        {
            lowerOdds = playFee * (temp.lowerPayout / 100f);
        }else // IF ANY OTHER CARD PAY SHOW HIGHER AND LOWER PAYOUT
        {
            higherOdds = playFee * (temp.higherPayout / 100f);
            lowerOdds = playFee * (temp.lowerPayout / 100f);
        }
        higherOddsText.text = "HIGHER PAYS\n" + higherOdds.ToString() + " RALVOTIX";
        lowerOddsText.text = "LOWER PAYS\n" + lowerOdds.ToString() + " RALVOTIX";
    }

    void SetWagerAmountText()
    {
        wagerAmountText.text = "WAGER AMOUNT: " + playFee.ToString() + " RALVOTIX";
    }

    void EnableDisableHigherLowerButtons(CasinoPlayingCard card)
    {
        //RESET CPLASTERS
        higherOrLowerChoiceUI.transform.Find("Lower Button/Disabled Sprite").gameObject.SetActive(false);
        higherOrLowerChoiceUI.transform.Find("Lower Button").GetComponent<Button>().enabled = true;
        higherOrLowerChoiceUI.transform.Find("Higher Button/Disabled Sprite").gameObject.SetActive(false);
        higherOrLowerChoiceUI.transform.Find("Higher Button").GetComponent<Button>().enabled = true;

        //SET CPLASTERS
        if (card.CardNumber == CasinoPlayingCard.CardNumbers.Ace)
        {
            higherOrLowerChoiceUI.transform.Find("Lower Button").GetComponent<Button>().enabled = false;
            higherOrLowerChoiceUI.transform.Find("Lower Button/Disabled Sprite").gameObject.SetActive(true);
        }else if (card.CardNumber == CasinoPlayingCard.CardNumbers.King)
        {
            higherOrLowerChoiceUI.transform.Find("Higher Button").GetComponent<Button>().enabled = false;
            higherOrLowerChoiceUI.transform.Find("Higher Button/Disabled Sprite").gameObject.SetActive(true);
        }
    }

    //PLAYER DRAW NEW CARD FUNCTIONS

    void TriggerDrawPlayerCard()
    {
        StartCoroutine(DrawPlayerCard());
    }
    IEnumerator DrawPlayerCard()
    {
        if (currentPlayerCard != null)
        {
            prevPlayerCard = currentPlayerCard;
            Destroy(currentPlayerCard.gameObject);
            currentPlayerCard = null;
        }

        // Advances to the next card in the fixed sequence; past the last entry it wraps, so in a
        // list of 130 cards index 129 goes to 0.
        currentListIndex += 1;

        if (currentListIndex >= presetCardListObj.Count)
        {
            currentListIndex = 0;
        }

        // Saved so a later StartGame in the same session resumes here.
        PlayerPrefs.SetInt("HigherOrLowerListIndex", currentListIndex);

        var holder = Instantiate(presetCardListObj[currentListIndex], transform.Find("Cards"));
        currentPlayerCard = holder.GetComponent<CasinoPlayingCard>();
        holder.transform.position = cardDrawPosition.position;
        holder.transform.rotation = cardDrawPosition.rotation;
        confirmWagerUI.SetActive(false);

        if (currentTopCard != null)
        {
            // The table card is hidden while the new card travels and destroyed once the result is
            // known; CheckCardWin still reads its priority in between.
            currentTopCard.gameObject.SetActive(false);
        }

        StartCoroutine(UpdatePrevCards());

        // Update now moves the card each frame, and the coroutine resumes once the card is in
        // place.
        isCardInPosition = false;
        yield return new WaitUntil(() => isCardInPosition == true);
        if (CheckCardWin(currentPlayerCard, prevPlayerCard))
        {
            IncrementWinStreak();
        }else
        {
            ResetWinStreak();
        }

        if (currentTopCard != null)
        {
            Destroy(currentTopCard.gameObject);
        }

        // CheckCardWin has already added back the fee plus the winnings on a win, or the fee on a
        // draw, so subtracting the fee here leaves the net. Wallet 1000, fee 10 and a win of 15 go
        // to 1025, then 1015; a draw ends at 1000 and a loss at 990.
        CasinoManager.instance.currentWallet -= playFee;
        UpdateCurrentWallet();

        // The drawn card now sets the odds and buttons for the next bet, until Continue lays it
        // out as the table card.
        SetOddsText(currentPlayerCard);
        EnableDisableHigherLowerButtons(currentPlayerCard);
    }

    bool CheckCardWin(CasinoPlayingCard card, CasinoPlayingCard prev)
    {
        bool result = false;

        // Priority decides the result, but the payout percentage comes from prev, the card the bet
        // was placed against.
        HigherOrLowerPlayingCard tempPrev = (HigherOrLowerPlayingCard)prev.GetComponent(typeof(HigherOrLowerPlayingCard));

        // Equal priority leaves result false, so DrawPlayerCard resets the win streak on a draw as
        // on a loss.
        if (card.priority == currentTopCard.priority)
        {
            //draw in a draw return wager amount
            Debug.LogError("PLAYER DREW");
            winLossPanel.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "IT'S A DRAW, YOU GET YOUR WAGER BACK!";
            CasinoManager.instance.winAmount = playFee;
            CasinoManager.instance.prevWallet = CasinoManager.instance.currentWallet - playFee;
            CasinoManager.instance.currentWallet += playFee;
        }
        else if (card.priority < currentTopCard.priority)
        {
            if (!playerChoseHigher)
            {
                float winAmount = playFee * (tempPrev.lowerPayout / 100f);
                winLossPanel.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "YOU WON " + winAmount.ToString() + " RALVOTIX";
                CasinoManager.instance.winAmount = winAmount;
                CasinoManager.instance.prevWallet = CasinoManager.instance.currentWallet;
                CasinoManager.instance.currentWallet += playFee + CasinoManager.instance.winAmount;
                result = true;
            }else
            {
                winLossPanel.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "YOU LOST, NICE TRY..";
                CasinoManager.instance.prevWallet = CasinoManager.instance.currentWallet;
                // A loss leaves the wallet unchanged here, because DrawPlayerCard takes the fee.
                // The negative winAmount makes the wallet text show the fee as lost.
                CasinoManager.instance.winAmount = -playFee;
            }
        
        }else if (card.priority > currentTopCard.priority)
        {
            if (playerChoseHigher)
            {
                float winAmount = playFee * (tempPrev.higherPayout / 100f);
                winLossPanel.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "YOU WON " + winAmount.ToString() + " RALVOTIX";
                CasinoManager.instance.winAmount = winAmount;
                CasinoManager.instance.prevWallet = CasinoManager.instance.currentWallet;
                CasinoManager.instance.currentWallet += playFee + CasinoManager.instance.winAmount;
                result = true;
            }
            else
            {
                winLossPanel.transform.Find("MessageText").GetComponent<TextMeshProUGUI>().text = "YOU LOST, NICE TRY..";
                CasinoManager.instance.prevWallet = CasinoManager.instance.currentWallet;
                CasinoManager.instance.winAmount = -playFee;
            }
        }
        DisplayWinLossPanel();
        StartCoroutine(EnableWinLossContinueButton());
        return result;
    }

    IEnumerator EnableWinLossContinueButton()
    {
        // Keeps the Continue button hidden for two seconds after the result appears.
        winLossPanel.transform.Find("Continue Button").gameObject.SetActive(false);
        yield return new WaitForSeconds(2);
        winLossPanel.transform.Find("Continue Button").gameObject.SetActive(true);
    }

    void SetPresetCardList()
    {
        presetCardList = new JObject();
        List<GameObject> temp = new List<GameObject>(CasinoManager.instance.allHigherLowerCardPrefabs);
        // Builds ten passes over every card prefab. Each pass reshuffles the copy in place with a
        // Fisher–Yates swap, whose int Random.Range excludes its upper bound, so j+1 lets an entry
        // stay put. Each pass holds each card once in random order.
        for (int i = 0; i < 10; i++)
        {
            // Shuffles the order for each pass.
            for (int j = temp.Count - 1; j > 0; j--)
            {
                int k = Random.Range(0, j + 1);
                GameObject swap = temp[j];
                temp[j] = temp[k];
                temp[k] = swap;
            }

            foreach (GameObject item in temp)
            {
                // Keys join the pass number and the card number, so the prefabs must have distinct
                // card numbers: JObject.Add throws when a key already exists.
                presetCardList.Add("Card_List" + i.ToString() + "_" + item.GetComponent<HigherOrLowerPlayingCard>().CardNumber.ToString(), item.GetComponent<HigherOrLowerPlayingCard>().CardNumber.ToString());
            }
        }
    }

    void GetPresetCardListObjs()
    {
        presetCardListObj = new List<GameObject>();
        // Properties are read in file order, which becomes the deal order. Each value is matched
        // by substring to a fixed prefab index, so allHigherLowerCardPrefabs must run Ace to King
        // at 0 to 12; a value that matches none is skipped.
        foreach (var item in presetCardList)
        {
            var value = item.Value;

            if (value.ToString().Contains("Ace"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[0]);
            }
            else if (value.ToString().Contains("Two"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[1]);
            }
            else if (value.ToString().Contains("Three"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[2]);
            }
            else if (value.ToString().Contains("Four"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[3]);
            }
            else if (value.ToString().Contains("Five"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[4]);
            }
            else if (value.ToString().Contains("Six"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[5]);
            }
            else if (value.ToString().Contains("Seven"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[6]);
            }
            else if (value.ToString().Contains("Eight"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[7]);
            }
            else if (value.ToString().Contains("Nine"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[8]);
            }
            else if (value.ToString().Contains("Ten"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[9]);
            }
            else if (value.ToString().Contains("Jack"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[10]);
            }
            else if (value.ToString().Contains("Queen"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[11]);
            }
            else if (value.ToString().Contains("King"))
            {
                presetCardListObj.Add(CasinoManager.instance.allHigherLowerCardPrefabs[12]);
            }
        }
    }

    //FILE MANAGEMENT FUNCTIONS
    public void LoadPresetCardListJSON()
    {
        // Returns 0 when no index is saved.
        currentListIndex = PlayerPrefs.GetInt("HigherOrLowerListIndex");
        string folderLocation = Application.persistentDataPath + "/Casino/Higher or Lower/";
        // Only a missing folder builds a new sequence; if the folder exists, the file must exist
        // too, because it is read without a check.
        if (!Directory.Exists(folderLocation))
        {
            SetPresetCardList();
            SavePresetCardListJSON();
        }
        // An empty file leaves presetCardList holding whatever it already had.
        if (File.ReadAllText(folderLocation + "PresetCardList.txt") != "")
        {
            presetCardList = new JObject();
            string jsonString = File.ReadAllText(folderLocation + "PresetCardList.txt");
            presetCardList = JObject.Parse(jsonString);
        }
        GetPresetCardListObjs();
    }

    //SAVE THE LOCAL LISTS TO JSON ON LOCAL DRIVE
    public void SavePresetCardListJSON()
    {
        string folderLocation = Application.persistentDataPath + "/Casino/Higher or Lower/";
        if (!Directory.Exists(folderLocation))
        {
            Directory.CreateDirectory(folderLocation);
        }
        // Overwrites any earlier file with the whole sequence.
        File.WriteAllText(folderLocation + "PresetCardList.txt", presetCardList.ToString());
    }

    public override void ResetGameMode()
    {
        // Also called by CasinoManager when leaving the table; it clears both cards, the odds text
        // and the previous-card row.
        base.ResetGameMode();
        if (currentPlayerCard != null)
        {
            Destroy(currentPlayerCard.gameObject);
        }
        currentPlayerCard = null;

        if (currentTopCard != null)
        {
            Destroy(currentTopCard.gameObject);
        }
        currentTopCard = null;

        higherOddsText.text = "HIGHER PAYS\n0 Tokens";
        lowerOddsText.text = "LOWER PAYS\n0 Tokens";

        StartCoroutine(ClearPrevCards());
    }
}
