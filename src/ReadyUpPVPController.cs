/*
 * Runs the pre-match ready check for online games. Awake keeps a single instance, hides the panel
 * for non-online matches, and otherwise wires the ready button and starts a loop that polls
 * readyUpCount every 0.1 s. Pressing the button sends one ready-up over the network and marks the
 * local player ready. Once the count is 2 and the local player is ready, a start message shows for
 * three seconds, a 3-2-1 countdown runs, the panel hides and the network object's
 * OnlineMatchStarted flag is set.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReadyUpPVPController : MonoBehaviour
{
    #region variables
    public static ReadyUpPVPController instance;


    [SerializeField] private Button readyUpButton;

    [SerializeField] private GameObject readyUpPanel;
    [SerializeField] private TextMeshProUGUI readyText;
    [SerializeField] private TextMeshProUGUI countdownText;

    public int readyUpCount;
    private const int additionReadyUpCount = 1;

    bool isReady;
    #endregion

    #region Default_Unity_Functions

    void Awake()
    {
        // A later controller destroys its whole GameObject and skips setup, so only the first one
        // runs the ready check.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;


        if (ModeSelector.MatchType != MatchTypeSelected.online)
        {
            readyUpPanel.SetActive(false);
            return;
        }

        readyUpPanel.SetActive(true);

        // The serialized countdownText is replaced by the panel child named CountdownText. That
        // child must exist, because a null Find result makes GetComponent throw.
        countdownText = readyUpPanel.transform.Find("CountdownText").GetComponent<TextMeshProUGUI>();

        InitializeButtonAndReadyText();

        StartCoroutine(CheckPlayersReady());
    }


    void OnDisable()
    {
        readyUpButton.onClick.RemoveAllListeners();
    }

    #endregion


    #region MyRegion


    private void InitializeButtonAndReadyText()
    {
        readyText.text = "Ready to Play?";
        readyUpButton.onClick.AddListener(SetToReady);
    }

    private void SetToReady()
    {
        NetworkManagement.NetworkManager.network.SendReadyUp(additionReadyUpCount);
        Debug.Log("Integer Ready Up Count : " + readyUpCount);

        HideButtonAfterPressed();

        SetReadyText("Ready!");

        isReady = true;
    }

    private void HideButtonAfterPressed()
    {
        if (readyUpButton.gameObject.activeSelf)
        {
            readyUpButton.gameObject.SetActive(false);
        }
    }

    private void SetReadyText(string text)
    {
        if (readyText.text != text)
        {
            readyText.text = text;
        }
    }

    private IEnumerator CheckPlayersReady()
    {
        while (true)
        {
            // A count of 1 while this player has not pressed means the other side is ready. If
            // this player pressed first, the text stays "Ready!".
            if (readyUpCount == 1 && !isReady)
            {
                SetReadyText("Opponent Ready!");
            }

            // A count of 2 starts the countdown only if this player has pressed, and the break
            // ensures the countdown starts once.
            if (readyUpCount == 2 && isReady)
            {
                StartCoroutine(ReadyCountdown());
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator ReadyCountdown()
    {
        float countdownValue = 3;

        readyText.text = string.Empty;
        countdownText.text = "The Game is Starting!";
        countdownText.fontSize = 35;
        yield return new WaitForSeconds(3);

        countdownText.fontSize = 65;

        while (countdownValue > 0)
        {
            Debug.Log("Countdown : " + countdownValue);

            countdownText.text = countdownValue.ToString();

            yield return new WaitForSeconds(1);

            countdownValue--;
        }

        readyUpPanel.SetActive(false);

        GameObject.Find("Network").GetComponent<Pun2network>().OnlineMatchStarted = true;
    }


    #endregion

    public GameObject GetReadyUpPanel()
    {
        return readyUpPanel;
    }

}
