/*
 * One card with an id, name, description, four numeric stats, a card image and a for-sale flag.
 */
using System;
using UnityEngine;

[Serializable]
public class CardDataNFT
{
    public string ID = "";
    public string CardName = "";
    public string Description = "";

    public int Strength;
   
    public int RewardDropChance;
   
    public int Accuracy;
   
    public int Control;
    
    public float YieldBonus;
    
    public Texture2D CardImage;
   
    public bool ForSale;


    /// <summary>
    /// Copies all ten fields from card; CardImage is a Texture2D reference, so both cards then
    /// point at the same texture.
    /// </summary>
    public void SetCardData(CardDataNFT card)
    {
        ID = card.ID;
        Strength = card.Strength;
        RewardDropChance = card.RewardDropChance;
        Accuracy = card.Accuracy;
        Control = card.Control;
        CardName = card.CardName;
        Description = card.Description;
        YieldBonus = card.YieldBonus;
        CardImage = card.CardImage;
        ForSale = card.ForSale;
    }


}
