/*
 * Keeps track of which hall scene is shown. The hall is loaded additively on top of the scenes
 * already open, and its name is remembered in PlayerPrefs under "currentHall".
 * LoadHallInitialViewEntry restores and checks the saved name before the first LoadHall. NextHall,
 * PreviousHall and SetHall then unload the shown hall, pick another one from HallNames and load
 * it. The index currentHall and the name currentHallSelected are kept side by side, but loading
 * and unloading go by the name.
 */
using UnityEngine;
using TMPro;
using NetworkManagement;
using UnityEngine.SceneManagement;
using Photon.Pun;
using UnityEngine.UI;

public class HallSelectManager : MonoBehaviour
{
    /// <summary>
    /// Index into HallNames; NextHall and PreviousHall wrap it around at both ends.
    /// </summary>
    public int currentHall;
    [SerializeField] private string[] HallNames;
    [SerializeField] private string[] MobileHallNames;
    private string currentHallSelected; 

    private void CheckHallAvailable()
    {
        // Replaces the selected name with HallNames[0] when it is "default" or matches no entry.
        // For example, a saved name that is no longer in the list becomes the first hall.
        bool available = false;
        for (int i = 0; i < HallNames.Length; i++)
        {
            if (currentHallSelected == HallNames[i])
                available = true;
        }

        if (currentHallSelected == "default" || available == false)
        {
            currentHallSelected = HallNames[0];
        }

    }

    public void LoadHallInitialViewEntry()
    {
        // "default" comes back when nothing has been saved yet.
        currentHallSelected = PlayerPrefs.GetString("currentHall", "default");

        if(currentHallSelected == "default" && HallNames[0] != null)
            currentHallSelected = HallNames[0];

        CheckHallAvailable();

        // Writes the name back, so a corrected name replaces a stale saved one.
        PlayerPrefs.SetString("currentHall", currentHallSelected);
        PlayerPrefs.Save();
    }

    public void LoadHall()
    {
        // Additive mode keeps the scenes already open loaded; the name must match a scene in the
        // build.
        SceneManager.LoadScene(currentHallSelected, LoadSceneMode.Additive);
    }


    public void CloseHallSelectPanel()
    {
        UnloadHall();
    }

    public void UnloadHall()
    {
        // for the current scene unload
        SceneManager.UnloadSceneAsync(currentHallSelected);
    }

    public void NextHall()
    {
        string prevName = currentHallSelected;

        // Wraps past the last index to 0, so with three halls the order is 0, 1, 2, 0.
        if (currentHall == HallNames.Length - 1)
            currentHall = 0;
        else
            currentHall++;

        // Unloads before the name changes, because UnloadHall goes by currentHallSelected.
        UnloadHall();

        currentHallSelected = HallNames[currentHall];

        // When the MobileHallNames entry at the new index equals the hall that was shown, the old
        // name is put back and the step repeats from the following index.
        if(prevName == MobileHallNames[currentHall])
        {
            currentHallSelected = prevName;
            NextHall();
            return;
        }

        LoadHall();

        PlayerPrefs.SetString("currentHall", currentHallSelected);
        PlayerPrefs.Save();
    }

    public void SetHall(int i)
    {
        currentHall = i;

        UnloadHall();

        currentHallSelected = HallNames[currentHall];

        LoadHall();

        PlayerPrefs.SetString("currentHall", currentHallSelected);
        PlayerPrefs.Save();
    }

    public void PreviousHall()
    {
        string prevName = currentHallSelected;

        // Wraps below 0 to the last index, so with three halls the order is 2, 1, 0, 2.
        if (currentHall == 0)
            currentHall = HallNames.Length - 1;
        else
            currentHall--; 

        UnloadHall();

         currentHallSelected = HallNames[currentHall];

        if (prevName == MobileHallNames[currentHall])
        {
            currentHallSelected = prevName;
            PreviousHall();
            return;
        }

        LoadHall();

        PlayerPrefs.SetString("currentHall", currentHallSelected);
        PlayerPrefs.Save();
    }
}
