using UnityEngine;

/// <summary>
/// One golf club's data, shared by the bag list and the club in hand.
/// </summary>
public class Club : ScriptableObject
{
    public string DisplayName;
    public Sprite club_icon;
    public float avgDistMax;
    public float loft;
    public int backSpin;
    public AudioClip clubHitSound;
}
