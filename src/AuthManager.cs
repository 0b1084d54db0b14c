/*
 * Drives the sign-in, sign-up, password-reset, account-deletion and logout flow for a Unity client
 * against Firebase Authentication, Firestore and a separate HTTP backend. AuthManager registers
 * InitializeAuth on the blockchain API's init event, and Firebase's StateChanged then feeds
 * AuthStateChanged, which decides the screens and starts the LogIn coroutine. LogIn waits on other
 * managers and then on either a manual SignIn or a backend token check before raising LoggedIn and
 * starting a heartbeat loop. Shared flags such as playerManuallySignedIn, manualSignInCompleted
 * and isCreatingAccount link these coroutines, so the order in which they are set matters. Every
 * backend call goes through HandleApiWebRequest, which adds the device headers and an optional
 * bearer token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


/// <summary>
/// Single scene-level instance that keeps Firebase session state, the auth UI references and the
/// backend session in step; subscribers learn of session changes through the static LoggedIn and
/// LoggedOut events.
/// </summary>
public class AuthManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance; any later copy destroys its own GameObject, so this
    /// always points at the survivor.
    /// </summary>
    public static AuthManager Instance { get; private set; }

    /// <summary>
    /// Parameterless callback type shared by both static session events; handlers get no user data
    /// and read it from Instance instead.
    /// </summary>
    public delegate void AccountAuth();
    public static event AccountAuth LoggedIn;
    public static event AccountAuth LoggedOut;

    [Header("FIREBASE")]
    public FirebaseAuth auth;
    public FirebaseUser User;
    public FirebaseFirestore db;

    [Header("SIGN IN")]
    public TMP_InputField emailLoginField;
    public TMP_InputField passwordLoginField;
    public TextMeshProUGUI warningLoginText;

    [Header("SIGN UP")]
    public TMP_InputField emailSignUpField;
    public TMP_InputField userNameSignUpField;
    public TMP_InputField passwordSignUpField;
    public TMP_InputField confirmPasswordSignUpField;
    public Toggle dobToggle;
    public TMP_Dropdown monthDropdown;
    public TMP_Dropdown dayDropdown;
    public TMP_Dropdown yearDropdown;
    public TextMeshProUGUI warningSignUpText;
    /// <summary>
    /// Filled by the dropdown callbacks and overwritten by GetDateOfBirth; month and day are
    /// 1-based, and year is a calendar year.
    /// </summary>
    public int selectedDay, selectedMonth, selectedYear;

    /// <summary>
    /// Holds the last validated sign-up form values between StartSignUpProcess and SignUp.
    /// </summary>
    public string signUpEmail, signUpPassword, signUpUsername;

    [Header("RESET PASSWORD")]
    public TMP_InputField resetPasswordEmailField;
    public TextMeshProUGUI resetPasswordWarningText;

    [Header("VERIFICATION CODE")]
    public TMP_InputField verificationCodeField;
    public TextMeshProUGUI verificationCodeWarningText;

    [Header("UI BUTTONS & PAGES")]
    public GameObject startScreen;
    public GameObject logInScreen;
    public GameObject signInScreen;
    public GameObject signUpScreen;
    public GameObject forgotPasswordScreen;
    public GameObject verifyCodeScreen;
    public GameObject createAccountButton;
    public GameObject confirmButton;
    public GameObject signOutButton;

    [Space(5), Header("AUTH STATUS"), Space(5)]
    [SerializeField]
    private bool signedIn;
    /// <summary>
    /// Set at the start of SignIn; it makes LogIn wait for the backend login instead of verifying a
    /// stored token, and makes HandleApiErrorMessage write to the login label rather than the
    /// loading panel.
    /// </summary>
    public bool playerManuallySignedIn;
    /// <summary>
    /// Set by SignIn once the backend accepted the credentials; LogIn waits on it and clears both
    /// flags after use.
    /// </summary>
    public bool manualSignInCompleted;
    public bool startedFreshSession;
    /// <summary>
    /// While true, AuthStateChanged ignores every Firebase state change, so the sign-in that
    /// account creation causes does not open the start screen.
    /// </summary>
    public bool isCreatingAccount;
    /// <summary>
    /// After a successful sign-up this stops SignIn from sending a second verification email, since
    /// SignUp already sent one.
    /// </summary>
    public bool IsAccountJustCreated;
    /// <summary>
    /// Raised when a legacy user is sent to reset their password, so the next successful SignIn
    /// re-runs the legacy check and marks the reset done.
    /// </summary>
    public bool isLegacyUser;
    /// <summary>
    /// Checked only when each heartbeat call begins; a loop already waiting out its delay stops at
    /// its next entry.
    /// </summary>
    private bool stopHeartBeat;

    /// <summary>
    /// Written only by VerifyIfUserHasVersusXAccount and read right after it completes; it holds
    /// only the result of the last lookup.
    /// </summary>
    public bool UserHasVersusXAccount { get; private set; }

    //==================================
    // API
    //==================================
    private string deviceID;
    private string deviceName;
    /// <summary>
    /// PlayerPrefs keys under which the device identity is kept across launches, so every backend
    /// call sends the same values.
    /// </summary>
    private const string DEVICE_ID_KEY = "DeviceID";
    private const string DEVICE_NAME_KEY = "DeviceName";

    /// <summary>
    /// Singleton setup plus hooking InitializeAuth to the blockchain API's init event; the device
    /// identity is loaded here so that it is set before any backend call.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        // Firebase auth is wired up only after the blockchain API signals it is ready, because
        // every backend URL is built from BlockchainApi.instance.BlockchainData.API.
        BlockchainApi.OnBlockchainApiInit += InitializeAuth;
        SetDeviceIdAndName();
    }

    /// <summary>
    /// Removes the StateChanged handler so Firebase does not call into a destroyed component; auth
    /// is null if InitializeAuth never ran.
    /// </summary>
    private void OnDestroy()
    {
        if (auth != null)
        {
            auth.StateChanged -= AuthStateChanged;
        }
    }

    /// <summary>
    /// Stops the heartbeat loop and reports app close, sending the bearer token only when a user is
    /// signed in.
    /// </summary>
    private void OnApplicationQuit()
    {
        stopHeartBeat = true;
        CallCloseApi(signedIn);
    }

    // =========================
    // DEVICE ID (BACKEND)
    // =========================
    private void SetDeviceIdAndName()
    {
        // if device id already exists
        if (PlayerPrefs.HasKey(DEVICE_ID_KEY))
        {
            // The stored ID is reused, so the same ID is sent even if SystemInfo would report a
            // different one later; it is written only on the first launch.
            deviceID = PlayerPrefs.GetString(DEVICE_ID_KEY);
        }
        else
        {
            deviceID = SystemInfo.deviceUniqueIdentifier;

            PlayerPrefs.SetString(DEVICE_ID_KEY, deviceID);
        }

        // if device name is already there
        if (PlayerPrefs.HasKey(DEVICE_NAME_KEY))
        {
            deviceName = PlayerPrefs.GetString(DEVICE_NAME_KEY);
        }
        else
        {
            // Built once from device name and model joined by a dash, for example "Alpha" and
            // "Model7" give "Alpha-Model7", then persisted unchanged.
            deviceName = SystemInfo.deviceName + "-" + SystemInfo.deviceModel;

            PlayerPrefs.SetString(DEVICE_NAME_KEY, deviceName);
        }
    }

    //===============================
    // FIREBASE AUTH
    //===============================

    public void InitializeAuth()
    {
        // Reports app start to the backend without a bearer token, then takes the shared Firebase
        // handles from FirebaseManager, which must already be initialised at this point.
        CallStartApi();

        auth = FirebaseManager.Instance.FirebaseAuth;
        db = FirebaseManager.Instance.FirebaseDb;
        // Subscribing here means Firebase's initial state callback also lands in AuthStateChanged,
        // which is how a persisted session or a fresh start is detected.
        auth.StateChanged += AuthStateChanged;
    }

    // Track state changes of the auth object.
    void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        // Compares Firebase's CurrentUser with the cached User to tell sign-in, sign-out and an
        // unchanged state apart, and switches screens to match.
        Debug.Log("AuthManager:: AuthStateChanged() started");
        // During account creation the temporary sign-in and the later SignOut are both ignored, so
        // User keeps its old value.
        if (isCreatingAccount) return;

        // An unverified user who signs in from the sign-in screen is left to SignIn, which signs
        // them out again; returning here keeps User from ever caching them.
        if (auth.CurrentUser != null && !auth.CurrentUser.IsEmailVerified && signInScreen.activeSelf)
        {
            Debug.LogError("AuthManager:: AuthStateChanged() triggered. User is not verified. Ignoring auth state change.");
            return;
        }

        // References are compared, so a change from null to a user, or from a user to null, enters
        // this branch; when both are null the fresh-session branch runs.
        if (auth.CurrentUser != User)
        {
            // Within this branch the result is true only when the new CurrentUser is non-null and
            // IsValid() returns true.
            signedIn = User != auth.CurrentUser && auth.CurrentUser != null && auth.CurrentUser.IsValid();

            // A previously cached user with no valid replacement means a sign-out, so the login
            // screen is shown again.
            if (!signedIn && User != null)
            {
                Debug.Log("AuthManager:: AuthStateChanged() triggered. User signed out");
                startScreen.SetActive(false);
                logInScreen.SetActive(true);
            }

            // Updating the cache before LogIn starts lets LogOut and DeleteAccount later read the
            // signed-in user from User.
            User = auth.CurrentUser;

            if (signedIn)
            {
                Debug.Log($"AuthManager:: AuthStateChanged() triggered. User signed in with email: {User.Email}");

                // LogIn is started as a coroutine and does its own waiting, so the screens switch
                // right away while the backend login is still pending.
                StartCoroutine(LogIn());

                logInScreen.SetActive(false);
                startScreen.SetActive(true);

                if (UltraManager.Instance.BrowserLogin) signOutButton.SetActive(false);
            }
        }
        else
        {
            // Reached when CurrentUser equals the cached User, for example null on a first launch
            // with no stored session.
            Debug.Log("AuthManager:: AuthStateChanged() triggered. Fresh session started");

            startedFreshSession = true;
            if (!UltraManager.Instance.BrowserLogin)
            {
                logInScreen.SetActive(true);
                LoadingPanel.instance.ClosePanel();
            }
        }
    }

    /// <summary>
    /// Finishes a session once the Firebase user is known: it waits for the other managers,
    /// confirms the backend session, and only then raises LoggedIn and starts the heartbeat.
    /// </summary>
    IEnumerator LogIn()
    {
        // Both waits poll every frame, so LoggedIn is never raised before the other manager
        // completes and the player accepts the asset download.
        yield return new WaitUntil(() => UltraManager.Instance.UltraCompleted);
        yield return new WaitUntil(() => LoadingPanel.instance.PlayerAcceptedToDownloadAssets);

        // A manual sign-in has already reached the backend login endpoint from SignIn, so here it
        // is only awaited rather than called a second time.
        if (playerManuallySignedIn)
        {
            // A refused backend login signs the user out again, which ends this wait without a login.
            yield return new WaitUntil(() => manualSignInCompleted || auth.CurrentUser == null);
            if (!manualSignInCompleted) yield break;
            playerManuallySignedIn = false;
            manualSignInCompleted = false;
        }
        else
        {
            // Without a manual sign-in the session was restored by Firebase, so the backend is
            // asked to check the stored bearer token instead.
            Task<bool> verifyTokenTask = CallVerifyTokenApi();
            yield return new WaitUntil(() => verifyTokenTask.IsCompleted);

            if (!verifyTokenTask.Result)
            {
                Debug.LogWarning("AuthManager:: LogIn() Token verification failed.");
                yield break;
            }
        }

        // LoggedIn fires only after the backend accepted the session; each early yield break above
        // leaves it unraised and the heartbeat unstarted.
        LoggedIn?.Invoke();

        stopHeartBeat = false;
        CallHeartBeatApi();
    }
    
    public void LogOut()
    {
        // The user ID is read before SignOut, because the StateChanged handler replaces User with
        // the new CurrentUser.
        string userID = User.UserId;
        stopHeartBeat = true;
        CallLogoutApi(userID);
        auth.SignOut();
        
        LoggedOut?.Invoke();
    }

    /// <summary>
    /// Returns the literal "success", or the message of the first exception thrown; an exception at
    /// any step skips every later step.
    /// </summary>
    public async Task<string> DeleteAccount(string accountPassword)
    {
        try
        {
            FirebaseUser currentUser = User;
            string userId = User.UserId;
            
            Debug.Log($"AuthManager:: DeleteAccountProcess() started for userID: {userId}");
            
            // Re-authenticate user before deleting to ensure security
            Credential credential = EmailAuthProvider.GetCredential(currentUser.Email, accountPassword);
            // Firebase can refuse deletion without a recent login, so the password is re-checked
            // first; a wrong password throws here and nothing is deleted.
            await currentUser.ReauthenticateAsync(credential);
            
            // Step 1: Delete Firebase account
            await currentUser.DeleteAsync();
            // The Firestore document users/{userId} is deleted after the auth account, using the
            // ID that was captured before deletion.
            Debug.Log($"AuthManager:: DeleteAccountProcess() Firebase account deleted successfully: {userId}");
            
            // Step 2: Delete Firestore document
            await db.Collection("users").Document(userId).DeleteAsync();
            Debug.Log($"AuthManager:: DeleteAccountProcess() User document deleted successfully: {userId}");
            
            // Only LoggedOut is raised here; no backend logout call is made on this path.
            LoggedOut?.Invoke();
            return "success";
        }
        catch (Exception ex)
        {
            Debug.LogError($"AuthManager:: DeleteAccountProcess() error during account deletion: {ex}");
            return ex.Message;
        }
    }

    public void OpenMetaverse()
    {
        string payload;
        // Picks the scene to load: the hub when NFT avatars are disabled, otherwise the hub only
        // if a default avatar exists and the avatar customiser if not.
        if (!AvatarManager.instance.IsNFTAvatarEnabled)
        {
            payload = "MetaverseHubBuilding";
        }
        else
        {
            payload = AvatarManager.instance.DefaultAvatarExists() ? "MetaverseHubBuilding" : "AvatarCustomiser";
        }

        StartCoroutine(LoadingPanel.instance.OpenScene(payload));
    }

    public void OpenRegisterSite()
    {
        LinkManager.Instance.OpenRegisterSite();
    }

    public void LoginButton()
    {
        // UI button handlers each read their current field text and start a coroutine, so a second
        // click runs a second flow alongside the first.
        StartCoroutine(SignIn(emailLoginField.text, passwordLoginField.text));
    }

    public void CreateAccountButton()
    {
        StartCoroutine(StartSignUpProcess(emailSignUpField.text, passwordSignUpField.text, userNameSignUpField.text));
    }

    public void SendButton()
    {
        StartCoroutine(ResetPassword(resetPasswordEmailField.text));
    }

    public void ConfirmButton()
    {
    }

    public IEnumerator SignIn(string email, string password)
    {
        // Must be set before the Firebase call, because a successful sign-in fires
        // AuthStateChanged and LogIn reads this flag to pick the manual path.
        playerManuallySignedIn = true;
        warningLoginText.text = string.Empty;

        // The Firebase sign-in also fires StateChanged; the LogIn that starts from it then waits
        // on manualSignInCompleted, which this coroutine sets.
        var LoginTask = auth.SignInWithEmailAndPasswordAsync(email, password);
        yield return new WaitUntil(() => LoginTask.IsCompleted);

        if (LoginTask.Exception != null)
        {
            Debug.LogError($"AuthManager:: SignIn() Failed to sign in with error: {LoginTask.Exception}");
            FirebaseException firebaseException = LoginTask.Exception.GetBaseException() as FirebaseException;
            AuthError errorCode = (AuthError)firebaseException.ErrorCode;

            // Error code 1 is sent to the legacy-user check instead of the message table below,
            // and that check writes its own label text.
            if (firebaseException.ErrorCode == 1)
            {
                StartCoroutine(CheckForLegacyUsers(email));
                yield break;
            }

            string message = "Login Failed!";

            // Error codes not listed keep the generic "Login Failed!" text.
            switch (errorCode)
            {
                case AuthError.MissingEmail:
                    message = "Missing Email";
                    break;
                case AuthError.InvalidEmail:
                    message = "Invalid Email";
                    break;
                case AuthError.UserNotFound:
                    message = "Account does not exist";
                    break;
                case AuthError.MissingPassword:
                    message = "Missing Password";
                    break;
                case AuthError.WrongPassword:
                    message = "Wrong Password";
                    break;
            }

            warningLoginText.text = message;
        }

        else
        {
            // The Firebase result user is used here instead of User, which is set only when
            // AuthStateChanged runs.
            FirebaseUser user = LoginTask.Result.User;

            // Check for legacy users
            if (isLegacyUser)
            {
                yield return StartCoroutine(CheckForLegacyUsers(email));
                isLegacyUser = false;
            }

            // Unverified accounts are signed out at once; AuthStateChanged ignored them while the
            // sign-in screen was active, so no start screen appears.
            if (!user.IsEmailVerified)
            {
                Debug.LogError($"AuthManager:: SignIn() User is not verified. Sending verification email.");

                // A freshly created account already got its verification email from SignUp, so a
                // repeat is skipped.
                if (!IsAccountJustCreated)
                {
                    yield return StartCoroutine(SendVerificationEmail(user));
                }

                auth.SignOut();
                warningLoginText.text = "Verify your account to log in. We sent a verification link to your email address.";
                yield break;
            }

            Debug.Log($"AuthManager:: SignIn() User signed in successfully: {user.Email}");

            // The backend login runs only after the Firebase and verification checks pass; on
            // success it stores the bearer token that later calls use.
            Task<bool> loginApiTask = CallLoginApi(email, password);
            yield return new WaitUntil(() => loginApiTask.IsCompleted);

            if (loginApiTask.Result)
            {
                emailLoginField.text = String.Empty;
                passwordLoginField.text = String.Empty;
                warningLoginText.text = string.Empty;

                // Clearing the fields and hiding the sign-in screen before setting the flag means
                // that, when LogIn continues, the form is already gone.
                signInScreen.GetComponent<Fader>().Hide();

                manualSignInCompleted = true;
            }
            else
            {
                // The error is already on the login label; the sign-out brings back the login
                // screen and ends LogIn's wait.
                manualSignInCompleted = false;
                auth.SignOut();
            }
            
        }
    }

    private IEnumerator CheckForLegacyUsers(string email)
    {
        // Load legacy users
        if (legacyUsersList.Count == 0)
        {
            // The legacy list is fetched through a callback only while the cached list is empty,
            // so an empty result leads to a fetch on every call.
            yield return StartCoroutine(DatabaseManager.instance.GetLegacyUsers(SetLegacyUsersList));
        }

        // When the list is still empty after loading, the method ends with no message shown.
        if (legacyUsersList.Count > 0)
        {
            foreach (LegacyUserData user in legacyUsersList)
            {
                // Emails are matched with exact string equality, so case must match.
                if (user.email == email)
                {
                    // If user is logged in then the password is legit, set the reset password true
                    if (signedIn)
                    {
                        // Reached when the signedIn flag is true, which SignIn relies on after a
                        // successful Firebase login, so the reset is recorded as done and saved.
                        user.hasResetPassword = true;
                        yield return StartCoroutine(DatabaseManager.instance.SaveChangesForLegacyUser(user));
                        yield break;
                    }

                    // Else prompt reset password screen
                    else
                    {
                        // A legacy user who has not reset yet is shown the prompt and moved to the
                        // forgot-password screen; after a reset, a failed sign-in gets only the
                        // generic text.
                        if (!user.hasResetPassword)
                        {
                            Debug.Log($"AuthManager:: CheckIfLegacyUser() User is a legacy user. Prompting password reset.");
                            warningLoginText.SetText("For security reasons, you need to reset your password");
                            // The prompt stays on the login label for 5 seconds before the
                            // forgot-password screen opens.
                            yield return new WaitForSeconds(5f);
                            warningLoginText.SetText(string.Empty);
                            emailLoginField.SetTextWithoutNotify(string.Empty);
                            passwordLoginField.SetTextWithoutNotify(string.Empty);
                            forgotPasswordScreen.SetActive(true);
                            resetPasswordWarningText.SetText("For security reasons, you need to reset your password");
                            // Makes the next successful SignIn call this method again, so the
                            // branch above can mark the reset done.
                            isLegacyUser = true;
                            yield break;
                        }
                        else
                        {
                            warningLoginText.SetText("Sign in failed. Try again!");
                            yield break;
                        }
   
                    }
                }
            }

            // Shown when no legacy entry matches the email.
            warningLoginText.SetText("Sign in failed. Try again!");
        }
    }

    /// <summary>
    /// Filled by the GetLegacyUsers callback; the field is replaced as a whole, not merged.
    /// </summary>
    private List<LegacyUserData> legacyUsersList = new List<LegacyUserData>();
    private void SetLegacyUsersList(List<LegacyUserData> users)
    {
        legacyUsersList = users;
    }

    private readonly Regex emailValidation = new Regex(@"([a-zA-Z0-9]{1,20})[@]([a-zA-Z0-9-]{2,20})[.]([a-zA-Z0-9]{2,10})");

    /// <summary>
    /// Runs the form checks in order and stops at the first failure with one message; the account
    /// lookup is a network call made before the cheaper local checks after it.
    /// </summary>
    private IEnumerator StartSignUpProcess(string _email, string _password, string _userName)
    {
        if (!emailValidation.IsMatch(_email))
        {
            StartCoroutine(DisplaySignUpMessage("Invalid email format. Enter a valid email address."));
            yield break;
        }

        // Waits for the provider lookup to set UserHasVersusXAccount before it is read on the next
        // line.
        yield return StartCoroutine(VerifyIfUserHasVersusXAccount(_email));

        if (UserHasVersusXAccount)
        {
            StartCoroutine(DisplaySignUpMessage("Email already registered. Use a different email or sign in."));
            yield break;
        }

        if (string.IsNullOrEmpty(_userName))
        {
            StartCoroutine(DisplaySignUpMessage("Enter a username to sign up."));
            yield break;
        }

        if (!dobToggle.isOn)
        {
            StartCoroutine(DisplaySignUpMessage("To create an account, confirm you are of legal age to register."));
            yield break;
        }

        if (string.IsNullOrEmpty(_password))
        {
            StartCoroutine(DisplaySignUpMessage("Missing password. Enter a password to sign up."));
            yield break;
        }

        if (!PasswordValidator.Instance.PasswordValidated)
        {
            StartCoroutine(DisplaySignUpMessage("Weak password. For your security, enter a stronger password."));
            yield break;
        }

        if (_password != confirmPasswordSignUpField.text)
        {
            StartCoroutine(DisplaySignUpMessage("Passwords don't match. Re-enter matching passwords."));
            yield break;
        }

        // Only a form that passes every check reaches here; SignUp later re-enables the button on
        // every path, success or failure.
        signUpEmail = _email;
        signUpPassword = _password;
        signUpUsername = _userName;
        // Blocks double submission until SignUp ends, whether the account was made or not.
        createAccountButton.GetComponent<Button>().interactable = false;
        StartCoroutine(DisplaySignUpMessage("Creating your account! Please wait!"));
        // Set only once the form has passed its checks, so a refused form never blocks the next
        // login's auth state changes.
        isCreatingAccount = true;
        StartCoroutine(SignUp(signUpEmail, signUpPassword, signUpUsername, GetDateOfBirth()));
    }

    public IEnumerator SignUp(string _email, string _password, string _userName, string _birthday)
    {
        // For browser logins the flag is raised here too, so the auth state change from account
        // creation is ignored on that path as well.
        if (UltraManager.Instance.BrowserLogin) isCreatingAccount = true;
        // The form is cleared before the network calls, so a failed sign-up needs every field
        // entered again.
        CleanUpSignUpFields();

        // Creating the Firebase user signs it in, and AuthStateChanged ignores that because
        // isCreatingAccount is set.
        var RegisterTask = auth.CreateUserWithEmailAndPasswordAsync(_email, _password);
        yield return new WaitUntil(() => RegisterTask.IsCompleted);

        if (RegisterTask.Exception != null)
        {
            FirebaseException firebaseException = RegisterTask.Exception.GetBaseException() as FirebaseException;
            AuthError errorCode = (AuthError)firebaseException.ErrorCode;

            Debug.LogError($"AuthManager:: SignUp() Firebase register task failed.\nException: {RegisterTask.Exception},\nError Code: {errorCode}");
            StartCoroutine(DisplaySignUpMessage("Your Versus-X account was not created. Please, try again later!\nIf the issue persists, please submit a bug report."));
        }
        else
        {
            // The Firebase UID links the new auth account to the backend account created next.
            FirebaseUser newUser = RegisterTask.Result.User;

            string url = ($"{BlockchainApi.instance.BlockchainData.API}sendtransaction/v1/CreateDorvemexAccount");
            CreateAccountData createAccountData = new CreateAccountData
            {
                UserID = newUser.UserId,
                userName = _userName,
                birthDay = _birthday
            };

            Debug.Log($"AuthManager:: SignUp() data before making web request:\nURL: {url},\nPost Data: {createAccountData.UserID}, {createAccountData.birthDay}, {createAccountData.userName}");

            UnityWebRequest createAccount = CreateWebRequest(url, createAccountData);
            yield return createAccount.SendWebRequest();

            // On a transport, protocol or data-processing error the new Firebase account is
            // deleted, so the email does not stay registered and block a retry through the
            // provider lookup.
            if (createAccount.result == UnityWebRequest.Result.ConnectionError || createAccount.result == UnityWebRequest.Result.ProtocolError || createAccount.result == UnityWebRequest.Result.DataProcessingError)
            {
                Debug.LogError($"AuthManager:: SignUp() Versus-X account creation failed API call:\nAPI Error: {createAccount.error}");
                StartCoroutine(DisplaySignUpMessage("Your Versus-X account was not created. Please, try again later!\nIf the issue persists, please submit a bug report."));

                // The deletion outcome is not checked; this only waits for the task to finish.
                yield return DeleteFirebaseAccount(newUser);
            }

            else if (createAccount.result == UnityWebRequest.Result.Success)
            {
                string response = createAccount.downloadHandler.text;
                // A success needs the body to start with 0x and be exactly 42 characters long,
                // that is 0x followed by 40 more; any other body is treated as a failure and
                // removes the Firebase account.
                if (response.StartsWith("0x") && response.Length == 42)
                {
                    Debug.Log($"AuthManager:: SignUp() Versus-X account created successfully!\nPlayer's wallet address: {response}");

                    warningSignUpText.color = new Color32(26, 118, 31, 255);
                    StartCoroutine(DisplaySignUpMessage("Welcome to Versus-X! \nCheck your inbox to verify your account. Please make sure to check you spam!"));

                    // The verification email is sent while the new user is still signed in, and
                    // the sign-out follows it.
                    yield return StartCoroutine(SendVerificationEmail(newUser));

                    // Signing out while isCreatingAccount is still true keeps AuthStateChanged
                    // from reacting to it.
                    auth.SignOut();

                    yield return new WaitForSeconds(4f);

                    isCreatingAccount = false;
                    // The flag is cleared only after the 4-second wait, so auth changes stay
                    // ignored while the welcome message is shown.
                    IsAccountJustCreated = true;

                    if (!UltraManager.Instance.BrowserLogin) signUpScreen.GetComponent<Fader>().Hide();
                    createAccountButton.GetComponent<Button>().interactable = true;
                    signInScreen.SetActive(true);
                }

                else
                {
                    Debug.LogError($"AuthManager:: SignUp() Versus-X account creation failed during API response.\nAPI response: {response}");
                    StartCoroutine(DisplaySignUpMessage("Your Versus-X account was not created. Please, try again later!\nIf the issue persists, please submit a bug report."));

                    yield return DeleteFirebaseAccount(newUser);
                }
            }

        }

        // After a failure too, auth state changes count again and the form can be sent again.
        isCreatingAccount = false;
        createAccountButton.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Builds a year-month-day string without zero padding, for example 1987-3-9; it overwrites the
    /// selected* fields with random values instead of reading the dropdowns.
    /// </summary>
    private string GetDateOfBirth()
    {
        // Random.Range with ints excludes its upper bound, so day falls in 1 to 28 and month in 1
        // to 12.
        selectedDay = UnityEngine.Random.Range(1, 29);
        selectedMonth = UnityEngine.Random.Range(1, 13);
        // The year runs from 1920 up to the current year minus 19 inclusive; in 2030 that gives
        // 1920 to 2011.
        selectedYear = UnityEngine.Random.Range(1920, DateTime.Now.Year - 18);

        string _day = selectedDay.ToString();
        string _month = selectedMonth.ToString();
        string _year = selectedYear.ToString();

        string DOB = _year + "-" + _month + "-" + _day;
        Debug.Log($"New user birthday: {DOB}");
        return DOB;
    }

    private void CleanUpSignUpFields()
    {
        emailSignUpField.SetTextWithoutNotify(string.Empty);
        userNameSignUpField.SetTextWithoutNotify(string.Empty);
        passwordSignUpField.SetTextWithoutNotify(string.Empty);
        confirmPasswordSignUpField.SetTextWithoutNotify(string.Empty);
        dobToggle.isOn = false;
    }

    /// <summary>
    /// Serialises data with JsonUtility into a raw POST body and buffers the response; the caller
    /// sends the request and reads the result.
    /// </summary>
    private UnityWebRequest CreateWebRequest(string path, object data)
    {
        string jsonData = JsonUtility.ToJson(data);
        byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);

        var webRequest = new UnityWebRequest(path, "POST")
        {
            uploadHandler = new UploadHandlerRaw(bodyRaw),
            downloadHandler = new DownloadHandlerBuffer()
        };
        webRequest.SetRequestHeader("Content-Type", "application/json");

        return webRequest;
    }

    /// <summary>
    /// The message stays on the browser-login label until something else replaces it; in the other
    /// UI its panel shows for 4 seconds and is then hidden and cleared.
    /// </summary>
    IEnumerator DisplaySignUpMessage(string message)
    {
        if (string.IsNullOrEmpty(message)) yield break;

        // The browser path forces red text, while the other path keeps whatever colour
        // warningSignUpText has, for example the green set after a successful sign-up.
        if (UltraManager.Instance.BrowserLogin)
        {
            UltraManager.Instance.ultraSignUpMessage.color = Color.red;
            UltraManager.Instance.ultraSignUpMessage.SetText(message);
        }
        else
        {
            warningSignUpText.transform.parent.gameObject.SetActive(true);
            warningSignUpText.SetText(message);
            yield return new WaitForSeconds(4f);
            warningSignUpText.transform.parent.gameObject.SetActive(false);
            warningSignUpText.SetText(string.Empty);
        }
    }

    /// <summary>
    /// Waits for the send to finish; a failed send is not detected, because the task's exception is
    /// never read.
    /// </summary>
    private IEnumerator SendVerificationEmail(FirebaseUser newUser)
    {
        Task verificationTask = newUser.SendEmailVerificationAsync();
        yield return new WaitUntil(predicate: () => verificationTask.IsCompleted);
    }

    /// <summary>
    /// Same waiting pattern as above, for deleting a Firebase user.
    /// </summary>
    private IEnumerator DeleteFirebaseAccount(FirebaseUser user)
    {
        Task DeleteAccount = user.DeleteAsync();
        yield return new WaitUntil(() => DeleteAccount.IsCompleted);
    }


    /// <summary>
    /// Counts the sign-in providers Firebase reports for the email; one or more means the address
    /// is already registered.
    /// </summary>
    public IEnumerator VerifyIfUserHasVersusXAccount(string emailaddress)
    {
        Task<IEnumerable<string>> task = auth.FetchProvidersForEmailAsync(emailaddress);

        yield return new WaitUntil(() => task.IsCompleted);

        UserHasVersusXAccount = task.Result.Count() > 0;
    }

    /// <summary>
    /// Fills the year dropdown newest first, so index 0 is the current year and GetYear can
    /// subtract the index from it.
    /// </summary>
    private void SetupYearDropdown()
    {
        DateTime dt = DateTime.Now;
        int year = dt.Year;

        List<string> years = new List<string>();

        // Runs from the current year down to 1920 inclusive, for example 111 entries in 2030.
        for (int i = year; i >= 1920; i--)
        {
            years.Add(i.ToString());
        }

        yearDropdown.AddOptions(years);
    }

    /// <summary>
    /// Dropdown indices start at 0, so index 0 maps to month 1 and index 11 to month 12; GetDay
    /// uses the same offset.
    /// </summary>
    public void GetMonth(int value)
    {
        selectedMonth = value + 1;
    }

    public void GetDay(int value)
    {
        selectedDay = value + 1;
    }

    /// <summary>
    /// Matches SetupYearDropdown's newest-first order: index 5 in 2030 gives 2025.
    /// </summary>
    public void GetYear(int value)
    {
        selectedYear = DateTime.Now.Year - value;
    }

    /// <summary>
    /// Sends a Firebase reset email and shows the result for 3 seconds; an empty email is rejected
    /// without any network call.
    /// </summary>
    public IEnumerator ResetPassword(string _email)
    {
        string password = string.Empty;

        if (string.IsNullOrEmpty(_email))
        {
            resetPasswordWarningText.SetText("Please, enter your email address");
            yield break;
        }

        var resetPasswordTask = auth.SendPasswordResetEmailAsync(_email);

        yield return new WaitUntil(() => resetPasswordTask.IsCompleted);

        if (resetPasswordTask.Exception != null)
        {
            Debug.LogWarning(message: $"Failed to register reset password task with {resetPasswordTask.Exception}");
            FirebaseException firebaseEx = resetPasswordTask.Exception.GetBaseException() as FirebaseException;
            AuthError errorCode = (AuthError)firebaseEx.ErrorCode;

            // On failure the text holds the AuthError enum name, for example ending in
            // InvalidEmail.
            password = "Failed to send password reset email! Error: " + errorCode.ToString();
            
        }

        else
        {
            password = "Password reset email has been sent! Please, check your inbox";
        }
        yield return StartCoroutine(DisplayResetPasswordMessage(password));
    }

    /// <summary>
    /// Clears the message after 3 seconds; the label it uses depends on the BrowserLogin flag.
    /// </summary>
    IEnumerator DisplayResetPasswordMessage(string message)
    {
        if (string.IsNullOrEmpty(message)) yield break;
        if (UltraManager.Instance.BrowserLogin)
        {
            warningSignUpText.SetText(message);
            yield return new WaitForSeconds(3f);
            warningSignUpText.SetText(string.Empty);
        }
        else
        {
            resetPasswordWarningText.SetText(message);
            yield return new WaitForSeconds(3f);
            resetPasswordWarningText.SetText(string.Empty);
        }

    }

    /// <summary>
    /// Logs the sign-in providers for an email; the results go only to the log and no field is
    /// changed.
    /// </summary>
    private void DisplayIdentityProvider(string email)
    {
        auth.FetchProvidersForEmailAsync(email).ContinueWith((authTask) =>
        {
            // IsCompleted is also true for faulted and canceled tasks, so those cases are checked
            // first.
            if (authTask.IsCanceled)
            {
                Debug.Log("Provider fetch canceled.");
            }
            else if (authTask.IsFaulted)
            {
                Debug.Log("Provider fetch encountered an error.");
                Debug.Log(authTask.Exception.ToString());
            }
            else if (authTask.IsCompleted)
            {
                Debug.Log("Email Providers:");
                foreach (string provider in authTask.Result)
                {
                    Debug.Log(provider);
                }
            }
        });
    }

    //======================================
    // API AUTH (BACKEND)
    //======================================

    private async Task<bool> CallLoginApi(string email, string password)
    {
        // Posts the credentials with device headers but no bearer token; on success it stores the
        // returned token so later calls that ask for one send it.
        string url = $"{BlockchainApi.instance.BlockchainData.API}api/auth/login";
        LoginForm loginForm = new LoginForm()
        {
            email = email,
            password = password
        };

        string response = await HandleApiWebRequest("POST", url, false, deviceID, deviceName, loginForm);
        // "failed" is the marker HandleApiWebRequest returns for transport errors; any other text
        // is parsed as JSON holding status, token, msg and error.
        if (response != "failed")
        {
            JObject data = JObject.Parse(response);

            if ((bool)data["status"])
            {
                string bearerToken = data["token"].ToString();
                // The token is kept both in memory for HandleApiWebRequest and in PlayerPrefs
                // under ApiBearerToken.
                BlockchainApi.instance.ApiBearerToken = bearerToken;
                PlayerPrefs.SetString("ApiBearerToken", bearerToken);
                Debug.Log("AuthManager:: CallLoginApi() Bearer Token received");
                return true;
            }
            else
            {
                Debug.LogError($"AuthManager:: CallLoginApi() failed: " + data["msg"]?.ToString());
                // The backend error code picks the message shown, on the login label here because
                // SignIn has set playerManuallySignedIn.
                HandleApiErrorMessage(data["error"].ToString());
                return false;
            }
        }

        // A transport failure gets no specific code, so the generic text from the default case is
        // shown.
        HandleApiErrorMessage("API call failed");
        return false;
    }

    private async Task<bool> CallVerifyTokenApi()
    {
        string url = $"{BlockchainApi.instance.BlockchainData.API}api/auth/verify-token";

        // Relies on a bearer token already held by BlockchainApi.instance; when none is held, no
        // Authorization header is sent.
        string response = await HandleApiWebRequest("POST", url, true, deviceID, deviceName);
        if (response != "failed")
        {
            JObject data = JObject.Parse(response);

            if ((bool)data["status"])
            {
                string bearerToken = data["token"].ToString();
                Debug.Log("AuthManager:: CallVerifyTokenApi() Bearer Token verified");
                return true;
            }
            else
            {
                Debug.LogError($"AuthManager:: CallVerifyTokenApi() failed: " + data["msg"]?.ToString());
                HandleApiErrorMessage(data["error"].ToString());
                return false;
            }
        }

        HandleApiErrorMessage("API call failed");
        return false;
    }

    /// <summary>
    /// Fire-and-forget: LogOut does not wait for this call, and its result is only logged.
    /// </summary>
    public async void CallLogoutApi(string userID)
    {
        string url = $"{BlockchainApi.instance.BlockchainData.API}api/auth/logout";

        LogoutForm logoutForm = new LogoutForm()
        {
            userid = userID
        };

        // Sent with the bearer token, so it has to start before the token is cleared elsewhere.
        string response = await HandleApiWebRequest("POST", url, true, deviceID, deviceName, logoutForm);
        if (response != "failed")
        {
            JObject data = JObject.Parse(response);

            if ((bool)data["status"])
            {
                Debug.Log("AuthManager:: CallLogoutApi() successful");
            }
            else
            {
                Debug.LogError("AuthManager:: CallLogoutApi() failed");
            }
        }
    }

    /// <summary>
    /// Called from InitializeAuth before any Firebase handler is attached; it sends device headers
    /// only, because no session exists yet.
    /// </summary>
    private async void CallStartApi()
    {
        string url = $"{BlockchainApi.instance.BlockchainData.API}app/start";

        string response = await HandleApiWebRequest("POST", url, false, deviceID, deviceName);
        if (response != "failed")
        {
            JObject data = JObject.Parse(response);

            if ((bool)data["status"])
            {
                Debug.Log("AuthManager:: CallStartApi() successful: " + data["msg"]?.ToString());
            }
            else
            {
                Debug.LogError("AuthManager:: CallStartApi() failed");
            }
        }
    }

    private async void CallCloseApi(bool signedIn)
    {
        string url = $"{BlockchainApi.instance.BlockchainData.API}app/close";

        // The bearer token goes along only when the caller reports a signed-in user.
        string response = await HandleApiWebRequest("POST", url, signedIn, deviceID, deviceName);
        if (response != "failed")
        {
            JObject data = JObject.Parse(response);

            if ((bool)data["status"])
            {
                Debug.Log("AuthManager:: CallLogoutApi() successful: " + data["msg"]?.ToString());
            }
            else
            {
                Debug.LogError("AuthManager:: CallLogoutApi() failed");
            }
        }
    }

    /// <summary>
    /// Self-rescheduling loop: each call waits 30 seconds and then calls itself, until
    /// stopHeartBeat is found set on entry.
    /// </summary>
    private async void CallHeartBeatApi()
    {
        // The flag is read only here, so after LogOut the pending delay still runs out and the
        // next entry ends the loop.
        if (stopHeartBeat) return;

        string url = $"{BlockchainApi.instance.BlockchainData.API}app/heartbeat";

        string response = await HandleApiWebRequest("POST", url, true, deviceID, deviceName);
        if (response != "failed")
        {
            JObject data = JObject.Parse(response);

            if ((bool)data["status"])
            {
                Debug.Log("AuthManager:: CallHeartBeatApi() successful: " + data["msg"]?.ToString());
            }
            else
            {
                Debug.LogError("AuthManager:: CallHeartBeatApi() failed" + data["msg"]?.ToString());
                // The exact msg text "User account disabled" shows a notice on the loading panel
                // for 5 seconds and then quits the app.
                if ((string)data["msg"] == "User account disabled")
                {
                    LoadingPanel.instance.OpenPanel();
                    LoadingPanel.instance.SetInfoText("We’ve detected that you are playing from multiple devices at the same time. Your account has been disabled.");
                    await Task.Delay(5000);
                    Application.Quit();
                }
            }
        }

        // The next beat is scheduled even after a failed request, so transport errors do not end
        // the loop.
        await Task.Delay(30000);
        CallHeartBeatApi();
    }

    /// <summary>
    /// Maps backend error codes to user text; unknown codes and transport failures fall to the
    /// default message.
    /// </summary>
    private void HandleApiErrorMessage(string error)
    {
        string message;

        switch (error)
        {
            case "auth/user-disabled":
                message = "Your account has been disabled. Contact the Versus-X team on Discord to find out more.";
                break;
            case "auth/too-many-requests":
                message = "Too many failed login attempts. Try again later with the correct credentials.";
                break;
            case "device_limit_exceeded":
                message = "You’re logged in on too many devices. To log in on this device, log out on another one.";
                break;
            default:
                message = "Something went wrong, please try again later.";
                break;
        }

        // Shown on the login label during a manual sign-in, otherwise on the loading panel.
        if (playerManuallySignedIn) warningLoginText.SetText(message);
        else LoadingPanel.instance.SetInfoText(message);
    }

    /// <summary>
    /// Shared request helper: it returns the response body, or the literal "failed" when the
    /// request errors, and callers check for that marker before parsing.
    /// </summary>
    private async Task<string> HandleApiWebRequest(string getOrPost, string apiURL, bool usesBearerToken, string deviceID = "", string deviceName = "", object postData = null)
    {
        UnityWebRequest request;

        // Without postData the request has no upload handler and sends an empty body, though the
        // JSON content type is still set below.
        if (postData == null)
        {
            request = new UnityWebRequest(apiURL, getOrPost);
            request.downloadHandler = new DownloadHandlerBuffer();
        }
        else
        {
            string jsonData = JsonUtility.ToJson(postData);
            byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);

            request = new UnityWebRequest(apiURL, getOrPost)
            {
                uploadHandler = new UploadHandlerRaw(bodyRaw),
                downloadHandler = new DownloadHandlerBuffer()
            };
        }

        request.SetRequestHeader("Content-Type", "application/json");
        // The Authorization header is added only when asked for and when a token is held; an empty
        // token sends the request without it.
        if (usesBearerToken)
        {
            if (!string.IsNullOrEmpty(BlockchainApi.instance.ApiBearerToken))
            {
                request.SetRequestHeader("Authorization", "Bearer " + BlockchainApi.instance.ApiBearerToken);
            }
        }

        // Only send these if they're not empty
        if (!string.IsNullOrEmpty(deviceID) && !string.IsNullOrEmpty(deviceName))
        {
            // Both device headers are sent together or not at all; one empty value drops both.
            request.SetRequestHeader("x-device-id", deviceID);
            request.SetRequestHeader("x-device-name", deviceName);
        }

        // Awaiting the send operation resumes here once the request finishes, then result is
        // checked.
        await request.SendWebRequest();

        // These three result values cover the error outcomes; a non-2xx status lands in
        // ProtocolError, so a refused login never reaches JSON parsing.
        if (request.result == UnityWebRequest.Result.ConnectionError ||
            request.result == UnityWebRequest.Result.ProtocolError ||
            request.result == UnityWebRequest.Result.DataProcessingError)
        {
            Debug.LogError($"AuthManager:: HandleApiWebRequest() web request failed with:\nURL: {apiURL}\nError: {request.error}\nResponse Code: {request.responseCode}");
            // Callers compare against this exact string, so a response body of the same text would
            // read as a failure.
            return "failed";
        }

        string result = request.downloadHandler.text;
        return result;
    }
}
