/*
 * Plain data for one reward; IsXp decides whether its XP or its tokens are paid out.
 */
using UnityEngine;

public class Reward
{
    public int Xp;
    public int Sp;
    public int Tokens;
    public bool IsXp;
    public string Message { get; set; }
}
