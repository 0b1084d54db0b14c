/*
 * Blackjack card that runs the base class's empty init effect in Start.
 */
using UnityEngine;

public class BlackjackPlayingCard : CasinoPlayingCard
{
    // Start is called before the first frame update
    void Start()
    {
        PlayCardInitEffect();
    }
}
