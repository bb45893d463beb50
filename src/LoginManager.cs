using System;
using System.Collections;
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities;

/// <summary>
/// The one place the game signs players in and out. It holds the LoginManagerSelviZo360 that runs
/// the login processes and turns their callbacks into events: the master account's sign-in (from the
/// login screen, registration or the remembered session at start) raises OnStartAuthProcess,
/// OnUserLogInComplete and OnUserLogInFail; an extra player's sign-in while a master is signed in
/// (friends, profile switch) raises the quiet events. Auto-login entries and the last active user are
/// kept in PlayerPrefs, the users and their session tokens in the database.
/// </summary>
public static class LoginManager
{
    // Followed by "" for the master account (signed in by itself at start), or by a sub-user's
    // nickname; the value is the nickname to sign in.
    private const string AutoLoginKey = "AutoLogin_";
    private const string LastActiveUserKey = "LastActiveUser";

    private static readonly LoginManagerSelviZo360 _selviZo360 = new LoginManagerSelviZo360(OnAuthCallback);

    public static event Action OnCurrentUserChanged;
    public static event Action OnUpdateNickName;
    public static event Action<string> OnErrorUpdateNickName;
    public static event Action<User> OnQuietUserReady;
    public static event Action<AuthenticateCallbackError> OnQuietUserNotReady;
    public static event Action<string> OnStartAuthProcess;
    public static event Action OnUserLogInComplete;
    public static event Action<AuthErrorCode, string> OnUserLogInFail;

    static LoginManager()
    {
        ThreadingUtilities.StartOnMainThread(AutoLogInAtStart());
    }

    public static bool IsUserLoggedIn => _selviZo360.IsUserLoggedIn;

    public static User CurrentUserData => _selviZo360.CurrentUserData;

    public static User MasterUser => _selviZo360.MasterUser;

    public static bool IsInternetAvailable => NetworkUtilities.IsInternetAvailable();

    /// <summary>
    /// Set by a login process that the server sent to NewPolicyAndPasswordView: true when it asks
    /// for the terms and a new password, false when the password must be changed elsewhere.
    /// </summary>
    public static bool IsUserChangingPasswordWithESN { get; set; }

    /// <summary>
    /// The player closed the login screen without signing in (guest).
    /// </summary>
    public static bool IsUserSkippedLogIn { get; set; }

    /// <summary>
    /// A master account is remembered and signs in by itself at the next start.
    /// </summary>
    public static bool RememberUser => !string.IsNullOrEmpty(GetAutoLogin(string.Empty));

    /// <summary>
    /// The session token of the current user.
    /// </summary>
    public static string TokenSelviZo360 => _selviZo360.Token;

    /// <summary>
    /// Challenge settings that last until the player logs out.
    /// </summary>
    public static TemporarySettings TemporarySettings { get; private set; } = new TemporarySettings();

    public static void AuthenticateUser(string username, string password, bool rememberUser)
    {
        _selviZo360.AuthenticateUser(username, password, rememberUser);
    }

    /// <summary>
    /// Signs in an extra player with the password just typed; a player signed in before is signed
    /// in afresh, so the password is checked again.
    /// </summary>
    public static void AuthenticateSubUser(string nickName, string password)
    {
        ForgetLogin(nickName);
        _selviZo360.AuthenticateSubUser(nickName, password);
    }

    /// <summary>
    /// Signs in with the session token stored for that player (no password); offline, from the
    /// database alone. An extra player (isSubUser) signed in before is signed in afresh.
    /// </summary>
    public static void AuthenticateUserUsingSession(string nickName, bool rememberUser, bool isSubUser)
    {
        if (isSubUser)
        {
            ForgetLogin(nickName);
        }
        _selviZo360.AuthenticateUserUsingSession(nickName, rememberUser);
    }

    public static void CreateAccount(Dictionary<string, string> parameters)
    {
        _selviZo360.CreateAccount(parameters, (code, message) => Fail(null, new AuthenticateCallbackError(code, message)));
    }

    public static void CheckEmailUniqueness(string email, Action<bool> onFinish, Action<string> onError)
    {
        _selviZo360.CheckEmailUniqueness(email, onFinish, onError);
    }

    public static void CheckUserUniqueness(string user, Action<bool> onFinish, Action<string> onError)
    {
        _selviZo360.CheckUserUniqueness(user, onFinish, onError);
    }

    public static void SaveInProgressLoginProcess(UserLoginProcess loginProcess)
    {
        _selviZo360.SaveInProgressLoginProcess(loginProcess);
    }

    /// <summary>
    /// Goes on with the sign-in that the server stopped for the terms of use or a password change,
    /// with the player's (new) password.
    /// </summary>
    public static void ContinueAuthUserAfterAgreeingToNewPolicy(string password)
    {
        _selviZo360.ContinueAuthUser(password);
    }

    public static void CancelAuthProcess()
    {
        _selviZo360.CancelAuthProcess();
    }

    /// <summary>
    /// Makes a signed-in player the current one. With checkAutoSwitch, an extra player must also
    /// be remembered for switching without a password; the master account always may.
    /// </summary>
    public static bool ActivateUser(string nickName, bool checkAutoSwitch)
    {
        bool isMaster = MasterUser != null && MasterUser.NickName == nickName;
        if (checkAutoSwitch && !isMaster && !_selviZo360.AllowAutoSwitch(nickName))
        {
            return false;
        }
        if (!_selviZo360.ActivateUser(nickName))
        {
            return false;
        }
        PlayerPrefs.SetString(LastActiveUserKey, nickName);
        OnCurrentUserChanged?.Invoke();
        return true;
    }

    public static string GetUserToken(string nickName)
    {
        return _selviZo360.GetUserToken(nickName);
    }

