/*
 * Plain data holders with public fields and no behavior of their own, grouped around wallet
 * balances, tokens and NFTs. NFT entries are kept as loose JObject items, so the shape of each
 * entry is not fixed by any class here. Classes declared without an access modifier are internal,
 * so only code in the same assembly can use them.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dorvemex.Generic.Blockchain
{
    /// <summary>
    /// Marking the class Serializable lets Unity serialize its public fields, for example in
    /// inspector lists.
    /// </summary>
    [System.Serializable]
    public class TokenData
    {
        public string tokenName;
        public string contractAddress;
        public float tokenBalance;
    }


    public class NftCollectionData
    {
        public string status;
        /// <summary>
        /// Starting with an empty list means data is never null on a new instance, even if nothing
        /// ever assigns it.
        /// </summary>
        public List<JObject> data = new List<JObject>();
    }


    class GetBalanceData
    {
        public string address;
    }

    public class RALVOTIXData
    {
        public string status;
        /// <summary>
        /// The balance is a decimal, which holds exact base-ten values, while tokenBalance in
        /// TokenData is a float.
        /// </summary>
        public decimal data;
    }

    public class GetRALVOTIXWalletAddressData
    {
        public string Account;
    }

    class GetNftListPostData
    {
        public string gameType;
        public string NFTType;
        public string address;
        public string nftContract;
        public string page;
    }

    public class NftListGetData
    {
        /// <summary>
        /// The count and page are held as strings, not numbers, so callers must parse them before
        /// doing arithmetic.
        /// </summary>
        public string count;
        public string page;
        public List<JObject> data = new List<JObject>();
    }

    internal class GetNftData
    {
        public string tokenId;
        public string contractAddress;
    }

    class GetTokenPriceData
    {
        public string address;
        public string amount;
    }

    class UpdateNftData
    {
        public string address;
        public string signature;
        public string gameType;
        public string NFTType;
        public string Id;
        public int level;
        public int strength;
        public int accuracy;
        public int control;
    }

    public class APIResponse
    {
        public bool isHold;
        public int holds;
    }
}
