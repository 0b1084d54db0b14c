/*
 * Sends NFT token transactions to the game server by starting a coroutine on the singleton
 * instance and waiting for it from async code. The coroutine posts a JSON body, then records the
 * outcome in the static hash, setActionResult and isComplete fields, while wait polls isComplete
 * on a thread-pool thread. Because those fields are shared, each public method holds sendLock for
 * the whole send-and-wait, so one transaction runs at a time.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public class NftIntegrate : MonoBehaviour
{
    public static NftIntegrate instance;
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this);
    }

    public static string hash = "";
    /// <summary>
    /// Declared volatile so the main-thread write made by the coroutine is seen by the polling loop
    /// in wait.
    /// </summary>
    private static volatile bool isComplete = false;
    private static string URL = "https://gameserver.example/sendTransaction/v1/";
    public static string setActionResult = "";
    private static readonly System.Threading.SemaphoreSlim sendLock = new System.Threading.SemaphoreSlim(1, 1);

    private class PostData
    {
        public string Account;
        public string UserID;
        public string TokenID;
        public string TokenURI;
    }

    private static bool timeState = false;
    /// <summary>
    /// Only a connection or protocol error counts as failure here. isComplete is set after hash and
    /// setActionResult, so the waiter reads finished values.
    /// </summary>
    private System.Collections.IEnumerator SendNFTTransaction(string _addURL, string _account, string _tokenID, string _tokenURI)
    {
        Debug.Log("StakingIntegrate::SendCryptoTransaction() Start");
        isComplete = false;
        hash = "";

        PostData postData = new PostData();

        postData.Account = _account;
        // The user ID comes from the current AccountProfile at send time, not from the caller.
        postData.UserID = AccountProfile.instance.UserData.userid;
        postData.TokenID = _tokenID;
        postData.TokenURI = _tokenURI;

        string data = JsonUtility.ToJson(postData);

        UnityWebRequest request = new UnityWebRequest(URL + _addURL, "POST");
        byte[] postData1 = System.Text.Encoding.UTF8.GetBytes(data);
        request.uploadHandler = new UploadHandlerRaw(postData1);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
        {
            setActionResult = "false";
        }
        else
        {
            hash = request.downloadHandler.text;
            setActionResult = "true";
        }

        isComplete = true;
        Debug.Log("StakingIntegrate::SendCryptoTransaction() End");
        yield return true;
    }
    public static async Task<bool> wait()
    {
        // This reset is harmless because the coroutine yields on the send and cannot set
        // isComplete until a later frame, after wait has started spinning.
        isComplete = false;
        await Task.Run(() =>
        {
            do
            {
            } while (!isComplete);
        });
        return isComplete;
    }

    public static async Task<bool> waitSleep()
    {
        timeState = false;
        await Task.Run(() =>
        {
            do
            {
            } while (!timeState);
        });
        return timeState;
    }

    private System.Collections.IEnumerator Sleep(int second)
    {
        timeState = false;
        yield return new WaitForSeconds(second);
        timeState = true;
    }
    public static async Task<string> updateTokenUri(string _tokenId, string _tokenURI, string wallet)
    {
        // Holding sendLock across the start and the wait keeps a second call from resetting hash
        // or setActionResult mid-transaction; the finally releases it even if an exception
        // escapes.
        await sendLock.WaitAsync();
        try
        {
            setActionResult = "";
            instance.StartCoroutine(instance.SendNFTTransaction("UpdateTokenUri", wallet, _tokenId, _tokenURI));
            await wait();

            if (setActionResult == "true")
            {
                Debug.Log("NFTIntegrate::updateTokenUri()::TransResult :  " + hash);
                return hash;
            }

            Debug.Log("NFTIntegrate::updateTokenUri()::TransResult : failed ");
            // On failure the caller gets this message instead of a hash and can tell the two apart
            // only by the text.
            return "Network is busy. Transaction failed";
        }
        finally
        {
            sendLock.Release();
        }
    }

    public static async Task<string> createDefaultToken(string wallet)
    {
        await sendLock.WaitAsync();
        try
        {
            setActionResult = "";
            // A default token is requested with empty token ID and URI fields.
            instance.StartCoroutine(instance.SendNFTTransaction("CreateDefaultToken", wallet, "", ""));
            await wait();

            if (setActionResult == "true")
            {
                Debug.Log("NFTIntegrate::createDefaultToken()::TransResult :  " + hash);
                return hash;
            }

            Debug.Log("NFTIntegrate::createDefaultToken()::TransResult : failed ");
            return "Network is busy. Transaction failed";
        }
        finally
        {
            sendLock.Release();
        }
    }
}