    /// <summary>
    /// The player made current last, on this machine.
    /// </summary>
    public static string GetLastActiveUser()
    {
        return PlayerPrefs.GetString(LastActiveUserKey, string.Empty);
    }

    public static void UpdateUser()
    {
        _selviZo360.UpdateUser();
    }

    public static void UpdateUser(User user)
    {
        _selviZo360.UpdateUser(user);
    }

    /// <summary>
    /// Renames the player on the server (the password proves it is theirs), then here.
    /// </summary>
    public static void UpdateNickName(User user, string newNickName, string password)
    {
        string oldNickName = user.NickName;
        AccountApi.UpdateNickName(newNickName, GetUserToken(oldNickName), HashValueManager.CreateHashValue(password), () =>
        {
            user.NickName = newNickName;
            _selviZo360.UpdateUserNickName(newNickName, oldNickName);
            if (GetAutoLogin(string.Empty) == oldNickName)
            {
                EnableAutoLogin(string.Empty, newNickName);
            }
            if (GetLastActiveUser() == oldNickName)
            {
                PlayerPrefs.SetString(LastActiveUserKey, newNickName);
            }
            DatabaseManager.InsertOrUpdate(user);
            OnUpdateNickName?.Invoke();
        }, error => OnErrorUpdateNickName?.Invoke(error));
    }

    /// <summary>
    /// Drops the player's sign-in and the remembered choices for them.
    /// </summary>
    public static void DeleteUser(User user)
    {
        bool wasCurrent = CurrentUserData == user;
        _selviZo360.DeleteUser(user.NickName);
        DisableAutoLoginForUser(user.NickName);
        if (wasCurrent && MasterUser != null)
        {
            ActivateUser(MasterUser.NickName, false);
        }
    }

    /// <summary>
    /// Remembers the nickname to sign in by itself: userKey "" for the master account at start,
    /// else the sub-user's own nickname.
    /// </summary>
    public static void EnableAutoLogin(string userKey, string nickName)
    {
        PlayerPrefs.SetString(AutoLoginKey + userKey, nickName);
    }

    public static void DisableAutoLogin()
    {
        DisableAutoLoginForUser(string.Empty);
    }

    public static void DisableAutoLoginForUser(string userKey)
    {
        PlayerPrefs.SetString(AutoLoginKey + userKey, string.Empty);
    }

    /// <summary>
    /// Whether the player may be switched to without a password.
    /// </summary>
    public static void RememberUserForAutoSwitch(string nickName, bool remember = true)
    {
        _selviZo360.RememberUserForSwitch(nickName, remember);
    }

    public static bool IsUserRememberedForAutoSwitch(string nickName)
    {
        return _selviZo360.IsUserRememberedForAutoSwitch(nickName);
    }

    /// <summary>
    /// Signs everyone out: the master's stored session is blanked, so the next start asks again.
    /// </summary>
    public static void LogOut()
    {
        _selviZo360.LogOut();
        DisableAutoLogin();
        IsUserChangingPasswordWithESN = false;
        TemporarySettings = new TemporarySettings();
        FriendManager.ResetFriendManager();
        OnCurrentUserChanged?.Invoke();
    }

    private static string GetAutoLogin(string userKey)
    {
        return PlayerPrefs.GetString(AutoLoginKey + userKey, string.Empty);
    }

    /// <summary>
    /// Forgets a stored sign-in of that player, keeping whether they may be switched to.
    /// </summary>
    private static void ForgetLogin(string nickName)
    {
        if (_selviZo360.CheckUserLoggedIn(nickName))
        {
            bool remembered = _selviZo360.IsUserRememberedForAutoSwitch(nickName);
            _selviZo360.DeleteUser(nickName);
            _selviZo360.RememberUserForSwitch(nickName, remembered);
        }
    }

    /// <summary>
    /// The remembered master account signs in by itself at start, a frame after the menu scene is
    /// up, so that its login screen (which shows the sign-in) is listening.
    /// </summary>
    private static IEnumerator AutoLogInAtStart()
    {
        while (SceneManager.GetActiveScene().name != LoadLvls.MainMenuLevelName)
        {
            yield return null;
        }
        yield return null;
        if (RememberUser && !IsUserLoggedIn && !_selviZo360.IsLoggingIn)
        {
            AuthenticateUserUsingSession(GetAutoLogin(string.Empty), true, false);
        }
    }

    private static void OnAuthCallback(AuthenticateCallback callback)
    {
        ILoginProcess process = callback.UserLoginProcess;
        switch (callback.AuthType)
        {
            case AuthenticateCallback.CallbackType.StartAuth:
                if (process.IsMaster)
                {
                    OnStartAuthProcess?.Invoke(process.AuthNickName);
                }
                break;
            case AuthenticateCallback.CallbackType.Complete:
                if (process.IsMaster)
                {
                    PlayerPrefs.SetString(LastActiveUserKey, process.User.NickName);
                    OnCurrentUserChanged?.Invoke();
                    FriendManager.StartFriendSynchronization(null);
                    OnUserLogInComplete?.Invoke();
                }
                else
                {
                    OnQuietUserReady?.Invoke(process.User);
                }
                break;
            case AuthenticateCallback.CallbackType.Fail:
                Fail(process, callback.AuthenticateCallbackError);
                break;
        }
    }

    /// <summary>
    /// A failed account creation has no process yet: it belongs to the master account when none is
    /// signed in.
    /// </summary>
    private static void Fail(ILoginProcess process, AuthenticateCallbackError error)
    {
        if (process?.IsMaster ?? MasterUser == null)
        {
            OnUserLogInFail?.Invoke(error.ErrorCode, error.ErrorMessage);
        }
        else
        {
            OnQuietUserNotReady?.Invoke(error);
        }
    }
}
