/*
 * Loads and shows the current opponent's profile. AddOppenent runs the DatabaseManager lookups one
 * after another, and each fills a field through a callback. It then fetches the profile picture
 * into CurrentOpponentPic and raises OpponentOnLoaded. Setting CurrentOpponentCue or
 * CurrentOpponentCard looks up the matching sprite and raises that item's own event.
 * CheckOpponentStillOnline reads the opponent's online flag from Firestore, and a single instance
 * is kept across scene loads and reached through Instance.
 */
using Firebase.Firestore;
using Firebase.Extensions;
using PoolGame.UI.Home;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System;

public class OpponentManager : MonoBehaviour
{
    private static OpponentManager s_instance;
    public static OpponentManager Instance => s_instance;

    private string currentOpponentCue;
    private string currentOpponentCard;

    [HideInInspector]
    public string CurrentOpponentCueObjectName;

    public string CurrentAvatarOpponent;

    [Header("OPPONENT")]
    public RawImage CurrentOpponentPic;
    public RawImage CurrentOpponentCuePic;
    public RawImage CurrentOpponentCardPic;
    public Texture2D CurrentOpponentImage;
    public string CurrentOpponentWalletAddress;

    [HideInInspector]
    public Accountdata CurrentOpponent;

    [HideInInspector]
    public PlayerStats CurrentOpponentStats;

    [HideInInspector]
    public PlayerData CurrentOpponentData;

    [HideInInspector]
    public string CurrentOpponentCue { 
        get { return currentOpponentCue;}
        // Every assignment, even of the same value, refreshes the picture and raises
        // OpponentCueUpdated.
        set { currentOpponentCue = value; UpdateOpponentCue(); }
    }

    public string CurrentOpponentCard {
        get { return currentOpponentCard; }
        // Every assignment refreshes the card picture and raises OpponentCardUpdated.
        set { currentOpponentCard = value; UpdateOpponentCard(); }
    }

    public static event Action OpponentOnLoaded; 
    public static event Action OpponentCueUpdated; 
    public static event Action OpponentCardUpdated; 

    private void Awake()
    {
        // A second copy removes only this component and leaves its GameObject; the first instance
        // stays in place.
        if (s_instance != null && s_instance != this)
        {
            Destroy(this);
            return;
        }

        s_instance = this;
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Each fetch finishes before the next starts. Player data must come before the picture,
    /// because UsingSolriLiaPFP selects the picture source. OpponentOnLoaded fires only after the
    /// picture request completes.
    /// </summary>
    public IEnumerator AddOppenent(string userid)
    {
        Debug.Log("Getting Opponent's Profile Data");
        yield return StartCoroutine(DatabaseManager.instance.FindOppenent(userid, GetOpponent));

        Debug.Log("Getting Opponent's Player Stats");
        yield return StartCoroutine(DatabaseManager.instance.FindOpponentStats(userid, GetOpponentStats));

        Debug.Log("Getting Opponent's Player Data");
        yield return StartCoroutine(DatabaseManager.instance.FindOppenentData(userid, GetOpponentData));

        if (CurrentOpponentData.UsingSolriLiaPFP == true)
        {
            Debug.Log("Getting Opponent's Versus-X PFP from Firebase");
            yield return StartCoroutine(AccountProfile.instance.GetPhotos(
                userid,
                BlockchainApi.instance.BlockchainData.UserPhotosPath,
                ".jpeg",
                GetOpponentTexture));
        }
        else
        {
            Debug.Log("Getting Opponent's Avatar PFP from URL");
            // Checks each frame until CurrentAvatarOpponent holds a value; until then the
            // coroutine waits here and OpponentOnLoaded does not fire.
            yield return new WaitUntil(() => CurrentAvatarOpponent != null);
            yield return StartCoroutine(
                AccountProfile.instance.GetAvatarPhoto(CurrentAvatarOpponent,
                ".jpeg",
                GetOpponentTexture));
        }


        // CurrentOpponent was filled by GetOpponent during the first lookup, so its name can be
        // read here.
        Debug.Log("Opponent Added name: " + CurrentOpponent.userName);
        OpponentOnLoaded?.Invoke();
    }

    public void UpdateOpponentCue()
    {
        Debug.Log("Update Opponent Cue: " + CurrentOpponentCue);

        Sprite image = NFTImageChecker.Instance.GetCueImage(CurrentOpponentCue);

        CurrentOpponentCuePic.texture = image.texture;

        OpponentCueUpdated?.Invoke();
    }

    public void UpdateOpponentCard()
    {
        Debug.Log("Update Opponent Card: " + CurrentOpponentCard);

        Sprite image = NFTImageChecker.Instance.GetCardImage(CurrentOpponentCard);

        CurrentOpponentCardPic.texture = image.texture;
        OpponentCardUpdated?.Invoke();
    }

    private void GetOpponentTexture(Texture texture)
    {
        CurrentOpponentPic.texture = texture;
    }

    public IEnumerator CheckOpponentStillOnline(Action<bool> callback)
    {
        // The path is users/{userid}/Profile/ProfileData for the opponent loaded by AddOppenent,
        // so CurrentOpponent must be set before this runs.
        DocumentReference docRef = FirebaseManager.Instance.FirebaseDb.Collection("users")
         .Document(CurrentOpponent.userid).Collection("Profile").Document("ProfileData");
        var t = docRef.GetSnapshotAsync(source: Source.Default);

        // Polls the task once per frame instead of blocking the main thread.
        yield return new WaitUntil(() => t.IsCompleted);

        // On a cancelled or failed read the callback is never invoked, so the caller gets no
        // answer rather than false.
        if (!(t.IsCanceled || t.IsFaulted))
        {
            Accountdata myInfoData = t.Result.ConvertTo<Accountdata>(DocumentSnapshot.ServerTimestampBehavior.None);

            // Only an IsOnline value of 1 counts as online; 0 or any other number gives false.
            callback.Invoke(myInfoData.IsOnline == 1? true : false);
        }
    }


    /// <summary>
    /// These three callbacks only store what the lookups hand back. AddOppenent reads
    /// CurrentOpponentData and CurrentOpponent after they run.
    /// </summary>
    private void GetOpponent(Accountdata opponentAccountData)
    {
        CurrentOpponent = opponentAccountData;
    }

    private void GetOpponentStats(PlayerStats opponentStats)
    {
        CurrentOpponentStats = opponentStats;
    }

    private void GetOpponentData(PlayerData opponentPlayerData)
    {
        CurrentOpponentData = opponentPlayerData;
    }

}
