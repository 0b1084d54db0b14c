/*
 * Input for a new NFT: a name, description, three integer stats, an image and a for-sale flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CreateNFTData
{
    public string nftName = "";
    public string Description = "";

    public int strength;
   
    public int Accuracy;
   
    public int Control;


    public Texture2D NFTImage;


    public bool ForSale;


    /// <summary>
    /// Copies the three stats, Description and ForSale only; nftName and NFTImage keep this
    /// instance's values.
    /// </summary>
    public void SetNFTData(CreateNFTData nft)
    {
        strength = nft.strength;
        Accuracy = nft.Accuracy;
        Control = nft.Control;
        Description = nft.Description;
        ForSale = nft.ForSale;
    }


}
