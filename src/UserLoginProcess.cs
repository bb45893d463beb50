/*
 * Runs a user sign-in in up to three stages: a local lookup of a stored user, a server call that
 * trades a hashed password for a session token, and a second call that fetches the profile and
 * saves it locally. Each public entry point stores the callback, the remember flag and the typed
 * username, then enters the chain at a different stage: with a password, with a saved session, or
 * with a token in hand. Results go through the stored callback as StartAuth, Fail or Complete.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using Security;

/// <summary>
/// This class implement the Login Process for a user login.
/// It hashes the password, send to the server and sets the global data.
/// </summary>
public class UserLoginProcess : ILoginProcess
{
    /// <summary>
    /// Set by each public entry point before the chain starts, since TryToLogIn invokes it at once
    /// and every later stage reports through it.
    /// </summary>
    protected System.Action<AuthenticateCallback> _actionCallback;

    /// <summary>
    /// Read by RememberUser to choose between keeping the session token with auto-login on, or
    /// clearing the token with auto-login off.
    /// </summary>
    public bool _rememberUser;
    public bool IsSuccess { get; private set; }
    public Data.User User { get; private set; }
    public string AuthNickName { get; private set; } // Hold what user put on the login for call later
    /// <summary>
    /// Comes from the auth response, a passed-in token or a stored session; when empty,
    /// RememberUser keeps the user's existing session token instead.
    /// </summary>
    public string Token { get; private set; }

    /// <summary>
    /// Explicit interface member that forwards to the virtual method, so a subclass changes the
    /// answer by overriding IsMaster; this class returns false.
    /// </summary>
    bool ILoginProcess.IsMaster { get { return IsMaster(); } }
    protected virtual bool IsMaster() { return false; }
    public void StartLoginProcess(string username, string password, bool isHashed, bool rememberUser,
        System.Action<AuthenticateCallback> authenticateCallback)
    {
        _actionCallback = authenticateCallback;
        _rememberUser = rememberUser;
        AuthNickName = username;

        // A caller that already holds the hash passes isHashed true so the password is not hashed
        // twice.
        var newPassword = isHashed ? password : HashValueManager.CreateHashValue(password); 
        // The device ESN is joined with the username before hashing, so one device yields a
        // different value per account.
        string hashedEsn = HashValueManager.CreateHashValue(SecurityWrapperService.Instance.ESN + username);
        TryToLogIn(hashedEsn, newPassword);
    }

    public void StartLoginProcessUsingSession(string username, bool rememberUser, System.Action<AuthenticateCallback> authenticateCallback)
    {
        _actionCallback = authenticateCallback;
        _rememberUser = rememberUser;
        AuthNickName = username;

        string hashedEsn = HashValueManager.CreateHashValue(SecurityWrapperService.Instance.ESN + username);
        // No password is passed, so TryToLogIn can only go online by reusing a session token found
        // on the stored user.
        TryToLogIn(hashedEsn);
    }

    public void BuildUserOnline(string token, string username, System.Action<AuthenticateCallback> authenticateCallback)
    {
        _actionCallback = authenticateCallback;
        // Always remembers the user on this path, so RememberUser will save this token and enable
        // auto-login.
        _rememberUser = true;
        Token = token;
        AuthNickName = username;

        BuildUserOnline();
    }

    /***********************STEP 1 LOG-IN *****************************/
    private void TryToLogIn(string hashedEsn, string hashedPassword = null)
    {
        // StartAuth is reported before any lookup or network call.
        _actionCallback.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.StartAuth, this));

        // Runs first even when online, because it may load User from the database and the session
        // branch below reads that User's stored token.
        AuthenticateUserOffline();
        if (LoginManager.IsInternetAvailable)
        {
            // Session path: with no password, a stored user holding a saved token lets step 3 run
            // directly, skipping step 2.
            if (string.IsNullOrEmpty(hashedPassword) && User != null && ! string.IsNullOrEmpty(User.SessionToken))
            {
                Token = User.SessionToken;
                BuildUserOnline();
            }
            else if (!string.IsNullOrEmpty(hashedPassword))
            {
                AuthenticateUserOnline(hashedPassword, hashedEsn);
            }
            else
            {
                // No password and no saved session leaves nothing to sign in with.
                _actionCallback.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Fail, this,
                    new AuthenticateCallbackError(AuthErrorCode.AuthError,
                        LocalizationManager.GetLocalizedString("CreateAccount_UsernameOrPasswordInvalid"))));
            }
        }
        else
        {
            // Offline, sign-in succeeds only if the local lookup loaded a user that had a session
            // token.
            if (User == null)
            {
                _actionCallback.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Fail, this,
                    new AuthenticateCallbackError(AuthErrorCode.UserNotInDBError,
                        LocalizationManager.GetLocalizedString("CreateAccount_UserNotFoundInDB"))));
            }
            else
            {
                // Offline success saves the remember choice before Complete is sent.
                RememberUser();
                _actionCallback.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Complete, this));
            }
        }
    }

    /***********************STEP 2 AUTHENTICATION*****************************/
    private void AuthenticateUserOnline(string hashedPassword, string hashedEsn)
    {
        var args = new Dictionary<string, string>
        {
            {"username", AuthNickName},
            {"hashedpw", hashedPassword},
            {"hashedEsn", hashedEsn},
            {"dev", "YOUR_DEVELOPER_KEY"}
        };

        WebService.CallWebService(ServerRequest.GetSessionGuid, args, HandleAuthResponse);
    }

    private void HandleAuthResponse(WebServiceResponse response)
    {
        if (response.Success)
        {
            // A success response without a session guid is still treated as a failure.
            Token = response.Data["session-guid"].str;
            if (string.IsNullOrEmpty(Token))
            {
                AppLog.LogError("ERROR: Unknown error - Account was not created");
                _actionCallback.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Fail, this,
                    new AuthenticateCallbackError(AuthErrorCode.AuthError,
                        LocalizationManager.GetLocalizedString("CreateAccount_AccountNotCreated"))));
                return;
            }

            // Both flags must be present for either to be read; if one is missing, sign-in goes
            // straight on to step 3.
            if (response.Data.HasFields(new[]
                {
                    "force-change-password", "read-term-of-use"
                }))
            {
                bool changePassword = response.Data["force-change-password"].b;
                bool readTermsOfUse = response.Data["read-term-of-use"].b;
                if (changePassword || readTermsOfUse)
                {
                    // The process is parked so the pushed view can later call ContinueAuthProcess
                    // or CancelAuthProcess; no Complete or Fail is sent here.
                    LoginManager.SaveInProgressLoginProcess(this);
                    LoginManager.IsUserChangingPasswordWithESN = true;
                    ScreenController.Instance.ShowScreen<NewPolicyAndPasswordView>(hidePrevScreen: false, mode: ShowScreenMode.Push);
                    return;
                }
            }

            AppLog.Log("Auth was success.");
            BuildUserOnline();
        }
        else
        {
            // On a failed response only the password-change flag matters, and the screen is shown
            // with the ESN flag false, unlike the success path.
            if (response.Data.HasFields(new[] { "force-change-password", "read-term-of-use" }) &&
                response.Data["force-change-password"].b)
            {
                LoginManager.SaveInProgressLoginProcess(this);
                LoginManager.IsUserChangingPasswordWithESN = false;
                ScreenController.Instance.ShowScreen<NewPolicyAndPasswordView>(hidePrevScreen: false, mode: ShowScreenMode.Push);
            }
            else
            {
                _actionCallback.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Fail, this,
                    new AuthenticateCallbackError(AuthErrorCode.AuthError, response.Message)));
            }
        }
    }

    public void ContinueAuthProcess(string password)
    {
        // The new password arrives in plain text and is hashed here, then step 2 is repeated with
        // the stored username.
        var hashedPassword = HashValueManager.CreateHashValue(password);
        string hashedEsn = HashValueManager.CreateHashValue(SecurityWrapperService.Instance.ESN + AuthNickName);
        AuthenticateUserOnline(hashedPassword, hashedEsn);
    }

    public void CancelAuthProcess()
    {
        // Cancelling is reported as a Fail with UnknownError and an empty message.
        _actionCallback.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Fail, this,
                    new AuthenticateCallbackError(AuthErrorCode.UnknownError, "")));
    }

    /***********************STEP 3 BUILD USER*****************************/
    private void BuildUserOnline()
    {
        // Step 3 needs only the session token, whichever path supplied it.
        var args = new Dictionary<string, string>
        {
            {"session", Token},
            {"dev", "YOUR_DEVELOPER_KEY"}
        };
        WebService.CallWebService(ServerRequest.GetUserInfo, args, ResponseGetUserInfo);
    }

    private void ResponseGetUserInfo(WebServiceResponse response)
    {
        if (!response.Success)
        {
            AppLog.LogError("ERROR: " + response.Message);
            _actionCallback.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Fail, this,
                    new AuthenticateCallbackError(AuthErrorCode.GetUserInfoError, "ERROR: " + response.Message)));

            return;
        }


        // check existing user and save data
        string strCustomerId = "";
        if (response.Data.HasField("customerid"))
        {
            response.Data.GetField(ref strCustomerId, "customerid");
        }
        // A missing or empty customer id becomes 0; a non-numeric value makes int.Parse throw.
        int customerId = !string.IsNullOrEmpty(strCustomerId) ? int.Parse(strCustomerId) : 0;

        JSONObject obj = null;
        string dalvirelId = null;
        if (response.Data.HasField("partner-keys"))
        {
            obj = response.Data.GetField("partner-keys");
            if (obj.HasField("dalvirel-id"))
            {
                obj.GetField(ref dalvirelId, "dalvirel-id");
            }
        }

        // deserialize data type string to avoid conflicts 
        if (response.Data.HasField("dalvirel_app_settings"))
        {
            // The field is read as JSON text and escaped quotes are unescaped, e.g. {\"a\":1}
            // becomes {"a":1}, then stored back as a plain string value.
            string str = response.Data.GetField("dalvirel_app_settings").ToString();
            if (! string.IsNullOrEmpty(str)) 
            {
                if (str.Contains("\\\""))
                {
                    str = str.Replace("\\\"", "\"");
                }
                response.Data.SetField("dalvirel_app_settings", JSONObject.StringObject(str));
            }
        }

        // get data from customer
        UserLoginData record = null;
        // The local record is matched by partner id, then by the typed nickname, then by customer
        // id when above 0; the first match wins.
        if (!string.IsNullOrEmpty(dalvirelId))
        {
            record = DatabaseManager.GetUserLoginDataByDalvirelId(dalvirelId);
        }
        if (record == null)
        {
            record = DatabaseManager.GetUserLoginDataByNickName(this.AuthNickName);
        }
        if (record == null && customerId > 0)
        {
            record = DatabaseManager.GetUserLoginDataByCustomerId(customerId);
        }

        // With no match the id is 0 and no stored dexterity is read.
        int id = (record != null) ? record.Id : 0;
        string dexterity = (record != null) ? DatabaseManager.GetUserDexterity(record.Id) : null;

        var user = Data.DataEntry.DeserializeUserFromData(response.Data, id);

        if (user != null)
        {
            User = user;
            User.DalviRelId = dalvirelId;
            User.CustomerId = 0;
            
            //Redundant code to not break when DalviRelAPI user don't have Status
            if(User.Status == 0)
                User.SetUserStatus(Data.User.UserStatus.Guest);
            
            // A dexterity saved locally overrides the server's value; e.g. stored "L" gives
            // IsLefty true.
            if (!string.IsNullOrEmpty(dexterity))
            {
                User.Dexterity = dexterity;
                User.Settings.IsLefty = dexterity.Equals("L");
            }
            // With no dexterity from either source the user defaults to right-handed.
            if (string.IsNullOrEmpty(User.Dexterity)) 
            {
                User.Dexterity = "R";
                User.Settings.IsLefty = false; // default right
            }
            else 
            {
                User.Settings.IsLefty = User.Dexterity.Equals("L");
            }

            IsSuccess = true;

            // From here the nickname is the server's, so RememberUser and later lookups use it
            // instead of what was typed.
            AuthNickName = User.NickName;

            DatabaseManager.InsertOrUpdate(User);
            // update migration flag to perform 1.8.7 migration
            DatabaseManager.CheckMigration_1_8_7_IsDone(User.CustomerId, User.DalviRelId);

            // Complete is sent before RememberUser saves the session token and before GetUserESNs
            // runs.
            _actionCallback.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Complete, this));

            RememberUser();

            GetUserESNs();
        }
        else
        {
            var errorMessage = "Error during parsing User from server.";
            AppLog.LogError(errorMessage);
            _actionCallback.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Fail, this,
                new AuthenticateCallbackError(AuthErrorCode.GetUserInfoError, errorMessage)));
        }
    }

    private void AuthenticateUserOffline()
    {
        // Try to authenticate local user
        UserLoginData record = DatabaseManager.GetUserLoginDataByNickName(this.AuthNickName);
        // Only a record with a saved session token counts as a local login; otherwise User stays
        // as it was.
        if (record != null && ! string.IsNullOrEmpty(record.SessionToken))
        {
            BuildUserOffline(record.Id);
        }
    }

    private void BuildUserOffline(int id)
    {
        // Loads the full user by record id, then the typed nickname is copied onto it.
        var user = Data.DataEntry.GetInstance<Data.User>(id);
        if (user == null)
        {
            _actionCallback.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Fail, this,
                new AuthenticateCallbackError(AuthErrorCode.UserNotInDBError,
                    LocalizationManager.GetLocalizedString("CreateAccount_UserNotFoundInDB"))));
        }
        else
        {
            User = user;
            User.NickName = this.AuthNickName;
            IsSuccess = true;
        }
    }

    /***********************EXTRAS *****************************/
    protected virtual void RememberUser()
    {
        if (_rememberUser)
        {
            // An empty Token keeps the user's existing session token rather than overwriting it.
            User.SessionToken = string.IsNullOrEmpty(Token) ? User.SessionToken : Token;
            LoginManager.EnableAutoLogin(User.NickName, User.NickName);
        }
        else
        {
            User.SessionToken = string.Empty;
            LoginManager.DisableAutoLoginForUser(User.NickName);
        }

        // Both branches write the user back so the stored token matches the remember choice.
        DatabaseManager.Update(User);
    }

    /// <summary>
    /// Empty hook called after a successful online build; a subclass can override it to fetch the
    /// user's ESNs.
    /// </summary>
    protected virtual void GetUserESNs()
    {
    }
}
