// Stand-in for Firebase Auth (Firebase.Auth): email/password accounts kept in a JSON file, with a mailbox for verification and reset
// mails, and the device's signed-in users kept for its next start: only what src/ calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Firebase.Auth
{
    /// <summary>The error codes an auth task fails with (FirebaseException.ErrorCode). 1 stays free: AuthManager.SignIn tests it as a generic failure, which this stand-in never reports.</summary>
    public enum AuthError
    {
        None = 0,
        MissingEmail = 2,
        InvalidEmail,
        MissingPassword,
        WrongPassword,
        WeakPassword,
        UserNotFound,
        EmailAlreadyInUse,
    }

    public sealed class Credential
    {
        internal string Email, Password;
    }

    public static class EmailAuthProvider
    {
        public static Credential GetCredential(string email, string password) => new Credential { Email = email, Password = password };
    }

    public sealed class AuthResult
    {
        public FirebaseUser User { get; internal set; }
    }

    /// <summary>An account; one object per account, so CurrentUser compares by reference.</summary>
    public sealed class FirebaseUser
    {
        [JsonProperty] internal string Password;
        internal bool Deleted;

        [JsonProperty] public string UserId { get; internal set; }
        [JsonProperty] public string Email { get; internal set; }
        [JsonProperty] public bool IsEmailVerified { get; internal set; }

        public bool IsValid() => !Deleted;

        /// <summary>Puts a verification mail in the mailbox; FirebaseAuth.ConfirmEmail stands for the click on its link.</summary>
        public Task SendEmailVerificationAsync() => FirebaseCall.Run(() => FirebaseAuth.Send(this, "verify"));

        public Task ReauthenticateAsync(Credential credential) => FirebaseCall.Run(() =>
        {
            FirebaseAuth.CheckLive(this);
            if (!string.Equals(credential.Email, Email, StringComparison.OrdinalIgnoreCase) || credential.Password != Password)
                throw FirebaseAuth.Error(AuthError.WrongPassword, "The password is invalid.");
        });

        public Task UpdatePasswordAsync(string password) => FirebaseCall.Run(() =>
        {
            FirebaseAuth.CheckLive(this);
            FirebaseAuth.CheckPassword(password);
            Password = password;
            FirebaseAuth.Save();
        });

        /// <summary>Removes the account and signs it out wherever it is signed in.</summary>
        public Task DeleteAsync() => FirebaseCall.Run(() => FirebaseAuth.Delete(this));
    }

    public sealed class FirebaseAuth
    {
        static readonly object gate = new object();
        static readonly Dictionary<FirebaseApp, FirebaseAuth> instances = new Dictionary<FirebaseApp, FirebaseAuth>();
        static readonly Dictionary<string, FirebaseUser> accounts = new Dictionary<string, FirebaseUser>(StringComparer.OrdinalIgnoreCase);
        static readonly List<(string Email, string Kind)> mailbox = new List<(string, string)>();
        static readonly Regex emailForm = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        // The app names' signed-in user ids, as the SDK keeps them on the device.
        static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        static string accountsFile, sessionsFile;

        readonly List<(EventHandler Handler, SynchronizationContext Context)> stateHandlers = new List<(EventHandler, SynchronizationContext)>();
        string appName;

        /// <summary>The app's instance; a new one has the user that was signed in to this app at the device's last start.</summary>
        public static FirebaseAuth GetAuth(FirebaseApp app)
        {
            lock (gate)
            {
                if (!instances.TryGetValue(app, out FirebaseAuth auth))
                {
                    instances[app] = auth = new FirebaseAuth { appName = app.Name };
                    if (sessions.TryGetValue(app.Name, out string userId)) auth.CurrentUser = accounts.Values.FirstOrDefault(u => u.UserId == userId);
                }
                return auth;
            }
        }

        /// <summary>Host side, at a start: the accounts and the mailbox are kept in the servers' file, the device's signed-in users
        /// in its own file, from now on; both are loaded where they exist. The instances of an earlier start are forgotten.</summary>
        public static void Open(string serversFile, string deviceFile)
        {
            lock (gate)
            {
                instances.Clear(); accounts.Clear(); mailbox.Clear(); sessions.Clear();
                if (File.Exists(serversFile))
                {
                    var saved = JsonConvert.DeserializeAnonymousType(File.ReadAllText(serversFile), new { Accounts = new List<FirebaseUser>(), Mailbox = new List<(string, string)>() });
                    foreach (FirebaseUser user in saved.Accounts) accounts[user.Email] = user;
                    mailbox.AddRange(saved.Mailbox);
                }
                if (File.Exists(deviceFile)) foreach (var s in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(deviceFile))) sessions[s.Key] = s.Value;
                (accountsFile, sessionsFile) = (serversFile, deviceFile);
            }
        }

        internal static void Save()
        {
            lock (gate) File.WriteAllText(accountsFile, JsonConvert.SerializeObject(new { Accounts = accounts.Values, Mailbox = mailbox }));
        }

        public FirebaseUser CurrentUser { get; private set; }

        /// <summary>Raised on sign-in and sign-out, and once for each handler when it is added, on the context it was added from.</summary>
        public event EventHandler StateChanged
        {
            add { var entry = (value, SynchronizationContext.Current); lock (stateHandlers) stateHandlers.Add(entry); Notify(entry); }
            remove { lock (stateHandlers) stateHandlers.RemoveAll(h => h.Handler == value); }
        }

        public Task<AuthResult> CreateUserWithEmailAndPasswordAsync(string email, string password) => FirebaseCall.Run(() =>
        {
            FirebaseUser user;
            lock (gate)
            {
                CheckEmail(email);
                CheckPassword(password);
                if (accounts.ContainsKey(email)) throw Error(AuthError.EmailAlreadyInUse, "The email address is already in use by another account.");
                accounts[email] = user = new FirebaseUser { UserId = NewId(), Email = email, Password = password };
                Save();
            }
            SetUser(user);
            return new AuthResult { User = user };
        });

        public Task<AuthResult> SignInWithEmailAndPasswordAsync(string email, string password) => FirebaseCall.Run(() =>
        {
            FirebaseUser user;
            lock (gate)
            {
                CheckEmail(email);
                if (string.IsNullOrEmpty(password)) throw Error(AuthError.MissingPassword, "A password must be provided.");
                user = Find(email);
                if (user.Password != password) throw Error(AuthError.WrongPassword, "The password is invalid.");
            }
            SetUser(user);
            return new AuthResult { User = user };
        });

        /// <summary>["password"] for a registered email, nothing otherwise.</summary>
        public Task<IEnumerable<string>> FetchProvidersForEmailAsync(string email) => FirebaseCall.Run(() =>
        {
            lock (gate)
            {
                CheckEmail(email);
                return accounts.ContainsKey(email) ? new[] { "password" } : Enumerable.Empty<string>();
            }
        });

        /// <summary>Puts a reset mail in the mailbox; FirebaseAuth.ResetPassword stands for following its link.</summary>
        public Task SendPasswordResetEmailAsync(string email) => FirebaseCall.Run(() =>
        {
            lock (gate)
            {
                CheckEmail(email);
                Send(Find(email), "reset");
            }
        });

        public void SignOut() => SetUser(null);

        /// <summary>Host side: the user clicks the link of the verification mail sent to this address. False when no such mail waits.</summary>
        public static bool ConfirmEmail(string email)
        {
            lock (gate)
            {
                if (!TakeMail(email, "verify") || !accounts.TryGetValue(email, out FirebaseUser user)) return false;
                user.IsEmailVerified = true;
                Save();
                return true;
            }
        }

        /// <summary>Host side: the user follows the link of the reset mail sent to this address and sets a new password. False when no such mail waits or the password is weak.</summary>
        public static bool ResetPassword(string email, string newPassword)
        {
            lock (gate)
            {
                if (newPassword == null || newPassword.Length < 6 || !accounts.TryGetValue(email, out FirebaseUser user) || !TakeMail(email, "reset")) return false;
                user.Password = newPassword;
                Save();
                return true;
            }
        }

        internal static FirebaseException Error(AuthError code, string message) => new FirebaseException((int)code, message);

        internal static void CheckPassword(string password)
        {
            if (string.IsNullOrEmpty(password)) throw Error(AuthError.MissingPassword, "A password must be provided.");
            if (password.Length < 6) throw Error(AuthError.WeakPassword, "The password must be 6 characters long or more.");
        }

        internal static void CheckLive(FirebaseUser user)
        {
            if (user.Deleted) throw Error(AuthError.UserNotFound, "There is no user record corresponding to this identifier.");
        }

        internal static void Send(FirebaseUser user, string kind)
        {
            lock (gate)
            {
                CheckLive(user);
                mailbox.Add((user.Email, kind));
                Save();
            }
        }

        internal static void Delete(FirebaseUser user)
        {
            lock (gate)
            {
                CheckLive(user);
                user.Deleted = true;
                accounts.Remove(user.Email);
                mailbox.RemoveAll(m => string.Equals(m.Email, user.Email, StringComparison.OrdinalIgnoreCase));
                Save();
            }
            foreach (FirebaseAuth auth in Instances()) if (auth.CurrentUser == user) auth.SetUser(null);
        }

        static FirebaseAuth[] Instances() { lock (gate) return instances.Values.ToArray(); }

        static void CheckEmail(string email)
        {
            if (string.IsNullOrEmpty(email)) throw Error(AuthError.MissingEmail, "An email address must be provided.");
            if (!emailForm.IsMatch(email)) throw Error(AuthError.InvalidEmail, "The email address is badly formatted.");
        }

        static FirebaseUser Find(string email)
        {
            if (!accounts.TryGetValue(email, out FirebaseUser user)) throw Error(AuthError.UserNotFound, "There is no user record corresponding to this identifier.");
            return user;
        }

        static bool TakeMail(string email, string kind)
        {
            int i = mailbox.FindIndex(m => m.Kind == kind && string.Equals(m.Email, email, StringComparison.OrdinalIgnoreCase));
            if (i >= 0) mailbox.RemoveAt(i);
            return i >= 0;
        }

        static string NewId()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return new string(Enumerable.Range(0, 28).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
        }

        void SetUser(FirebaseUser user)
        {
            if (CurrentUser == user) return;
            CurrentUser = user;
            lock (gate)
            {
                if (user == null) sessions.Remove(appName);
                else sessions[appName] = user.UserId;
                File.WriteAllText(sessionsFile, JsonConvert.SerializeObject(sessions));
            }
            (EventHandler, SynchronizationContext)[] handlers;
            lock (stateHandlers) handlers = stateHandlers.ToArray();
            foreach (var entry in handlers) Notify(entry);
        }

        void Notify((EventHandler Handler, SynchronizationContext Context) entry)
        {
            if (entry.Context == null) entry.Handler(this, EventArgs.Empty);
            else entry.Context.Post(_ => entry.Handler(this, EventArgs.Empty), null);
        }
    }
}
