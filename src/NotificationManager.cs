/*
 * Shows popups as children of this object: on every active-scene change it reloads the per-index
 * "never show again" flags from PlayerPrefs, then picks a notification or control-map popup from
 * the loaded scene's name. Notifications are addressed by one index into the parallel title, text
 * and allowed lists, and control maps by one index into the image and allowed lists. Both display
 * methods read the allowed lists first, so LoadNeverShowAgain has to run before them. Control maps
 * also unlock the cursor, and in the hub they turn on UI controls only once
 * HubMultiplayerManager.playerSpawned is true; HideCursor reverses this.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class NotificationManager : MonoBehaviour
{
    [HideInInspector]
    public static NotificationManager instance;

    [Header("0 = Welcome Popup | 1 = Hub Popup | 2 = Golf Popup | 3 = Pool Popup")]
    public GameObject notificationPrefab;

    [Header("0 = Welcome Popup | 1 = Hub Popup | 2 = Golf Popup | 3 = Pool Popup")]
    public GameObject controlMapPrefab;

    public List<string> notificationTitles;
    public List<Sprite> controlMapImages;

    [TextArea]
    public List<string> notificationTexts;

    public List<bool> notificationAllowed;
    public List<bool> controlMapAllowed;

    private void Awake()
    {
        // The handler is attached before the duplicate check below, so it is attached even on an
        // object that then destroys itself as a duplicate.
        SceneManager.activeSceneChanged += new UnityEngine.Events.UnityAction<Scene, Scene>(SceneManager_activeSceneChanged);

        if (instance != null && instance != this)
            Destroy(gameObject);
        else
            instance = this;
    }

    private void SceneManager_activeSceneChanged(Scene destroyedScene, Scene loadedScene) {
        try {
            // Any exception thrown while starting the coroutine is caught and discarded.
            StartCoroutine(SceneManager_activeSceneChangedCO(destroyedScene, loadedScene));
        } catch (System.Exception e) { }
    }

    private IEnumerator SceneManager_activeSceneChangedCO(Scene destroyedScene, Scene loadedScene) {
        LoadNeverShowAgain();
        // The scene-name check runs one frame after the flags are reloaded.
        yield return null;

        if (loadedScene.name == "Home") {
            // The three waits run in this order because each later condition dereferences what the
            // earlier one waited for: metadata is read from CurrentAvatar, which must already be
            // non-null.
            yield return new WaitUntil(() => { return AccountProfile.instance.UserData.userName != null; });
            yield return new WaitUntil(() => { return InventoryManager.Instance.CurrentAvatar != null; });
            yield return new WaitUntil(() => { return InventoryManager.Instance.CurrentAvatar.metadata != null; });
            DisplayNotification(4, true);
        }

        else if (loadedScene.name == "MetaverseHubBuilding")
            DisplayControlMap(0);

        else if (loadedScene.name == "TargetGolfMain")
            DisplayControlMap(2);

        else if (loadedScene.name == "High Hill Forest")
            DisplayControlMap(3);

        else if (loadedScene.name == "Heretic Course")
            DisplayControlMap(4);

        else if (loadedScene.name == "AightBallPool") {

            // Only these two pool environments map to a control map (5 and 6); any other
            // environment shows nothing.
            if (GameEnvironmentManager.instance.currentPoolEnvironment == GameEnvironmentManager.PoolEnvironments.Pool_Room)
                DisplayControlMap(5);

            else if (GameEnvironmentManager.instance.currentPoolEnvironment == GameEnvironmentManager.PoolEnvironments.NeoTokyo_Room)
                DisplayControlMap(6);
        }
    }

    public void LoadNeverShowAgain()
    {
        // The list is rebuilt from scratch, so its length follows notificationTitles.Count and not
        // whatever was there before.
        notificationAllowed = new List<bool>();

        for (int i = 0; i < notificationTitles.Count; i++)
        {
            // A stored 0 means allowed, a stored 1 means suppressed, and a missing key means
            // allowed; for example "NeverShowNotification0" set to 1 hides the welcome popup.
            if (PlayerPrefs.HasKey("NeverShowNotification" + i))
            {
                if (PlayerPrefs.GetInt("NeverShowNotification" + i) == 0)
                    notificationAllowed.Add(true);

                if (PlayerPrefs.GetInt("NeverShowNotification" + i) == 1)
                    notificationAllowed.Add(false);
            }
            else
                notificationAllowed.Add(true);
        }

        controlMapAllowed = new List<bool>();

        // Control maps keep the "NeverShowAgain" + i keys, apart from the notifications'
        // "NeverShowNotification" + i, so index i is a separate flag in each list.
        for (int i = 0; i < controlMapImages.Count; i++)
        {
            if (PlayerPrefs.HasKey("NeverShowAgain" + i))
            {
                if (PlayerPrefs.GetInt("NeverShowAgain" + i) == 0)
                    controlMapAllowed.Add(true);

                if (PlayerPrefs.GetInt("NeverShowAgain" + i) == 1)
                    controlMapAllowed.Add(false);
            }
            else
                controlMapAllowed.Add(true);
        }
    }


    /// <summary>
    /// controlMap indexes both controlMapAllowed and controlMapImages, so the same index must be
    /// valid in both lists.
    /// </summary>
    public void DisplayControlMap(int controlMap)
    {
        if (!controlMapAllowed[controlMap])
            return;

        // Unity's overloaded equality makes a destroyed component compare equal to null, so this
        // stops a destroyed manager from spawning popups.
        if (this == null)
            return;

        GameObject newNoti = Instantiate(controlMapPrefab, this.transform);
        // The popup prefab must have a child named "Background" with an Image, which receives the
        // sprite for this index.
        newNoti.transform.Find("Background").GetComponent<Image>().sprite = controlMapImages[controlMap];
        StartCoroutine(ShowCursor());
        newNoti.GetComponent<Notification>().notificationIndex = controlMap;
        // The Notification component gets the index and the control-map flag, which tell it which
        // list the popup came from.
        newNoti.GetComponent<Notification>().isControlMap = true;
    }

    public void DisplayNotification(int notification, bool overrideDescription = false)
    {
        if (!notificationAllowed[notification])
            return;

        if (this == null)
            return;

        // Index 4 is the skill-boost popup, so it is skipped when no avatar with a skill boost is
        // found.
        if (UtilityManager.instance.ReturnAvatarWithSkillBoost() == null && notification == 4)
            return;

        GameObject newNoti = Instantiate(notificationPrefab, this.transform);

        // With overrideDescription set, the body text is written only for indices 0 and 4; any
        // other index keeps the prefab's default text.
        if (!overrideDescription)
            newNoti.transform.Find("Panel/Scroll View/Viewport/PopupText").GetComponent<TextMeshProUGUI>().text = notificationTexts[notification];
        else
            ShowOverridedText(notification, newNoti.transform);

        // The title uses a legacy UI Text component, while the body uses TextMeshProUGUI.
        newNoti.transform.Find("Panel/PopupTitleText").GetComponent<Text>().text = notificationTitles[notification];
        newNoti.GetComponent<Notification>().notificationIndex = notification;
    }

    void ShowOverridedText(int notification, Transform newNoti)
    {
        if (notification == 0) {
            // The welcome text is built from the current user name at display time, not taken from
            // notificationTexts.
            string welcomeText = "\n\nWelcome " + AccountProfile.instance.UserData.userName + ".\n" +
                "If you're looking to claim some Quest Rewards, click on the Quest Icon at the top right of this screen.";

            newNoti.transform.Find("Panel/Scroll View/Viewport/PopupText").GetComponent<TextMeshProUGUI>().text = welcomeText;
        }

        else if (notification == 4) {
            var boostNft = UtilityManager.instance.ReturnAvatarWithSkillBoost();
            // The boost amount and avatar name come from the avatar's metadata keys "skill_boost"
            // and "name"; a skill_boost of 5 gives "has 5 points".
            string boost = boostNft.metadata["skill_boost"].ToString();

            string skillboostText = "\n\n\nYour " + boostNft.metadata["name"].ToString() + " Avatar has " + boost + " points within their 'Skill Boost' Utility.\n" +
                                    "Click 'OK' to claim.";

            newNoti.transform.Find("Panel/Scroll View/Viewport/PopupText").GetComponent<TextMeshProUGUI>().text = skillboostText;
            // The never-show-again toggle is hidden here, so the user cannot suppress the
            // skill-boost popup.
            newNoti.transform.Find("NeverShowAgainToggle").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Deletes the notification and control-map keys only up to the title count; an image index at
    /// or past that count keeps its stored flag. The lists are rebuilt on the next scene change.
    /// </summary>
    public void ClearNeverShowAgain()
    {
        for (int i = 0; i < notificationTitles.Count; i++)
        {
            if (PlayerPrefs.HasKey("NeverShowAgain" + i))
                PlayerPrefs.DeleteKey("NeverShowAgain" + i);
            PlayerPrefs.DeleteKey("NeverShowNotification" + i);
        }
    }

    public void ShowUtilityNotifications() {
        ShowSkillBoostPopup();
    }

    void ShowSkillBoostPopup() {
        // DisplayNotification checks for a skill-boost avatar again itself; this check only skips
        // the call.
        if (UtilityManager.instance.ReturnAvatarWithSkillBoost() != null)
            DisplayNotification(4, true);
    }

    IEnumerator ShowCursor()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        if (SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
        {
            // The hub's UI controls are turned on only after the local player has set
            // playerSpawned in Pun2HubPlayerManager.SetRefs, but the cursor is unlocked right
            // away.
            yield return new WaitUntil(() => HubMultiplayerManager.playerSpawned);
            LauncherManager.instance.ActivateUIControls(true);
        }
    }

    public void HideCursor()
    {
        // Hiding the cursor and locking it undoes what ShowCursor set and turns the UI controls
        // off again.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        LauncherManager.instance.DeActivateUIControls(true);
    }
}
