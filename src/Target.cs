/*
 * Start overwrites both public sizes with 100 and 50.
 */
using UnityEngine;
using TMPro;

public class Target : MonoBehaviour
{
    public int decreasedAmount;
    public int tooSmallSize;

    void Start()
    {
        decreasedAmount = 100;
        tooSmallSize = 50;
    }
}
