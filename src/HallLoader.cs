/*
 * On Start, reads the saved hall index and selected hall name from PlayerPrefs, then calls
 * LoadHall, which only logs. LoadDefault hides HallDefault when passed true and shows it when
 * passed false.
 */
using Photon.Pun;
using UnityEngine;

public class HallLoader : MonoBehaviour
{

    public GameObject HallDefault;
    public int currentHall;
    public string currentHallSelected;

    void Start()
    {
         // GetInt returns 0 when no "hall" key has been saved.
         currentHall = PlayerPrefs.GetInt("hall");
         currentHallSelected = PlayerPrefs.GetString("currentHall", "default");
         LoadHall();
        Debug.Log("Start in HallLoader");

    }
    public void LoadDefault(bool set)
    {
        if(set)
        {
            HallDefault.SetActive(false);
        }
        else
        {
            HallDefault.SetActive(true);
        }

    }

    public void LoadHall()
    {
        
        Debug.Log("LoadHall in HallLoader");

    }
}
