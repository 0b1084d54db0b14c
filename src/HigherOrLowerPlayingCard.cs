/*
 * Card carrying win chances and payouts for higher and lower guesses, all zero by default, that
 * runs the base init effect in Start.
 */
using UnityEngine;

public class HigherOrLowerPlayingCard : CasinoPlayingCard
{
    public float higherWinChance = 0.0f;
    public float higherPayout = 0.0f;

    public float lowerChanceWin = 0.0f;
    public float lowerPayout = 0.0f;

    // Start is called before the first frame update
    void Start()
    {
        PlayCardInitEffect();
    }
}
