/*
 * Runs a dismissible notification panel that belongs to its parent NotificationManager. Its OK
 * button closes the panel and, for notices that are not control maps, asks UtilityManager for a
 * reward. Closing stores the inverse of the "never show again" toggle in the manager, saves the
 * toggle to PlayerPrefs and destroys the panel.
 */
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Notification : MonoBehaviour
{
    private NotificationManager notificationManager;

    public int notificationIndex;

    private Button okButton;
    private Toggle neverShowAgainToggle;

    public bool isControlMap = false;

    private void Start()
    {
        notificationManager = transform.parent.GetComponent<NotificationManager>();

        okButton = transform.Find("OkButton").GetComponent<Button>();
        neverShowAgainToggle = transform.Find("NeverShowAgainToggle").GetComponent<Toggle>();

        // Listeners run in the order they are added, so closing happens before the reward request.
        okButton.onClick.AddListener(CloseNotification);
        okButton.onClick.AddListener(TriggerGiveNotificationReward);
    }

    public void CloseNotification()
    {
        // A notice with index 4 that is not a control map stays open, while the reward listener
        // still runs with this reference.
        if(!isControlMap && notificationIndex == 4)
        {
            return; //dont close charge notification reward prompt
        }

        // The stored flag is the opposite of the toggle: a ticked toggle stores false.
        notificationManager.controlMapAllowed[notificationIndex] = !neverShowAgainToggle.isOn;

        if (SceneManager.GetActiveScene().name == "MetaverseHubBuilding" && isControlMap)
        {
            notificationManager.HideCursor();
        }

        SaveNotification(neverShowAgainToggle.isOn);
        Destroy(gameObject);
    }

    /// <summary>
    /// Works like CloseNotification without the index-4 guard, and it writes notificationAllowed
    /// instead.
    /// </summary>
    public void ForceCloseNotification()
    {
        notificationManager.notificationAllowed[notificationIndex] = !neverShowAgainToggle.isOn;

        if (SceneManager.GetActiveScene().name == "MetaverseHubBuilding" && isControlMap)
        {
            notificationManager.HideCursor();
        }

        SaveNotification(neverShowAgainToggle.isOn);
        Destroy(gameObject);
    }

    public void SaveNotification(bool neverShowAgain)
    {
        // Key is "NeverShowAgain" (a control map) or "NeverShowNotification" plus the index,
        // e.g. "NeverShowAgain4", storing 1 or 0.
        string key = (isControlMap ? "NeverShowAgain" : "NeverShowNotification") + notificationIndex.ToString();
        if(neverShowAgain == true)
        {
            PlayerPrefs.SetInt(key, 1);
        }
        else
        {
            PlayerPrefs.SetInt(key, 0);
        }
    }

    private void TriggerGiveNotificationReward()
    {
        if(!isControlMap)
        {
            UtilityManager.instance.GiveNotificationReward(notificationIndex, this);
        }
    }
}
