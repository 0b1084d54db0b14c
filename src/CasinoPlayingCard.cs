/*
 * Base card component holding a rank from Ace to King, an integer priority, and an empty
 * init-effect hook that subclasses call from Start.
 */
using UnityEngine;

public abstract class CasinoPlayingCard : MonoBehaviour
{
    public enum CardNumbers
    {
        Ace,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Ten,
        Jack,
        Queen,
        King
    }

    public CardNumbers CardNumber = CardNumbers.Ace;
    public int priority = 0;

    protected void PlayCardInitEffect() { }
}
