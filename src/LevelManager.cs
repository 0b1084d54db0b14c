/*
 * Holds the level the player chose: its name, number, prize and entry fee. Awake stores the object
 * in a static instance so other scripts can read it, and the last LevelManager to wake replaces
 * any earlier one.
 */
using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;
using Firebase;
using TMPro;
using Firebase.Firestore;
using NetworkManagement;
using System;
using UnityEngine.UI;
using PoolGame.UI.Home;
using PoolGame.UI;

public class LevelManager : MonoBehaviour
{

    public static LevelManager instance;
    public FirebaseFirestore db;
    public GameObject[] levelButtonImage;
 
    public string currentLevelName;
    public int currentLevePrize;
    public int currentLeveNumber;
    public int currentEntryfee;

    void Awake()
    {
        instance = this;
    }



    /// <summary>
    /// Sets the name, number and prize but leaves currentEntryfee as it was.
    /// </summary>
    public void SetallLevels(int prize, string n, int lvlNo)
    {

        currentLevelName = n;
        currentLeveNumber = lvlNo;
        currentLevePrize = prize;

    }

    public void SetLevelRandom()
    {
        int i = UnityEngine.Random.Range(0, levelButtonImage.Length);
    }

    /// <summary>
    /// Does the same as SetallLevels and also sets the entry fee, with the arguments in a different
    /// order.
    /// </summary>
    public void SetLevel(int lvlNo, string n, int prize, int entry)
    {
        currentLevelName = n;
        currentLeveNumber = lvlNo;
        currentLevePrize = prize;
        currentEntryfee = entry;

    }



}
