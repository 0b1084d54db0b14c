/*
 * Holds one XP chip token: id, balance, address, thumbnail, title, description, JSON metadata and
 * owned flag.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[Serializable]
public class XPChipNFT
{

    public string id;
    public string balance;
    public string address;
    public Texture2D thumbnail;
    public string title;
    public string description;
    public JObject metadata;
    public bool isOwned;

    /// <summary>
    /// Copies all eight fields; thumbnail and metadata are assigned by reference, so both chips
    /// share them.
    /// </summary>
    public void SetNFTData(XPChipNFT nft)
    {
        id = nft.id;
        balance = nft.balance;
        address = nft.address;
        title = nft.title;
        thumbnail = nft.thumbnail;
        description = nft.description;
        metadata = nft.metadata;
        isOwned = nft.isOwned;
    }
}
