/*
 * Changes the signed-in user's password after the current one is re-entered. ChangePassword checks
 * that both new-password fields are filled and equal and that the current password is filled, then
 * re-authenticates through Firebase Auth with the user's email and that password. On success it
 * passes the new password through newPasswordChange to NewPasswordSettings, which calls
 * UpdatePasswordAsync. Feedback works by swapping the localized table entry each
 * LocalizeStringEvent points at. A successful update plays a sound and hides the page.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Firebase.Firestore;
using Firebase.Extensions;
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Tables;

public class PasswordChange : MonoBehaviour
{
    public InputField[] PasswordInput;
    public InputField cURRENTPasswordInput;
    public Text WARNING;
    public LocalizeStringEvent warningStringEvent;
    public Text success;
    public LocalizeStringEvent successStringEvent;
    public SCENEfade Page;

    /// <summary>
    /// Hold the most recent entry shown. Each message replaces the whole reference instead of
    /// editing the label text.
    /// </summary>
    LocalizedString warningLocalizedString;
    LocalizedString successLocalizedString;

    /// <summary>
    /// Resets both labels to blank entries each time the panel is enabled, clearing messages from
    /// an earlier visit.
    /// </summary>
    private void OnEnable()
    {
        warningLocalizedString = new LocalizedString(tableReference:("dorveMex_String_Table"), tableEntryReference:("Warning Blank"));
        warningStringEvent.StringReference = warningLocalizedString;

        successLocalizedString = new LocalizedString(tableReference: ("dorveMex_String_Table"), tableEntryReference: ("Success Blank"));
        successStringEvent.StringReference = successLocalizedString;
    }

    // change password [same email]
    public void ChangePassword()
    {
        var user = AuthManager.Instance.auth.CurrentUser;

        string Current_Password = cURRENTPasswordInput.text;

        // The checks run in order and the first failure wins: with every field empty, only the
        // empty-field warning appears.
        if (PasswordInput[0].text == "" || PasswordInput[1].text == "")
        {
            AudioManager.instance.Play("error");
            warningLocalizedString = new LocalizedString(tableReference: ("dorveMex_String_Table"), tableEntryReference: ("Warning Empty Field"));
            warningStringEvent.StringReference = warningLocalizedString;

            return;
        }

        if (PasswordInput[0].text != PasswordInput[1].text)
        {
            AudioManager.instance.Play("error");
            warningLocalizedString = new LocalizedString(tableReference: ("dorveMex_String_Table"), tableEntryReference: ("Warning No Match"));
            warningStringEvent.StringReference = warningLocalizedString;
            return;
        }
        if (cURRENTPasswordInput.text == "")
        {
            AudioManager.instance.Play("error");
            warningLocalizedString = new LocalizedString(tableReference: ("dorveMex_String_Table"), tableEntryReference: ("Warning Current Password Empty"));
            warningStringEvent.StringReference = warningLocalizedString;
            return;
        }
        if (user != null)
        {
            // Builds an email credential from the current password; the update below runs only
            // after this re-authentication succeeds.
            var credential = Firebase.Auth.EmailAuthProvider.GetCredential(user.Email, Current_Password);
            // The callback runs on Unity's main thread, which it needs because it changes
            // localized labels and plays audio.
            user.ReauthenticateAsync(credential).ContinueWithOnMainThread(task =>
            {
                if (task.IsCanceled)
                {
                    // Cancellation and failure show the same prompt to check the current password.
                    warningLocalizedString = new LocalizedString(tableReference: ("dorveMex_String_Table"), tableEntryReference: ("Warning Check Current Password"));
                    warningStringEvent.StringReference = warningLocalizedString;
                    AudioManager.instance.Play("error");
                    Debug.LogError("ReauthenticateAsync was canceled.");
                    return;
                }
                if (task.IsFaulted)
                {
                    warningLocalizedString = new LocalizedString(tableReference: ("dorveMex_String_Table"), tableEntryReference: ("Warning Check Current Password"));
                    warningStringEvent.StringReference = warningLocalizedString;
                    AudioManager.instance.Play("error");
                    Debug.LogError("ReauthenticateAsync encountered an error: " + task.Exception);
                    return;
                }
                // Reached only after the canceled and faulted branches have returned, so this is
                // the success path.
                if (task.IsCompleted)
                {
                    Debug.Log("User reauthenticated successfully.");
                    // Now that the user has reauthenticated, you can proceed with sensitive operations
                    newPasswordChange(PasswordInput[0].text);
                }
            });
        }
    }

    // Updation password
    public void NewPasswordSettings(string s)
    {
        var user = AuthManager.Instance.auth.CurrentUser;
        string newPasswordTyped = "SOME-SECURE-PASSWORD";

        // Clears any earlier warning before the update starts.
        warningLocalizedString = new LocalizedString(tableReference: ("dorveMex_String_Table"), tableEntryReference: ("Warning Blank"));
        warningStringEvent.StringReference = warningLocalizedString;

        newPasswordTyped = s;

        if (AuthManager.Instance.User != null)
        {
            Debug.Log("set new pass");
            user.UpdatePasswordAsync(newPasswordTyped).
            ContinueWithOnMainThread(task =>
            {
                Debug.Log("try set new pass");
                if (task.IsCanceled)
                {
                    Debug.LogError("UpdatePasswordAsync was canceled.");
                    warningLocalizedString = new LocalizedString(tableReference: ("dorveMex_String_Table"), tableEntryReference: ("Warning Password Not Changed"));
                    warningStringEvent.StringReference = warningLocalizedString;
                    return;
                }
                if (task.IsFaulted)
                {
                    Debug.LogError("UpdatePasswordAsync encountered an error: " + task.Exception);
                    warningLocalizedString = new LocalizedString(tableReference: ("dorveMex_String_Table"), tableEntryReference: ("Warning Password Not Changed"));
                    warningStringEvent.StringReference = warningLocalizedString;
                    return;
                }
                // Success path; the failure branches above show the not-changed warning and
                // return.
                if (task.IsCompleted)
                {
                    newPasswordset(s);
                }
            });
        }
    }

    public void newPasswordset(string s)
    {
        Debug.Log("Password updated successfully.");
        // Shows the success entry, plays the sound, hides the page and clears the warning, in that
        // order.
        successLocalizedString = new LocalizedString(tableReference: ("dorveMex_String_Table"), tableEntryReference: ("Success Message"));
        successStringEvent.StringReference = successLocalizedString;

        AudioManager.instance.Play("success");
        Page.Hide();
        warningLocalizedString = new LocalizedString(tableReference: ("dorveMex_String_Table"), tableEntryReference: ("Warning Blank"));
        warningStringEvent.StringReference = warningLocalizedString;
    }

    public void newPasswordChange(string s)
    {
        // Forwards the new password unchanged.
        NewPasswordSettings(s);
    }
}
