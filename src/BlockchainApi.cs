/*
 * Acts as one persistent Unity component that talks to the blockchain backend over HTTP and to a
 * game server helper, and caches what comes back (token balances, price, NFT lists and details,
 * rake fee, wager limits) in public fields for other scripts to read after awaiting a call.
 * Configuration is loaded in a fixed order once the database manager reports it is ready, and only
 * then does the init event fire. Each backend call except the game server ones goes through one
 * private helper that serialises the body to JSON, adds a bearer header when a token is held, and
 * returns either the response text or the sentinel string "failed". Game creation and result calls
 * pass the stored wallet address and the profile's user id to the game server helper. Logging out,
 * or setting an empty wallet address, wipes the cached wallet, NFT and token state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Dorvemex.Generic.Blockchain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// This is a big script that directly deals with Dorvemex' API
/// Be very carefule when modifying any functions in this script
/// </summary>
public class BlockchainApi : MonoBehaviour
{
    /// <summary>
    /// Supplies the base URL: every request URL is built by appending a path to BlockchainData.API.
    /// SetBlockchainData replaces the whole object during init, so calls made before init use this
    /// default instance.
    /// </summary>
    public BlockchainData BlockchainData = new BlockchainData();
    public string PlayerNativeCurrency = "USD";
    /// <summary>
    /// Static singleton assigned in Awake; other scripts reach the cached data through it.
    /// </summary>
    public static BlockchainApi instance;

    /// <summary>
    /// Wallet address used for balances, NFT lookups, game calls and NFT updates. An empty value
    /// means no wallet: SetWalletAddress with an empty string triggers a full reset.
    /// </summary>
    [Header("TOKEN DATAS")] [Space(5)] [SerializeField]
    private string MetakeepWalletAddress;

    /// <summary>
    /// Points at one entry of MetakeepWalletTokenDatas, picked by name in SetActiveTokenData. Its
    /// contractAddress is sent by SetSPGameResult and SetMPGameResult, and CreateSPGame reads its
    /// balance, so it must be set before those calls.
    /// </summary>
    public TokenData ActiveTokenData { get; private set; } // The current active token data
    /// <summary>
    /// Written by GetTokenPrice; set to 0 when the request fails or returns an empty JSON object.
    /// </summary>
    public decimal ActiveTokenDataPrice;
    /// <summary>
    /// Filled by GetRALVOTIXBalances and set back to null on reset.
    /// </summary>
    public RALVOTIXData RALVOTIXTokenData { get; private set; }

    // THE CURRENT ACTIVE TOKEN ON FIREBASE MUST ALWAYS HAVE AT LEAST 1 TOKEN IN THE SETTINGS (MATIC BY DEFAULT)
    public ActiveTokensOnFirebase FirebaseTokenData { get; private set; }

    public float MaticGasFee { get; private set; } = 0.008f;
    /// <summary>
    /// Overwritten by GetRakeFeePercentage; falls back to 5 when that request fails.
    /// </summary>
    public float CurrentRakePercentage = 5f; // The current rake or fee percentage calculated from the API and Server

    /// <summary>
    /// Assigned once during the init sequence from the database manager.
    /// </summary>
    public MinMaxUsdWagers UsdWagerLimits { get; private set; }

    /// <summary>
    /// Replaced wholesale by GetTokenBalances and emptied on reset.
    /// </summary>
    public List<TokenData> MetakeepWalletTokenDatas = new List<TokenData>();

    /// <summary>
    /// Success flags written by the matching fetch methods; callers check them after awaiting the
    /// call rather than reading a return value.
    /// </summary>
    [Header("BOOLS FOR NFT DATA")] [Space(5)]
    public bool apiNftCollectionSuccess;

    public bool apiNftListSuccess;
    public bool apiNftDetailsSuccess;
    public bool apiUpdateNftSuccess;

    /// <summary>
    /// Written by IsHoldNeoNFT and forced to false on any request or parse failure.
    /// </summary>
    public bool isNFTHold;
    public bool handleThirdWebAccounts;
    public NftCollectionData GetNftCollectionData;
    public NftListGetData fetchedNftList;
    /// <summary>
    /// Kept as an untyped JObject because GetNft parses the response without a fixed model.
    /// </summary>
    public JObject fetchedNftDetails;
    /// <summary>
    /// True while PlayerGrindTokenWin waits on the server; CreateSPGame polls this flag so a single
    /// player game is not created in the middle of a grind-token payout.
    /// </summary>
    private bool isInGrindTokenServerCall;

    /// <summary>
    /// Restored from PlayerPrefs in Awake and attached to requests by HandleApiWebRequest.
    /// InitialiseReset deletes both the stored key and this value.
    /// </summary>
    public string ApiBearerToken { get; set; }
    /// <summary>
    /// Raised only after all four configuration loads in the init coroutine have finished.
    /// </summary>
    public static event Action OnBlockchainApiInit;
    private const string RALVOTIXContractAddress = "0xec1E041B32898b8a33F5a7789226f9d64c7ed287";
    private const string MaticContractAddress = "0x9c3c9283d3e44854697cd22d3faa240cfb032889";

    /// <summary>
    /// Keeps one surviving instance across scenes. A duplicate is destroyed and returns before
    /// subscribing to anything, so only the first instance handles NFT update events.
    /// </summary>
    private void Awake()
    {
        
        if (instance != null && instance != this)
        {
            Destroy(gameObject); // Ensure only one instance exists

            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
        // Routes stat changes from the attribute updater into OnUpdateNftNeeded on this instance.
        NFTAttributeUpdater.OnNftUpdateNeeded += OnUpdateNftNeeded;

        if (PlayerPrefs.HasKey("ApiBearerToken"))
        {
            ApiBearerToken = PlayerPrefs.GetString("ApiBearerToken");
        }

        // Empties any token entries the inspector may have serialised into the public list, so no
        // stale balances show before the first fetch.
        ClearInitialWalletTokenDatas();
    }

    private void OnEnable()
    {
        // Subscribed here and removed in OnDisable so the handlers stay paired while the object is
        // toggled.
        DatabaseManager.OnDatabaseManagerInit += DatabaseManager_OnDatabaseManagerInit;

        AuthManager.LoggedOut += InitialiseReset;
    }
    private void OnDisable()
    {
        DatabaseManager.OnDatabaseManagerInit -= DatabaseManager_OnDatabaseManagerInit;

        AuthManager.LoggedOut -= InitialiseReset;
    }

    private void DatabaseManager_OnDatabaseManagerInit()
    {
        StartCoroutine(DatabaseManager_OnDatabaseManagerInitCO());
    }

    /// <summary>
    /// Each yield waits for its load to finish before the next one starts, so the loads run
    /// strictly in sequence and listeners of OnBlockchainApiInit see blockchain data, active tokens
    /// and wager limits already in place.
    /// </summary>
    private IEnumerator DatabaseManager_OnDatabaseManagerInitCO()
    {
        yield return StartCoroutine(DatabaseManager.instance.GetBlockchainData(SetBlockchainData));

        yield return StartCoroutine(DatabaseManager.instance.GetUrlData());

        yield return StartCoroutine(DatabaseManager.instance.GetActiveTokens(SetFirebaseTokenData));

        yield return StartCoroutine(DatabaseManager.instance.GetUsdWagerLimits(SetUsdWagerLimits));

        OnBlockchainApiInit?.Invoke();
    }

    // These values come from API GET requests and they're 
    // Not replaceable simply by monobehaviour instance of the object
    public void SetBlockchainData(BlockchainData blockchainData)
    {
        BlockchainData = blockchainData;
    }

    /// <summary>
    /// Set the current active token settings stored on the firebase database
    /// </summary>
    /// <param name="tokenData">Token data.</param>
    private void SetFirebaseTokenData(ActiveTokensOnFirebase tokenData)
    {
        FirebaseTokenData = tokenData;
    }

    private void SetUsdWagerLimits(MinMaxUsdWagers wagerLimits)
    {
        UsdWagerLimits = wagerLimits;
    }

    /// <summary>
    /// Stores the wallet address. Clearing it also clears the bearer token and cached wallet data
    /// through InitialiseReset.
    /// </summary>
    public void SetWalletAddress(string eAddress)
    {
        MetakeepWalletAddress = eAddress;

        // Reset wallet functions immedietly when the metakeep address is set to ""
        if (string.IsNullOrEmpty(eAddress))
            InitialiseReset();
    }
    
    public string GetWalletAddress()
    {
        return MetakeepWalletAddress;
    }

    /// <summary>
    /// Linear, exact string match against the active-token names from the database. It needs the
    /// init sequence to have set FirebaseTokenData first.
    /// </summary>
    public bool IsTokenActive(string tokenName)
    {
        for (int i = 0; i < FirebaseTokenData.ActiveTokens.Length; i++)
            if (FirebaseTokenData.ActiveTokens[i] == tokenName)
                return true;

        return false;
    }

    /// <summary>
    /// Used to reset all the variables back to their original pristine condition
    /// </summary>
    public void InitialiseReset()
    {
        fetchedNftList = null;
        fetchedNftDetails = null;
        ClearInitialWalletTokenDatas();
        apiNftListSuccess = false;
        apiNftDetailsSuccess = false;
        MetakeepWalletAddress = "";
        PlayerPrefs.DeleteKey("ApiBearerToken");
        ApiBearerToken = string.Empty;
    }

    private void ClearInitialWalletTokenDatas()
    {
        RALVOTIXTokenData = null;
        MetakeepWalletTokenDatas.Clear();
    }

    /// <summary>
    /// Scans the whole list, so if two entries share a name the last one wins. With no match
    /// ActiveTokenData keeps its previous value.
    /// </summary>
    public void SetActiveTokenData(string tokenName)
    {
        for (int i = 0; i < MetakeepWalletTokenDatas.Count; i++)
            if (MetakeepWalletTokenDatas[i].tokenName == tokenName)
                ActiveTokenData = MetakeepWalletTokenDatas[i];
    }

    /// <summary>
    /// Posts the wallet address and replaces the token list with the parsed response, then
    /// refreshes the profile UI. On a "failed" result the previous list is kept as it was.
    /// </summary>
    public async Task GetTokenBalances()
    {
        string apiURL = BlockchainData.API + "sendtransaction/v1/balances";
        GetBalanceData postData = new GetBalanceData
        {
            address = GetWalletAddress()
        };

        string apiResult = await HandleApiWebRequest("POST", apiURL, true, postData);
        Debug.Log("BlockchainApi:: GetTokenBalances() data after making web resquest:\nAPI Response = " + apiResult);
        if (apiResult != "failed")
            try
            {
                // The old list is cleared, then the reference is swapped for the newly parsed
                // list.
                MetakeepWalletTokenDatas.Clear();
                MetakeepWalletTokenDatas = JsonConvert.DeserializeObject<List<TokenData>>(apiResult);

                // Update the UI
                PlayerProfileUI.instance.SetTokenBalancesUI();

                // Refresh the active token only if it has already been set
                if (ActiveTokenData != null)
                    SetActiveTokenData(ActiveTokenData.tokenName);
            }
            catch (Exception e)
            {
                Debug.LogError("BlockchainApi:: GetTokenBalances() error parsing JSON: " + e.Message);
            }
    }

    /// <summary>
    /// Posts the token address with a fixed amount string and parses the whole response body as a
    /// plain decimal number into ActiveTokenDataPrice.
    /// </summary>
    public async Task GetTokenPrice(string tokenAddress, string currency = "USD")
    {
        string theApiPost = BlockchainData.API + "api/v1/getTokenPrice";
        GetTokenPriceData postTokenPriceData = new GetTokenPriceData
        {
            address = tokenAddress,
            amount = "1000000000000000000"
        };

        string apiResult = await HandleApiWebRequest("POST", theApiPost, true, postTokenPriceData);

        Debug.Log("BlockchainApi:: GetTokenPrice() data after making web resquest:\nAPI Response = " + apiResult);

        // An empty JSON object "{}" is treated the same as a failed request, and the price becomes
        // 0.
        if (apiResult != "failed" && apiResult != "{}")
            ActiveTokenDataPrice = decimal.Parse(apiResult);
        else
        {
            Debug.LogError("BloackchainApi:: GetTokenPrice() Token Price is null! Setting Token Price to Zero");
            ActiveTokenDataPrice = 0;
        }
    }

    /// <summary>
    /// Sends a POST with no body, so HandleApiWebRequest adds no Content-Type header. On failure it
    /// stores an empty NftCollectionData instead of null and returns false.
    /// </summary>
    public async Task<bool> GetNftCollections()
    {
        string theApiPost = BlockchainData.API + "api/v1/getCollections";

        string apiResult = await HandleApiWebRequest("POST", theApiPost, true, null);

        if (apiResult != "failed" && apiResult != "{}")
        {
            GetNftCollectionData = JsonConvert.DeserializeObject<NftCollectionData>(apiResult);
            apiNftCollectionSuccess = true;
            return true;
        }

        GetNftCollectionData = new NftCollectionData();
        apiNftCollectionSuccess = false;
        return false;
    }

    /// <summary>
    /// Fetches one page of NFTs. The page number is sent as a string, for example page 2 becomes
    /// "2", and an empty address falls back to the player's own wallet.
    /// </summary>
    public async Task<bool> GetNftList(string game, string address, string type, string nftContract, int page)
    {
        string theApiPost = BlockchainData.API + "api/v1/fetchNFTList";
        GetNftListPostData postNftListData = new GetNftListPostData
        {
            gameType = game,
            NFTType = type,
            nftContract = nftContract,
            page = page.ToString()
        };

        if (address == "")
            postNftListData.address = GetWalletAddress();
        else
            postNftListData.address = address;

        string apiResult = await HandleApiWebRequest("POST", theApiPost, true, postNftListData);
        if (apiResult != "failed" && apiResult != "{}")
        {
            fetchedNftList = JsonConvert.DeserializeObject<NftListGetData>(apiResult);
            apiNftListSuccess = true;
            return true;
        }

        // On failure callers get an empty list object rather than null, together with a false
        // flag.
        fetchedNftList = new NftListGetData();
        apiNftListSuccess = false;
        return false;
    }

    /// <summary>
    /// This function uses unity's www request API. Don't change without thorough knowledge
    /// </summary>
    /// <param name="getOrPost"></param>
    /// <param name="apiURL"></param>
    /// <param name="usesBearerToken"></param>
    /// <param name="postData"></param>
    /// <returns></returns>
    private async Task<string> HandleApiWebRequest(string getOrPost, string apiURL, bool usesBearerToken, object postData = null)
    {
        UnityWebRequest webRequest;
        if (postData == null)
        {
            webRequest = new UnityWebRequest(apiURL, getOrPost);
            webRequest.downloadHandler = new DownloadHandlerBuffer();
        }
        else
        {
            // JsonUtility only writes serialisable public fields of the body object, so the data
            // classes must expose their values as plain fields for them to reach the server.
            string jsonBody = JsonUtility.ToJson(postData);
            byte[] bodyBytes = Encoding.UTF8.GetBytes(jsonBody);
            webRequest = new UnityWebRequest(apiURL, getOrPost);
            webRequest.uploadHandler = new UploadHandlerRaw(bodyBytes);
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");
        }
        // Set headers
        if (usesBearerToken && !string.IsNullOrEmpty(ApiBearerToken))
        {
            webRequest.SetRequestHeader("Authorization", "Bearer " + ApiBearerToken);
        }
        await webRequest.SendWebRequest();
        // Check for errors
        if (webRequest.result == UnityWebRequest.Result.DataProcessingError ||
        webRequest.result == UnityWebRequest.Result.ProtocolError ||
        webRequest.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.LogError("BloackchainApi:: HandleApiWebRequest() web request failed with:\n" +
             $"URL: {apiURL}\nError: {webRequest.error}\nResponse Code: {webRequest.responseCode}");
            return "failed";
        }
        return webRequest.downloadHandler.text;
    }

    /// <summary>
    /// For the API, the players wallet is created from the Google Apps script API so we can 
    /// create a game using an Opponent data type parameter
    /// </summary>
    /// <param name="amount"></param>
    /// <returns></returns>
    public async Task<string> CreateSPGame(float amount, string tokenContractAddress)
    {
        Debug.Log("BlockchainApi:: CreateSPGame() started with wager amount: " + amount + " and current balance: " +
        ActiveTokenData.tokenBalance);
        string gameId = "failed";
        try
        {
            while (isInGrindTokenServerCall)
                await Task.Delay(TimeSpan.FromMilliseconds(100));
            gameId = await GameServerIntegrate.CreateSPGame(amount, GetWalletAddress(), AccountProfile.instance.UserData.userid,
            tokenContractAddress);
            Debug.Log("BlockchainApi:: CreateSPGame() ended with GameID: " + gameId);
            return gameId;
        }
        catch (Exception ex)
        {
            Debug.Log("BlockchainApi:: CreateSPGame() failed with exception: " + ex.Message);
            return gameId;
        }
    }

    /// <summary>
    /// Sends the result as a string, for example 75 becomes "75", together with the active token's
    /// contract address. Returns false when the server call throws.
    /// </summary>
    public async Task<bool> SetSPGameResult(string gameId, int winPercentage)
    {
        Debug.Log("BlockchainApi::SetSPGameResult() started with GameID: " + 
        gameId + " and win percentage: " + winPercentage);
        var result = false;

        var winPercentageString = winPercentage.ToString();

        try
        {
            result = await GameServerIntegrate.SetSPGameResult(gameId, winPercentageString, GetWalletAddress(), AccountProfile.instance.UserData.userid,
            ActiveTokenData.contractAddress);
            Debug.Log("BlockchainApi:: SetSPGameResult() ended with result: " + result);
            return result;
        }
        catch (Exception ex)
        {
            Debug.Log("BlockchainApi:: SetSPGameResult() failed with exception: " + ex.Message);
            return result;
        }
    }

    /// <summary>
    /// For the API, the players wallet is created from the Google Apps script API so we can 
    /// create a game using an Opponent data type parameter
    /// </summary>
    /// <param name="amount"></param>
    /// <returns></returns>
    public async Task<string> CreateMPGame(float amount, string opponentWallet, string opponentUserId, string tokenContractAddress)
    {
        Debug.Log("BlockchainApi:: CreateMPGame() started with:\n" +
        $"Wager Amount: {amount}\nOpponent Wallet: {opponentWallet}\n" +
        $"Opponent UserID: {opponentUserId}\nToken Address: {tokenContractAddress}");
        var gameId = "failed";
        try
        {
            gameId = await GameServerIntegrate.CreateMPGame(amount, GetWalletAddress(), opponentWallet,
            AccountProfile.instance.UserData.userid, opponentUserId, tokenContractAddress);
            Debug.Log("BlockchainApi:: CreateMPGame() returned with GameID: " + gameId);

            return gameId;
        }
        catch (Exception e)
        {
            Debug.Log("BlockchainApi:: CreateMPGame() failed with exception: " + e.Message);
            return gameId;
        }
    }

    /// <summary>
    /// Only called by the winner or the game creator
    /// </summary>
    /// <returns></returns>
    public async Task<bool> SetMPGameResult(string gameId)
    {
        Debug.Log("BlockchainApi::SetMPGameResult() started with GameID " + gameId);
        if (gameId == "") return false;
        var result = await GameServerIntegrate.SetMPGameResult(gameId, GetWalletAddress(),
            AccountProfile.instance.UserData.userid, ActiveTokenData.contractAddress);
        Debug.Log("BlockchainApi:: SetMPGameResult() ended with result: " + result);

        return result;
    }

    /// <summary>
    /// Sets the busy flag for the length of the server call and clears it after the try/catch, so
    /// it is reset even when the call throws. Balances are reloaded only when the server reports
    /// completion.
    /// </summary>
    public async Task PlayerGrindTokenWin(float amount)
    {
        Debug.Log("BlockchainApi::PlayerGrindTokenWin() started with token amount: " + amount +
            " for user: " + AccountProfile.instance.UserData.userid);
        isInGrindTokenServerCall = true;
        var complete = false;
        try
        {
            complete = await GameServerIntegrate.PlayerGrindTokenWin(amount, AccountProfile.instance.UserData.userid, GetWalletAddress());
            Debug.Log("BlockchainApi:: PlayerGrindTokenWin() ended with GameID: " + complete);
        }
        catch (Exception ex)
        {
            Debug.Log("BlockchainApi:: PlayerGrindTokenWin() failed with exception: " + ex);
        }
        isInGrindTokenServerCall = false;
        if (complete)
            await GetTokenBalances();
    }
    /// <summary>
    /// Returns the server's answer on whether the player could join; any exception gives false.
    /// </summary>
    public async Task<bool> PlayerJoinTournament(float amount, int tournamentID)
    {
        var hasEnoughToken = false;
        Debug.Log("BlockchainApi::PlayerGrindTokenWin() with token amount " + amount + " for user " + AccountProfile.instance.UserData.userid);
        try
        {
            hasEnoughToken = await GameServerIntegrate.JoinTournament(amount, AccountProfile.instance.UserData.userid, GetWalletAddress(), tournamentID);
        }
        catch
        {
            Debug.Log("Join Tournament Failed !! Check Server for further info!");
        }

        return hasEnoughToken;
    }

    /// <summary>
    /// Async void event handler for NFT stat changes. It reads strength, accuracy and control from
    /// the current cue's metadata, posts them through UpdateNft, and writes the returned token URI
    /// on-chain only when the reply starts with "http". The "error" reply from UpdateNft does not
    /// start with "http", so a failed post skips the on-chain step.
    /// </summary>
    private async void OnUpdateNftNeeded(int str, int acc, int con)
    {
        apiUpdateNftSuccess = false;
        Debug.Log("BlockchainApi::OnUpdateNftNeeded() about to update nft cue with ID = " +
            InventoryManager.Instance.CurrentNFTCue.id);

        var tokenUriString =
            await UpdateNft("pool", "cue", InventoryManager.Instance.CurrentNFTCue.id, 0,
                int.Parse(InventoryManager.Instance.CurrentNFTCue.metadata["strength"].ToString()),
                int.Parse(InventoryManager.Instance.CurrentNFTCue.metadata["accuracy"].ToString()),
                int.Parse(InventoryManager.Instance.CurrentNFTCue.metadata["control"].ToString()));

        if (tokenUriString.StartsWith("http"))
            try
            {
                // A reply equal to the busy message is turned into an exception, so player
                // attributes are saved only after a successful URI update.
                if (await NftIntegrate.updateTokenUri(InventoryManager.Instance.CurrentNFTCue.id, tokenUriString,
                    GetWalletAddress()) == "Network is busy. Transaction failed")
                    throw new Exception("the token URI update transaction failed");
                Debug.Log("BlockchainApi::OnUpdateNftNeeded nft updated");

                apiUpdateNftSuccess = true;

                AccountProfile.instance.SavePlayerAttributes();
            }
            catch (Exception e)
            {
                Debug.Log("BlockchainApi::OnUpdateNftNeeded failed with exception: " + e.Message +
                          "; " + str + acc + con + " was not added back to SP balance and cue properties were not reset");
            }
    }

    /// <summary>
    /// Posts the new NFT stats with an empty signature. It returns "error" when the request fails
    /// and otherwise returns the raw response, which OnUpdateNftNeeded treats as a token URI.
    /// </summary>
    public async Task<string> UpdateNft(string game, string type, string id, int level, int strength, int accuracy, int control)
    {
        string theApiPost = BlockchainData.API + "api/v1/getCollections";

        UpdateNftData postUpdatedNftText = new UpdateNftData
        {
            address = MetakeepWalletAddress,
            signature = "",
            gameType = game,
            NFTType = type,
            Id = id,
            level = level,
            strength = strength,
            accuracy = accuracy,
            control = control
        };

        string apiResult = await HandleApiWebRequest("POST", theApiPost, true, postUpdatedNftText);

        switch (apiResult)
        {
            case "failed":
                apiUpdateNftSuccess = false;
                return "error";
            default:
                apiUpdateNftSuccess = true;
                return apiResult;
        }
    }

    /// <summary>
    /// On a failed or empty reply only the flag is set to false, and fetchedNftDetails keeps
    /// whatever it held before.
    /// </summary>
    public async Task GetNft(string id, string nftContractAddress)
    {
        string theApiPost = BlockchainData.API + "api/v1/fetchNftDetails";
        GetNftData postNftData = new GetNftData
        {
            tokenId = id,
            contractAddress = nftContractAddress
        };

        string apiResult = await HandleApiWebRequest("POST", theApiPost, true, postNftData);

        if (apiResult != "failed" && apiResult != "{}")
        {
            fetchedNftDetails = JObject.Parse(apiResult);
            apiNftDetailsSuccess = true;
        }
        else
        {
            apiNftDetailsSuccess = false;
        }
    }

    /// <summary>
    /// Sends a GET with the owner address appended to the path and reads the isHold field from the
    /// JSON reply. Parse errors and failed requests both set isNFTHold to false.
    /// </summary>
    public async Task IsHoldNeoNFT(string ownerAddress)
    {
        string theApiIsHold = "http://203.0.113.10:3044/api/" + ownerAddress;

        string apiResult = await HandleApiWebRequest("GET", theApiIsHold, true, null);

        if (apiResult != "failed")
            try
            {
                var apiResponse = JsonUtility.FromJson<APIResponse>(apiResult);
                isNFTHold = apiResponse.isHold;
            }
            catch (Exception e)
            {
                Debug.Log("BloackchainApi:: IsHoldNeoNFT() error parsing JSON: " + e.Message);
                isNFTHold = false;
            }
        else
            isNFTHold = false;
    }

    /// <summary>
    /// Posts a fixed address and amount and parses the whole reply as a float percentage, for
    /// example "2.5" gives 2.5. A failed request restores the 5% default.
    /// </summary>
    public async Task GetRakeFeePercentage()
    {
        string theApiPost = BlockchainData.API + "api/v1/getRakeFee";
        GetTokenPriceData postTokenPriceData = new GetTokenPriceData
        {
            address = "0x8B65efE0E27D090F6E46E0dFE93E73d3574E5d99",
            amount = "1000000000000000000"
        };

        string apiResult = await HandleApiWebRequest("POST", theApiPost, true, postTokenPriceData);

        if (apiResult != "failed")
            CurrentRakePercentage = float.Parse(apiResult);
        else
            CurrentRakePercentage = 5; // 5% is the default rake fee
    }

    /// <summary>
    /// Posts the wallet address and stores the parsed reply. A failed request leaves the previous
    /// value in place, and a parse error after the null assignment leaves it null.
    /// </summary>
    public async Task GetRALVOTIXBalances()
    {
        string apiURL = BlockchainData.API + "sendTransaction/v1/getRALVOTIXBalance";

        GetRALVOTIXWalletAddressData postData = new GetRALVOTIXWalletAddressData
        {
            Account = GetWalletAddress()
        };

        string apiResult = await HandleApiWebRequest("POST", apiURL, true, postData);
        if (apiResult != "failed")
            try
            {
                RALVOTIXTokenData = null;
                RALVOTIXTokenData = JsonConvert.DeserializeObject<RALVOTIXData>(apiResult);
            }
            catch (Exception e)
            {
                Debug.LogError("BlockchainApi::GetRALVOTIXBalances() error parsing JSON: " + e.Message);
            }
    }
}
