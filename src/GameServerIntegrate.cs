/*
 * Wraps the game server's blockchain endpoints as static async calls for wagers, game results,
 * token payouts, tournament entry, NFT minting, metadata updates and image upload. Each public
 * method fills one of the serializable payload classes, turning token amounts into integer
 * base-unit strings, and passes it to HandleApiWebRequest. That method posts the payload with the
 * shared bearer token and returns either the raw body or the marker "failed". The caller then
 * reads the body with Json.NET and reduces it to a game ID, a status text or a bool. Base URLs and
 * the token come from BlockchainApi.instance, so it must exist before any call.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Globalization;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// JsonUtility turns the public fields of these payload classes into JSON keys, so each field's
/// exact name and spelling is the key the server receives; amounts travel as decimal-digit strings.
/// </summary>
[Serializable] public class CreateSPGameData { public string CreatePlayer; public string BetAmounts; public string UserID; public string TokenAddress; }
[Serializable] public class CreateMPGameData { public string CreatePlayer; public string JoinPlayer; public string BetAmounts; public string UserID_Creator; public string UserID_Joiner; public string TokenAddress; }
[Serializable] public class JoinTournamentData { public string UserID; public string Amount; public string Player; public string TournamentID; }
[Serializable] public class EarnSportData { public string UserID; public string Amounts; public string Player; }
[Serializable] public class CreateNFTTransactionData { public string walletAddress; public string collection; public string type; public string name; }
[Serializable] public class CreateAvatarNFTData { public string name; public string description; public string metadata; public string is_default; public string userAddress; }
[Serializable] public class CreateApparelNFTData { public string name; public string description; public string metadata; public string is_default; public string userAddress; }
[Serializable] public class UpdateNFTMetadataData { public string metadata; public string nft_type; public string is_default; public string userAddress; public string collectionAddress; public string token_id; }
[Serializable] public class SetClothingNFTSellableData { public string tokenId; public string sellable; }
/// <summary>
/// Holds multipart form sections instead of JSON fields; HandleApiWebRequest posts this list
/// directly for the upload endpoint.
/// </summary>
[Serializable] public class UploadToIPFSData { public List<IMultipartFormSection> file; }

/// <summary>
/// Type starts at 1, and neither result method here sets it, so both result requests send 1.
/// </summary>
[Serializable] public class SetSPGameResultData { public string GameID; public int Type = 1; public string UserID; public string result; public string winAddress; public string ReductionFee; public string TokenAddress; }
[Serializable] public class SetMPGameResultData { public string GameID; public int Type = 1; public string UserID; public string WinAddress; public string ReductionFee; public string TokenAddress; }
/// <summary>
/// Keeps one instance alive across scene loads, while all API methods are static and need no
/// instance reference.
/// </summary>
public class GameServerIntegrate : MonoBehaviour
{
    public static GameServerIntegrate instance;
    /// <summary>
    /// A second copy created by a later scene destroys its own GameObject and leaves the first
    /// instance in place.
    /// </summary>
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

    /// <summary>
    /// Returns the server's GameID for a new single-player wager, or "failed" when the request
    /// fails or the response's result flag is false.
    /// </summary>
    public static async Task<string> CreateSPGame(float _amount, string _creatorWalletAddress, string _creatorUserID, string _creatorTokenContractAddress)
    {
        string api = BlockchainApi.instance.BlockchainData.API + "sendtransaction/v1/CreateSPGame";

        // Amounts go out in 18-decimal base units. The float is printed with the invariant culture
        // and reparsed as decimal, so the printed digits are the ones scaled. The whole and
        // fractional parts are scaled separately, and the BigInteger conversion drops any fraction
        // left over; for example, 1.5 gives 1 × 10^18 + 0.5 × 10^18 = 1500000000000000000.
        var tokenPowTen = BigInteger.Pow(10,18);
        var decAmount = decimal.Parse(_amount.ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture);
        // Casting 10^18 to decimal is exact because it is well inside decimal's range, and the
        // scaled fraction always stays below 10^18.
        var wagerAmount = new BigInteger(decimal.Truncate(decAmount)) * tokenPowTen + new BigInteger((decAmount - decimal.Truncate(decAmount)) * (decimal)tokenPowTen);
        var wagerAmountString = wagerAmount.ToString();

        CreateSPGameData apiData = new CreateSPGameData
        {
            CreatePlayer = _creatorWalletAddress,
            BetAmounts = wagerAmountString,
            UserID = _creatorUserID,
            TokenAddress = _creatorTokenContractAddress
        };


        Debug.Log($"GameServerIntegrate:: CreateSPGame() data before making web request:\nURL = {api}\nWager Amount = {wagerAmountString}\nUserID = {_creatorUserID}\nPlayer Wallet Address = {_creatorWalletAddress}\nToken Address = {_creatorTokenContractAddress}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: CreateSPGame() data after making web resquest:\nAPI Response = {result}");

        // Any body other than "failed" is parsed as JSON, and only a true result flag yields the
        // GameID.
        if (result != "failed")
        {
            JObject response = JObject.Parse(result);
            if ((bool)response["result"])
                return response["GameID"].ToString();
        }
        return "failed";
    }
    /// <summary>
    /// Follows the same flow as CreateSPGame for a two-player wager, sending both wallets and both
    /// user IDs in one request and scaling the amount to the same 18 decimals.
    /// </summary>
    public static async Task<string> CreateMPGame(float _amount, string _creatorWalletAddress, string _joinerWalletAddress, string _creatorUserID, string _joinerUserID, string tokenAddress)
    {
        string api = BlockchainApi.instance.BlockchainData.API + "sendtransaction/v1/CreateMPGame";

        var tokenPowTen = BigInteger.Pow(10,18);
        var decAmount = decimal.Parse(_amount.ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture);
        var wagerAmount = new BigInteger(decimal.Truncate(decAmount)) * tokenPowTen + new BigInteger((decAmount - decimal.Truncate(decAmount)) * (decimal)tokenPowTen);
        var wagerAmountString = wagerAmount.ToString();

        CreateMPGameData apiData = new CreateMPGameData
        {
            CreatePlayer = _creatorWalletAddress,
            JoinPlayer = _joinerWalletAddress,
            BetAmounts = wagerAmountString,
            UserID_Creator = _creatorUserID,
            UserID_Joiner = _joinerUserID,
            TokenAddress = tokenAddress
        };

        Debug.Log($"GameServerIntegrate:: CreateMPGame() data before making web request:\nURL = {api}\nWager Amount = {wagerAmountString}\nUserID Creator = {_creatorUserID}\nUserID Joiner = {_joinerUserID}\nCreate Player Wallet Address= {_creatorWalletAddress}\nJoin Player Wallet Address= {_joinerWalletAddress}\nToken Address = {tokenAddress}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: CreateMPGame() data after making web resquest:\nAPI Response = {result}");

        if (result != "failed")
        {
            JObject response = JObject.Parse(result);
            if ((bool)response["result"])
                return response["GameID"].ToString();
        }

        return "failed";
    }
    /// <summary>
    /// Reports a finished single-player game, sending winPercentage as the result text along with a
    /// fee reduction read from the current avatar; returns true only when the response's result
    /// flag is true.
    /// </summary>
    public static async Task<bool> SetSPGameResult(string gameID, string winPercentage, string walletAddress, string userID, string tokenAddress)
    {
        string api = BlockchainApi.instance.BlockchainData.API + "sendtransaction/v1/SetSPGameResult";
        
        var currAvatar = InventoryManager.Instance.CurrentAvatar;
        // The rake discount comes from the equipped avatar's metadata: a positive value is
        // truncated to int, so 2.7 is sent as "2", while null metadata or a value of zero or less
        // sends "0". InventoryManager.Instance.CurrentAvatar must be set before calling.
        var rakeDiscount = (currAvatar.metadata != null && (float)currAvatar.metadata["rake_discount"] > 0f) ? (int)currAvatar.metadata["rake_discount"] : 0;

        SetSPGameResultData apiData = new SetSPGameResultData
        {
            GameID = gameID,
            UserID = userID,
            winAddress = walletAddress,
            result = winPercentage,
            ReductionFee = rakeDiscount.ToString(),
            TokenAddress = tokenAddress
        };

        Debug.Log($"GameServerIntegrate:: SetSPGameResult() data before making web request:\nURL = {api}\nGameID = {gameID}\nUserID = {userID}\nPlayer Wallet Address = {walletAddress}\nWin Percentage = {winPercentage}\nReduction Fee = {rakeDiscount}\nToken Address = {tokenAddress}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: SetSPGameResult() data after making web resquest:\nAPI Response = {result}");

        if (result != "failed")
        {
            JObject response = JObject.Parse(result);
            if ((bool)response["result"])
                return true;
        }
        return false;
    }
    /// <summary>
    /// Reports the winner of a multiplayer game with the same avatar-based fee reduction; the
    /// payload has no result text, just the winning wallet and user ID.
    /// </summary>
    public static async Task<bool> SetMPGameResult(string gameID, string walletAddress, string userID, string tokenAddress)
    {
        string api = BlockchainApi.instance.BlockchainData.API + "sendtransaction/v1/SetMPGameResult";

        var currAvatar = InventoryManager.Instance.CurrentAvatar;
        var rakeDiscount = (currAvatar.metadata != null && (float)currAvatar.metadata["rake_discount"] > 0f) ? (int)currAvatar.metadata["rake_discount"] : 0;
        SetMPGameResultData apiData = new SetMPGameResultData()
        {
            GameID = gameID,
            UserID = userID,
            WinAddress = walletAddress,
            ReductionFee = rakeDiscount.ToString(),
            TokenAddress = tokenAddress
        };

        Debug.Log($"GameServerIntegrate:: SetMPGameResult() data before making web request:\nURL = {api}\nGameID = {gameID}\nWinner UserID = {userID}\nWinner Wallet Address = {walletAddress}\nReduction Fee = {rakeDiscount}\nToken Address = {tokenAddress}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: SetMPGameResult() data after making web resquest:\nAPI Response = {result}");

        if (result != "failed")
        {
            JObject response = JObject.Parse(result);
            if ((bool)response["result"])
                return true;
        }
        return false;
    }
    /// <summary>
    /// Pays a token amount to a player through the transaction API and returns true only when the
    /// body is exactly "success".
    /// </summary>
    public static async Task<bool> PlayerGrindTokenWin(float tokenAmount, string userID, string walletAddress)
    {
        string api = BlockchainApi.instance.BlockchainData.TransactionAPI + "EarnSport";

        string tokenAmountString;

        // This amount is in 9-decimal base units: formatting to nine places and dropping the point
        // gives the integer, so 2.5 becomes "2.500000000" and then "2500000000". Below one the
        // leading zero stays, so 0.25 becomes "0250000000". If the text has no point and splits
        // into one part, nine zeros are appended.
        string[] tokenValue = tokenAmount.ToString("0.000000000", CultureInfo.InvariantCulture).Split('.');
        if (tokenAmount > 0)
        {
            if (tokenValue.Length == 1)
            {
                tokenAmountString = tokenValue[0] + "000000000";
            }
            else
            {
                tokenAmountString = tokenValue[0] + tokenValue[1];
            }
        }
        else
        {
            // Zero and negative amounts are both sent as "0", never as a signed value.
            tokenAmountString = "0";
        }

        EarnSportData apiData = new EarnSportData
        {
            UserID = userID,
            Amounts = tokenAmountString,
            Player = walletAddress,

        };

        Debug.Log($"GameServerIntegrate:: PlayerGrindTokenWin() data before making web request:\nURL = {api}\nToken Amount = {tokenAmountString}\nUserID = {userID}\nPlayer Wallet Address = {walletAddress}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: PlayerGrindTokenWin() data after making web resquest:\nAPI Response = {result}");

        // The body is not parsed; it must equal "success" exactly, so a JSON reply or surrounding
        // whitespace counts as failure.
        if (result != "failed" && result == "success")
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Enters a tournament, charging the amount in the same 9-decimal units as PlayerGrindTokenWin;
    /// the tournament ID is sent as its decimal text.
    /// </summary>
    public static async Task<bool> JoinTournament(float _amount, string userID, string walletAddress, int tournamentID)
    {
        string api = BlockchainApi.instance.BlockchainData.TransactionAPI + "JoinTournament";

        string wagerAmountString;

        string[] tokenValue = _amount.ToString("0.000000000", CultureInfo.InvariantCulture).Split('.');
        if (_amount > 0)
        {
            if (tokenValue.Length == 1)
            {
                wagerAmountString = tokenValue[0] + "000000000";
            }
            else
            {
                wagerAmountString = tokenValue[0] + tokenValue[1];
            }
        }
        else
        {
            wagerAmountString = "0";
        }

        JoinTournamentData apiData = new JoinTournamentData
        {
            UserID = userID,
            Amount = wagerAmountString,
            Player = walletAddress,
            TournamentID = tournamentID.ToString()
        };

        Debug.Log($"GameServerIntegrate:: JoinTournament() data before making web request\nURL = {api}\nToken Amount = {wagerAmountString}\nUserID = {userID}\nPlayer Wallet Address= {walletAddress}\nTournament ID = {tournamentID}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: JoinTournament() data after making web resquest:\nAPI Response = {result}");

        // Success is any body that contains the text "true" anywhere in it.
        if (result != "failed" && result.Contains("true"))
        {
            return true;
        }
        return false;

    }
    /// <summary>
    /// Requests NFT creation for a wallet and returns "success" when the response's msg equals that
    /// text, otherwise "failed".
    /// </summary>
    public static async Task<string> CreateNFT(string walletAddress, string collection, string type, string name)
    {
        string api = BlockchainApi.instance.BlockchainData.API + "sendtransaction/v1/createNFT";

        CreateNFTTransactionData apiData = new CreateNFTTransactionData
        {
            walletAddress = walletAddress,
            collection = collection,
            type = type,
            name = name
        };

        Debug.Log($"GameServerIntegrate:: CreateNFT() data before making web request:\nURL = {api}\nPlayer Wallet Address = {walletAddress}\nNFT Collection = {collection}\nNFT Type = {type}\nNFT Name = {name}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: CreateNFT() data after making web resquest:\nAPI Response = {result}");
        
        if (result != "failed")
        {
            JObject response = JObject.Parse(result);
            if (response["msg"].ToString() == "success")
                return response["msg"].ToString();
        }

        return "failed";
    }
    /// <summary>
    /// Mints an avatar NFT. The metadata object is serialized to a JSON string and sent as one
    /// string field, not as a nested object. Returns the status field as text when it is true,
    /// otherwise "failed".
    /// </summary>
    public static async Task<string> CreateAvatarNFT(string name, string description, JObject metadata, string isDefault, string walletAddress)
    {
        string api = BlockchainApi.instance.BlockchainData.API + "api/v1/mintAvatarNFT";

        CreateAvatarNFTData apiData = new CreateAvatarNFTData
        {
            name = name,
            description = description,
            metadata = metadata.ToString(),
            is_default = isDefault,
            userAddress = walletAddress
        };

        Debug.Log($"GameServerIntegrate:: CreateAvatarNFT() data before making web resquest:\nURL = {api}\nName = {name}\nDescription = {description}\nMetadata = {metadata.ToString()}\nIs Default = {isDefault}\nPlayer Wallet Address = {walletAddress}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: CreateAvatarNFT() data after making web resquest:\nAPI Response = {result}");

        if (result != "failed")
        {
            JObject response = JObject.Parse(result);
            if ((bool)response["status"])
                return response["status"].ToString();
        }

        return "failed";
    }
    /// <summary>
    /// Same as CreateAvatarNFT, but posts to the clothing mint endpoint.
    /// </summary>
    public static async Task<string> CreateApparelNFT(string name, string description, JObject metadata, string isDefault, string walletAddress)
    {
        string api = BlockchainApi.instance.BlockchainData.API + "api/v1/mintClothNFT";

        CreateApparelNFTData apiData = new CreateApparelNFTData
        {
            name = name,
            description = description,
            metadata = metadata.ToString(),
            is_default = isDefault,
            userAddress = walletAddress
        };

        Debug.Log($"GameServerIntegrate:: CreateApparelNFT() data before making web resquest:\nURL = {api}\nName = {name}\nDescription = {description}\nMetadata = {metadata.ToString()}\nIs Default = {isDefault}\nPlayer Wallet Address = {walletAddress}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: CreateApparelNFT() data after making web resquest:\nAPI Response = {result}");
        
        if (result != "failed")
        {
            JObject response = JObject.Parse(result);
            if ((bool)response["status"])
                return response["status"].ToString();
        }

        return "failed";
    }
    /// <summary>
    /// Sets whether a clothing token can be sold; the sellable flag is passed through exactly as
    /// the given text.
    /// </summary>
    public static async Task<string> SetClothingNFTSellable(string token_id, string sellable)
    {
        string api = BlockchainApi.instance.BlockchainData.API + "api/v1/setTokenSellable";

        SetClothingNFTSellableData apiData = new SetClothingNFTSellableData
        {
            tokenId = token_id,
            sellable = sellable
        };

        Debug.Log($"GameServerIntegrate:: SetClothingNFTSellable() data before making web resquest:\nURL = {api}\nToken ID = {token_id}\nSellable = {sellable}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: SetClothingNFTSellable() data after making web resquest:\nAPI Response = {result}");

        if (result != "failed")
        {
            JObject response = JObject.Parse(result);
            if ((bool)response["status"])
                return response["status"].ToString();
        }

        return "failed";
    }    
    /// <summary>
    /// Replaces the metadata of an existing NFT, identified by collection address and token ID,
    /// again sending metadata as a JSON string; returns the status text or "failed".
    /// </summary>
    public static async Task<string> UpdateNFTMetadata(JObject metadata, string nft_type, string isDefault, string walletAddress, string collectionAddress, string token_id)
    {
        string api = BlockchainApi.instance.BlockchainData.API + "api/v1/updateNFTMetadata";

        UpdateNFTMetadataData apiData = new UpdateNFTMetadataData
        {
            metadata = metadata.ToString(),
            nft_type = nft_type,
            is_default = isDefault,
            userAddress = walletAddress,
            collectionAddress = collectionAddress,
            token_id = token_id,
        };

        Debug.Log($"GameServerIntegrate:: UpdateNFTMetadata() data before making web resquest:\nURL = {api}\nNFT Type = {nft_type}\nMetadata = {metadata.ToString()}\nIs Default = {isDefault}\nPlayer Wallet Address = {walletAddress}\nCollection Address = {collectionAddress}\nToken ID = {token_id}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: UpdateNFTMetadata() data after making web resquest:\nAPI Response = {result}");
        
        if (result != "failed")
        {
            JObject response = JObject.Parse(result);
            if ((bool)response["status"])
                return response["status"].ToString();
        }

        return "failed";
    }
    /// <summary>
    /// Uploads a texture as PNG and returns the hosted file's url, or "failed" for a null image, a
    /// failed request or a false success flag.
    /// </summary>
    public static async Task<string> UploadToIPFS(Texture2D image)
    {
        if (image == null)
            return "failed";

        string api = BlockchainApi.instance.BlockchainData.API + "api/v1/uploadToIPFS";
        byte[] imageBytes = image.EncodeToPNG();
        
        UploadToIPFSData apiData = new UploadToIPFSData
        {
            file = new List<IMultipartFormSection>() {
                new MultipartFormFileSection("file", imageBytes, "file.png", "image/png")
            }
        };

        Debug.Log($"GameServerIntegrate:: UploadToIPFS() data before making web resquest:\nURL = {api}");
        string result = await HandleApiWebRequest(api, apiData);
        Debug.Log($"GameServerIntegrate:: UploadToIPFS() data after making web resquest:\nAPI Response = {result}");

        if (result != "failed")
        {
            JObject response = JObject.Parse(result);
            if ((bool)response["success"])
                return response["url"].ToString();
        }

        return "failed";
    }
    /// <summary>
    /// Holds the body of the most recent request. It is cleared when each request starts and is
    /// shared by all callers, so overlapping requests overwrite one another's value.
    /// </summary>
    public static string hash = "";
    /// <summary>
    /// Posts apiData to apiURL and returns the response body, or "failed" after a connection,
    /// data-processing or protocol error. Because "failed" is the error marker, a body of exactly
    /// that text looks the same to callers.
    /// </summary>
    private static async Task<string> HandleApiWebRequest(string apiURL, object apiData)
    {
        hash = string.Empty;

        UnityWebRequest request;

        // A URL containing "uploadToIPFS" is sent as a multipart form, and apiData must then be an
        // UploadToIPFSData or the cast throws; every other URL gets a UTF-8 JSON body from
        // JsonUtility.
        if (apiURL.Contains("uploadToIPFS"))
        {
            request = UnityWebRequest.Post(apiURL, ((UploadToIPFSData)apiData).file);
        }
        else
        {
            string data = JsonUtility.ToJson(apiData);
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(data);
            request = new UnityWebRequest(apiURL, "POST");
            request.uploadHandler = new UploadHandlerRaw(postData);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
        }

        // The bearer header is added only when BlockchainApi holds a non-empty token; otherwise
        // the request goes out without Authorization.
        if (!string.IsNullOrEmpty(BlockchainApi.instance.ApiBearerToken))
        {
            request.SetRequestHeader("Authorization", $"Bearer {BlockchainApi.instance.ApiBearerToken}");
        }
        // Execution resumes here once the request has finished, so the result and body below are
        // final.
        await request.SendWebRequest();
        if (request.result is UnityWebRequest.Result.ConnectionError or UnityWebRequest.Result.DataProcessingError or UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError($"GameServerIntegrate:: HandleApiWebRequest() web request for URL {apiURL} failed with\nError: {request.error}\n Response Code: {request.responseCode}");

            return "failed";
        }

        // The body is stored in hash before returning, so it stays readable until the next request
        // clears it.
        hash = request.downloadHandler.text;
        return hash;
    }
}
