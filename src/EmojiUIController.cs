/*
 * Shows short emoji reactions for the local player and the opponent. SetEmojiType records the
 * chosen expression in currentEmoji and sends it through NetworkManager, while receivedEmoji is a
 * public field for the opponent's expression. Update polls both strings each frame. When one is
 * set, it hides that side's images and starts ShowAndHideEmoji on the matching image, which shows
 * it for two seconds and then clears both strings. The emoji button is only offered in online
 * matches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NetworkManagement;

public class EmojiUIController : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set in Awake; a second instance destroys its own GameObject.
    /// </summary>
    public static EmojiUIController instance;
    [SerializeField]
    GameObject emojiButton;
    [SerializeField]
    GameObject emojiBox;
    [SerializeField]
    GameObject emojiHappy;
    [SerializeField]
    GameObject emojiCry;
    [SerializeField]
    GameObject emojiSad;
    [SerializeField]
    GameObject emojiAngry;
    [SerializeField]
    GameObject emojiFlat;
    [SerializeField]
    GameObject emojiCheers;
    [SerializeField]
    GameObject opponentEmojiHappy;
    [SerializeField]
    GameObject opponentEmojiCry;
    [SerializeField]
    GameObject opponentEmojiSad;
    [SerializeField]
    GameObject opponentEmojiAngry;
    [SerializeField]
    GameObject opponentEmojiFlat;
    [SerializeField]
    GameObject opponentEmojiCheers;
    /// <summary>
    /// Holds an expression name such as "happy" or "cheers" that is waiting to be shown; an empty
    /// string means nothing is pending.
    /// </summary>
    public string currentEmoji = string.Empty;
    public string receivedEmoji = string.Empty;
    bool isEmojiBoxOpen;

    /// <summary>
    /// Local and opponent images are kept in the same order: happy, cry, angry, sad, flat, cheers.
    /// </summary>
    List<GameObject> localEmojis = new List<GameObject>();
    List<GameObject> localReceivedEmojis = new List<GameObject>();
    /// <summary>
    /// Coroutine handles started in AddList, then stopped again in Awake and before each new local
    /// or opponent emoji.
    /// </summary>
    List<Coroutine> localNumerators = new List<Coroutine>();
    List<Coroutine> localReceivedNumerators = new List<Coroutine>();
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else 
        {
            instance = this;
 
            // Outside online matches both the button and the box are hidden, so no emoji can be
            // picked.
            if (ModeSelector.MatchType != MatchTypeSelected.online)
            {
                emojiButton.SetActive(false);
                emojiBox.SetActive(false);
            }
            else 
            {
                emojiButton.SetActive(true); 
            }

            isEmojiBoxOpen = false;
            emojiBox.SetActive(false);
            // AddList starts a coroutine for each image, which activates it, so the stops and
            // hides right after leave every image hidden while the handles stay in the lists.
            AddList();
            StopAllActiveCoroutines(localNumerators);
            StopAllActiveCoroutines(localReceivedNumerators);
            HideShowedEmoji(localEmojis);
            HideShowedEmoji(localReceivedEmojis);
        }

    }


    void AddList()
    {
        AddLocalEmojis();
        AddLocalReceivedEmojis();
        AddLocalNumerators();
        AddLocalReceivedNumerators();
    }

    void AddLocalEmojis()
    {
        localEmojis.Clear();
        localEmojis.Add(emojiHappy);
        localEmojis.Add(emojiCry);
        localEmojis.Add(emojiAngry);
        localEmojis.Add(emojiSad);
        localEmojis.Add(emojiFlat);
        localEmojis.Add(emojiCheers);
    }

    void AddLocalReceivedEmojis()
    {
        localReceivedEmojis.Clear();
        localReceivedEmojis.Add(opponentEmojiHappy);
        localReceivedEmojis.Add(opponentEmojiCry);
        localReceivedEmojis.Add(opponentEmojiAngry);
        localReceivedEmojis.Add(opponentEmojiSad);
        localReceivedEmojis.Add(opponentEmojiFlat);
        localReceivedEmojis.Add(opponentEmojiCheers);
    }

    void AddLocalNumerators()
    {
        localNumerators.Clear();
        localNumerators.Add(StartCoroutine(ShowAndHideEmoji(emojiHappy)));
        localNumerators.Add(StartCoroutine(ShowAndHideEmoji(emojiCry)));
        localNumerators.Add(StartCoroutine(ShowAndHideEmoji(emojiAngry)));
        localNumerators.Add(StartCoroutine(ShowAndHideEmoji(emojiSad)));
        localNumerators.Add(StartCoroutine(ShowAndHideEmoji(emojiFlat)));
        localNumerators.Add(StartCoroutine(ShowAndHideEmoji(emojiCheers)));
    }

    void AddLocalReceivedNumerators()
    {
        localReceivedNumerators.Clear();
        localReceivedNumerators.Add(StartCoroutine(ShowAndHideEmoji(opponentEmojiHappy)));
        localReceivedNumerators.Add(StartCoroutine(ShowAndHideEmoji(opponentEmojiCry)));
        localReceivedNumerators.Add(StartCoroutine(ShowAndHideEmoji(opponentEmojiAngry)));
        localReceivedNumerators.Add(StartCoroutine(ShowAndHideEmoji(opponentEmojiSad)));
        localReceivedNumerators.Add(StartCoroutine(ShowAndHideEmoji(opponentEmojiFlat)));
        localReceivedNumerators.Add(StartCoroutine(ShowAndHideEmoji(opponentEmojiCheers)));
    }

    void Update()
    {
        // Runs every frame while a string stays set. The image is hidden and shown again and a new
        // coroutine starts each frame, until the first coroutine's two-second wait ends and clears
        // the string.
        if(currentEmoji != string.Empty)
        {
            CheckAndShowEmojiOnLocal(currentEmoji);
        }
        if(receivedEmoji != string.Empty)
        {
            CheckAndShowReceivedEmojiOnLocal(receivedEmoji);
        }
    }

    void CheckAndShowEmojiOnLocal(string emoji)
    {
        StopAllActiveCoroutines(localNumerators);
        // Hides all six local images first so only the chosen one is visible.
        HideShowedEmoji(localEmojis);
        switch (emoji)
        {
            case "happy":
                StartCoroutine(ShowAndHideEmoji(emojiHappy));
                break;
            case "cry":
                StartCoroutine(ShowAndHideEmoji(emojiCry)); 
                break;
            case "angry":
                StartCoroutine(ShowAndHideEmoji(emojiAngry));
                break;
            case "sad":
                StartCoroutine(ShowAndHideEmoji(emojiSad));
                break;
            case "flat":
                StartCoroutine(ShowAndHideEmoji(emojiFlat));
                break;
            case "cheers":
                StartCoroutine(ShowAndHideEmoji(emojiCheers));
                break;
            // Any other name hides the images and shows none.
            default:
                break;
        }
    }

    void CheckAndShowReceivedEmojiOnLocal(string emoji)
    {
        StopAllActiveCoroutines(localReceivedNumerators);
        HideShowedEmoji(localReceivedEmojis);
        switch (emoji)
        {
            case "happy":
                StartCoroutine(ShowAndHideEmoji(opponentEmojiHappy));
                break;
            case "cry":
                StartCoroutine(ShowAndHideEmoji(opponentEmojiCry));
                break;
            case "angry":
                StartCoroutine(ShowAndHideEmoji(opponentEmojiAngry));
                break;
            case "sad":
                StartCoroutine(ShowAndHideEmoji(opponentEmojiSad));
                break;
            case "flat":
                StartCoroutine(ShowAndHideEmoji(opponentEmojiFlat));
                break;
            case "cheers":
                StartCoroutine(ShowAndHideEmoji(opponentEmojiCheers));
                break;
            default:
                break;
        }
    }

    void HideShowedEmoji(List<GameObject> emojis)
    {
        for (int i = 0; i < emojis.Count; i++)
        {
            // Only active images are deactivated; inactive ones are left as they are.
            if (emojis[i].activeSelf)
            {
                emojis[i].SetActive(false);
            }
        }
    }

    void StopAllActiveCoroutines(List<Coroutine> numerators)
    {
        for (int i = 0; i < numerators.Count; i++)
        {
            if (numerators[i] != null)
            {
                StopCoroutine(numerators[i]);
            }
        }
    }

    /// <summary>
    /// Activates the image and waits two seconds. If the image is still active, it clears both
    /// currentEmoji and receivedEmoji, whichever side the image belongs to, and hides it. For
    /// example, picking "happy" shows emojiHappy for 2 s, after which Update shows nothing until a
    /// new name arrives.
    /// </summary>
    IEnumerator ShowAndHideEmoji(GameObject emojiImage)
    {
        if (!emojiImage.activeSelf)
        {
            emojiImage.SetActive(true);
        }
        yield return new WaitForSeconds(2.0f);
        if (emojiImage.activeSelf)
        {
            if(currentEmoji != string.Empty)
            {
                currentEmoji = string.Empty;
            }
            if (receivedEmoji != string.Empty)
            {
                receivedEmoji = string.Empty;
            }
            emojiImage.SetActive(false);
        }
    }

    public void ToggleEmojiBox()
    {
        // The flag, not the box's active state, decides the next state, so the two must be kept in
        // step.
        isEmojiBoxOpen = !isEmojiBoxOpen;
        if (isEmojiBoxOpen)
        {
            emojiBox.SetActive(true);
        }
        else
        {
            emojiBox.SetActive(false);
        }
    }

    public void SetEmojiType(string emojiExpression)
    {
        if(currentEmoji != string.Empty ||  currentEmoji == string.Empty)
        {
            currentEmoji = emojiExpression;
        }
        HideEmojiPanelAfterSelectEmoji();
        // Sends the same expression over the network; the local image is shown by a later Update
        // from currentEmoji.
        NetworkManager.network.SendEmojiString(emojiExpression);
    }

    void HideEmojiPanelAfterSelectEmoji()
    {
        if (emojiBox.activeSelf)
        {
            emojiBox.SetActive(false);
            // Resets the flag together with the box, so the next ToggleEmojiBox opens it instead
            // of needing two presses.
            isEmojiBoxOpen = false;
        }
    }

}
