/*
 * Transfers tokens between wallets through the game server, using the same coroutine-and-poll
 * pattern as NftIntegrate. A public method converts the float amount into an integer base-unit
 * string, takes sendLock, starts SendCryptoTransaction on the singleton and waits for isComplete.
 * The coroutine leaves the response text in hash and "true" or "false" in setActionResult, and the
 * method returns the hash or a fixed failure message.
 */
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public class StakingIntegrate : MonoBehaviour
{
    public static StakingIntegrate instance;
    private void Awake()
    {
        if(instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        instance = this;
        DontDestroyOnLoad(this);
    }

    public static string hash = "";
    /// <summary>
    /// Written on the main thread and spun on by wait from a pool thread; volatile keeps that loop
    /// from reading a stale value.
    /// </summary>
    private static volatile bool isComplete = false;
    private static string URL = "https://gameserver.example/sendTransaction/v1/";
    public static string setActionResult = "";
    /// <summary>
    /// Has one permit because the static result fields can describe only one transfer at a time.
    /// </summary>
    private static readonly System.Threading.SemaphoreSlim sendLock = new System.Threading.SemaphoreSlim(1, 1);

    /// <summary>
    /// Serialized with JsonUtility, so these field names are the JSON keys sent.
    /// </summary>
    private class PostData
    {
        public string Account;
        public string ToAddress;
        public string Amounts;
    }

    private static bool timeState = false;
    private System.Collections.IEnumerator SendCryptoTransaction(string _addURL, string _account, string _toAddress, string _amounts)
    {
        Debug.Log("StakingIntegrate::SendCryptoTransaction() Start");
        isComplete = false;
        hash = "";

        PostData postData = new PostData();

        postData.Account = _account;
        postData.ToAddress = _toAddress;
        postData.Amounts = _amounts;

        string data = JsonUtility.ToJson(postData);

        // The action name is appended to the fixed base URL, so _addURL selects the server
        // operation.
        UnityWebRequest request = new UnityWebRequest(URL + _addURL, "POST");
        byte[] postData1 = System.Text.Encoding.UTF8.GetBytes(data);
        request.uploadHandler = new UploadHandlerRaw(postData1);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();

        // Only connection and protocol errors set "false"; any other outcome stores the body as
        // the hash.
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
        {
            setActionResult = "false";
        }
        else
        {
            hash = request.downloadHandler.text;
            setActionResult = "true";
        }

        // Set after the result fields so the waiter reads them complete.
        isComplete = true;
        Debug.Log("StakingIntegrate::SendCryptoTransaction() End");
        yield return true;
    }
    public static async Task<bool> wait()
    {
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
    /// <summary>
    /// Sends a token amount in 9-decimal base units; the conversion runs before the lock is taken
    /// because it touches no shared state.
    /// </summary>
    public static async Task<string> SendSport(float _amount, string _fromAddress, string _toAddress)
    {
        string _amounts = "";
        // For example, 1.25 formats as "1.250000000", splits at the point and joins to
        // "1250000000"; a value of zero or less becomes "0".
        string[] tokenValue = _amount.ToString("0.000000000", CultureInfo.InvariantCulture).Split('.');
        if (_amount > 0)
        {
            if (tokenValue.Length == 1)
            {
                _amounts = tokenValue[0] + "000000000";
            }
            else
            {
                _amounts = tokenValue[0] + tokenValue[1];
            }
        }

        else
        {
            _amounts = "0";
        }

        await sendLock.WaitAsync();
        try
        {
            setActionResult = "";
            instance.StartCoroutine(instance.SendCryptoTransaction("SendSport", _fromAddress, _toAddress, _amounts));
            // The coroutine's first step runs inside StartCoroutine up to the send, so the reset
            // inside wait happens before any completion can be signalled.
            await wait();

            if (setActionResult == "true")
            {
                Debug.Log("StakingIntegrate::SendSport()::TransResult :  " + hash);
                return hash;
            }

            Debug.Log("StakingIntegrate::SendSport()::TransResult : failed ");
            // Callers can tell this failure text from a hash only by its content.
            return "Network is busy. Transaction failed";
        }
        finally
        {
            // Released in finally so that a throw during the wait does not block every later
            // transfer.
            sendLock.Release();
        }
    }
    /// <summary>
    /// Uses the same flow and 9-decimal scaling as SendSport, posted to the SendEsg action.
    /// </summary>
    public static async Task<string> SendEsg(float _amount, string _fromAddress, string _toAddress)
    {
        string _amounts = "";
        string[] tokenValue = _amount.ToString("0.000000000", CultureInfo.InvariantCulture).Split('.');
        if (_amount > 0)
        {
            if (tokenValue.Length == 1)
            {
                _amounts = tokenValue[0] + "000000000";
            }
            else
            {
                _amounts = tokenValue[0] + tokenValue[1];
            }
        }

        else
        {
            _amounts = "0";
        }

        await sendLock.WaitAsync();
        try
        {
            setActionResult = "";
            instance.StartCoroutine(instance.SendCryptoTransaction("SendEsg", _fromAddress, _toAddress, _amounts));
            await wait();

            if (setActionResult == "true")
            {
                Debug.Log("StakingIntegrate::SendEsg()::TransResult :  " + hash);
                return hash;
            }

            Debug.Log("StakingIntegrate::SendEsg()::TransResult : failed ");
            return "Network is busy. Transaction failed";
        }
        finally
        {
            sendLock.Release();
        }
    }

    /// <summary>
    /// Scales to 18 decimal places instead of 9, so 0.25 becomes "0.250000000000000000" and then
    /// "0250000000000000000".
    /// </summary>
    public static async Task<string> SendMatic(float _amount, string _fromAddress, string _toAddress)
    {
        string _amounts = "";
        string[] tokenValue = _amount.ToString("0.000000000000000000", CultureInfo.InvariantCulture).Split('.');
        if (_amount > 0)
        {
            if (tokenValue.Length == 1)
            {
                _amounts = tokenValue[0] + "000000000000000000";
            }
            else
            {
                _amounts = tokenValue[0] + tokenValue[1];
            }
        }

        else
        {
            _amounts = "0";
        }

        await sendLock.WaitAsync();
        try
        {
            setActionResult = "";
            instance.StartCoroutine(instance.SendCryptoTransaction("SendMatic", _fromAddress, _toAddress, _amounts));
            await wait();

            if (setActionResult == "true")
            {
                Debug.Log("StakingIntegrate::SendSport()::TransResult :  " + hash);
                return hash;
            }

            Debug.Log("StakingIntegrate::SendSport()::TransResult : failed ");
            return "Network is busy. Transaction failed";
        }
        finally
        {
            sendLock.Release();
        }
    }


}
