/*
 * Holds one cue token: id, balance, address, thumbnail, title, description, JSON metadata and
 * whether it is owned.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[Serializable]
public class CueDataNFT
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
    /// Copies all eight fields from nft; the Texture2D and JObject are assigned by reference, not
    /// duplicated.
    /// </summary>
    public void SetNFTData(CueDataNFT nft)
    {
        id = nft.id;
        balance = nft.balance;
        address = nft.address;
        thumbnail = nft.thumbnail;
        title = nft.title;
        description = nft.description;
        metadata = nft.metadata;
        isOwned = nft.isOwned;
      
    }


}
