/*
 * Tracks one master login and any number of sub-user logins, keyed by nickname, and relays
 * authentication results to the callback given at construction. Account creation, password login
 * and session login each pick a MasterLoginProcess when no login is stored yet and a
 * UserLoginProcess otherwise, and pass OnAuthCallback to that process. That handler clears
 * IsLoggingIn, makes a completed master the current user, stores completed processes once a master
 * exists, and then forwards the callback outward. A separate nickname-to-flag table records which
 * users may be auto-switched to. LogOut drops the stored logins only while a master is set.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;

internal class LoginManagerSelviZo360
{
	public const string sES2HashedOfflinePass = "hashedOfflinePassword_SG360_";

	public const string sES2HashedOnlinePass = "hashedOnlinePassword_SG360_";

	/// <summary>
	/// Completed login processes keyed by the nickname reported at completion; entries are added
	/// only in OnAuthCallback and renamed by UpdateUserNickName.
	/// </summary>
	private readonly Dictionary<string, ILoginProcess> _userLoginProcessDictionary = new Dictionary<string, ILoginProcess>();

	/// <summary>
	/// Per-nickname auto-switch permission; a missing key counts as false in
	/// IsUserRememberedForAutoSwitch.
	/// </summary>
	private readonly Dictionary<string, bool> _userAutoSwitchDictionary = new Dictionary<string, bool>();

	private bool _isWaitLastActiveUser;

	/// <summary>
	/// Process whose Token and User are exposed; it is set by master completion, ActivateUser or
	/// SaveInProgressLoginProcess, and cleared by LogOut.
	/// </summary>
	private ILoginProcess _currentUserLoginProcess;

	private Action<AuthenticateCallback> _onAuthCallback;

	public string Token => _currentUserLoginProcess?.Token;

	public User CurrentUserData => _currentUserLoginProcess?.User;

	public User MasterUser { get; set; }

	public bool IsLoggingIn { get; private set; }

	public bool IsUserLoggedIn { get; private set; }

	public LoginManagerSelviZo360(Action<AuthenticateCallback> onAuthCallback)
	{
		_onAuthCallback = onAuthCallback;
	}

	public void CreateAccount(Dictionary<string, string> parameters, Action<AuthErrorCode, string> onError)
	{
		if (!LoginManager.IsInternetAvailable)
		{
			onError?.Invoke(AuthErrorCode.UnknownError, "Internet is not available.");
			return;
		}
		AccountApi.CreateAccount(parameters, delegate(AccountApi.CreateAccountResponse response)
		{
			// An empty table means no one is logged in yet, so the new account becomes the master;
			// later accounts become sub-users.
			UserLoginProcess userLoginProcess = ((_userLoginProcessDictionary.Count != 0) ? new UserLoginProcess() : new MasterLoginProcess());
			userLoginProcess.BuildUserOnline(response.Token, response.Username, OnAuthCallback);
		}, delegate(string error)
		{
			// Failures bypass OnAuthCallback, so IsLoggingIn is left as it was and nothing is
			// logged here.
			_onAuthCallback?.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Fail, null, new AuthenticateCallbackError(AuthErrorCode.AuthError, error)));
		});
	}

	public void ResetPassword(string username, Action onFinish, Action<AuthErrorCode, string> onError)
	{
		if (!LoginManager.IsInternetAvailable)
		{
			onError?.Invoke(AuthErrorCode.UnknownError, "Internet is not available.");
			return;
		}
		AccountApi.ResetPassword(username, onFinish, delegate(string error)
		{
			AppLog.LogError("ResetPassword was failed. Reason: " + error);
			onError?.Invoke(AuthErrorCode.ResetPasswordError, error);
		});
	}

	public void CheckEmailUniqueness(string email, Action<bool> onFinish, Action<string> onError)
	{
		if (!LoginManager.IsInternetAvailable)
		{
			onError?.Invoke("You don't have internet access");
		}
		else
		{
			WebService.CallWebService(ServerRequest.CheckEmailExists, new Dictionary<string, string>
			{
				{ "email", email },
				{
					"platform",
					Application.platform.ToString()
				},
				{ "v", SoftwareVersion.ShortVersion },
				{ "dev", "YOUR_DEV_KEY" }
			}, delegate(WebServiceResponse response)
			{
				if (!response.Success || response.Data == null || !response.Data.HasField("exists"))
				{
					onError?.Invoke(response.Message);
				}
				else
				{
					// The server reports whether the email exists; inverting it makes onFinish
					// receive true when the email is still free.
					bool b = response.Data.GetField("exists").b;
					onFinish?.Invoke(!b);
				}
			}, false, null);
		}
	}

	public void CheckUserUniqueness(string user, Action<bool> onFinish, Action<string> onError)
	{
		if (!LoginManager.IsInternetAvailable)
		{
			onError?.Invoke("You don't have internet access");
		}
		else
		{
			WebService.CallWebService(ServerRequest.CheckUserExists, new Dictionary<string, string>
			{
				{ "username", user },
				{
					"platform",
					Application.platform.ToString()
				},
				{ "v", SoftwareVersion.ShortVersion },
				{ "dev", "YOUR_DEV_KEY" }
			}, delegate(WebServiceResponse response)
			{
				if (!response.Success || response.Data == null || !response.Data.HasField("doesUserExist"))
				{
					onError?.Invoke(response.Message);
				}
				else
				{
					bool b = response.Data.GetField("doesUserExist").b;
					// Inverted like the email check: true means the username is available.
					onFinish?.Invoke(!b);
				}
			}, false, null);
		}
	}

	public void UpdateUser()
	{
		UpdateUser(CurrentUserData);
	}

	public void UpdateUser(User user)
	{
		// Without internet nothing is written, not even to the local database.
		if (user == null || !LoginManager.IsInternetAvailable)
		{
			return;
		}
		DatabaseManager.InsertOrUpdate(user);
		// The server update needs that user's own token, so users without a stored login are saved
		// locally only.
		ILoginProcess loginProcess = (_userLoginProcessDictionary.ContainsKey(user.NickName) ? _userLoginProcessDictionary[user.NickName] : null);
		if (loginProcess != null)
		{
			AccountApi.UpdateUser(user, "update", loginProcess.Token);
		}
	}

	public void AuthenticateUser(string username, string password, bool rememberUser, bool isHashed = false)
	{
		// A nickname already in the table is ignored, so a second attempt for a logged-in user
		// starts nothing and fires no callback.
		if (!_userLoginProcessDictionary.ContainsKey(username))
		{
			UserLoginProcess userLoginProcess = ((_userLoginProcessDictionary.Count != 0) ? new UserLoginProcess() : new MasterLoginProcess());
			IsLoggingIn = true;
			userLoginProcess.StartLoginProcess(username, password, isHashed, rememberUser, OnAuthCallback);
		}
	}

	public void AuthenticateSubUser(string username, string password, bool isHashed = false)
	{
		AuthenticateUser(username, password, rememberUser: false, isHashed);
	}

	public void AuthenticateUserUsingSession(string username, bool rememberUser)
	{
		if (!_userLoginProcessDictionary.ContainsKey(username))
		{
			UserLoginProcess userLoginProcess = ((_userLoginProcessDictionary.Count != 0) ? new UserLoginProcess() : new MasterLoginProcess());
			IsLoggingIn = true;
			userLoginProcess.StartLoginProcessUsingSession(username, rememberUser, OnAuthCallback);
		}
	}

	public void SaveInProgressLoginProcess(ILoginProcess loginProcess)
	{
		_currentUserLoginProcess = loginProcess;
	}

	public void ContinueAuthUser(string password)
	{
		// Requires a process set first through SaveInProgressLoginProcess or ActivateUser; a null
		// current process throws.
		_currentUserLoginProcess.ContinueAuthProcess(password);
	}

	public void CancelAuthProcess()
	{
		_currentUserLoginProcess.CancelAuthProcess();
	}

	public string GetUserToken(string nickName)
	{
		string result = string.Empty;
		if (_userLoginProcessDictionary.ContainsKey(nickName))
		{
			result = _userLoginProcessDictionary[nickName].Token;
		}
		return result;
	}

	public void UpdateUserNickName(string newNickName, string oldNickName)
	{
		if (_userLoginProcessDictionary.ContainsKey(oldNickName))
		{
			// Add throws if newNickName is already a key. The auto-switch flag for the new name is
			// set to true whatever the old value was, and that Add also throws if the new name
			// already has a flag.
			_userLoginProcessDictionary.Add(newNickName, _userLoginProcessDictionary[oldNickName]);
			_userLoginProcessDictionary.Remove(oldNickName);
			_userAutoSwitchDictionary.Add(newNickName, value: true);
			_userAutoSwitchDictionary.Remove(oldNickName);
		}
	}

	public bool ActivateUser(string userName)
	{
		// Only processes that report IsSuccess can become current; otherwise the current process
		// is left unchanged.
		if (_userLoginProcessDictionary.ContainsKey(userName) && _userLoginProcessDictionary[userName].IsSuccess)
		{
			_currentUserLoginProcess = _userLoginProcessDictionary[userName];
			return true;
		}
		return false;
	}

	public bool CheckUserLoggedIn(string username)
	{
		return _userLoginProcessDictionary.ContainsKey(username) && _userLoginProcessDictionary[username].IsSuccess;
	}

	public void LogOut()
	{
		IsUserLoggedIn = false;
		_currentUserLoginProcess = null;
		// Stored logins are dropped only when a master exists; auto-switch flags are kept across
		// logout.
		if (MasterUser != null)
		{
			// The master is saved with an empty session token before being released.
			MasterUser.SessionToken = string.Empty;
			DatabaseManager.InsertOrUpdate(MasterUser);
			MasterUser = null;
			_userLoginProcessDictionary.Clear();
		}
	}

	public void DeleteUser(string nickname)
	{
		if (_userLoginProcessDictionary.ContainsKey(nickname))
		{
			_userLoginProcessDictionary.Remove(nickname);
			AppLog.Log("User " + nickname + " was deleted");
		}
		// Runs even when no login is stored, so auto-switch flags can be cleared for nicknames
		// with no stored login.
		RevokeAutoSwitch(nickname);
	}

	public void RememberUserForSwitch(string nickname, bool remember)
	{
		if (!_userAutoSwitchDictionary.ContainsKey(nickname))
		{
			_userAutoSwitchDictionary.Add(nickname, remember);
		}
		else
		{
			_userAutoSwitchDictionary[nickname] = remember;
		}
	}

	public bool IsUserRememberedForAutoSwitch(string nickname)
	{
		return _userAutoSwitchDictionary.ContainsKey(nickname) && _userAutoSwitchDictionary[nickname];
	}

	public void RevokeAutoSwitch(string nickname)
	{
		if (_userAutoSwitchDictionary.ContainsKey(nickname))
		{
			_userAutoSwitchDictionary.Remove(nickname);
		}
	}

	public bool AllowAutoSwitch(string nickname)
	{
		if (!_userAutoSwitchDictionary.ContainsKey(nickname))
		{
			// Querying an unknown nickname records false, so later calls see an explicit entry.
			_userAutoSwitchDictionary.Add(nickname, value: false);
		}
		return _userAutoSwitchDictionary[nickname];
	}

	private void OnAuthCallback(AuthenticateCallback authenticateCallback)
	{
		switch (authenticateCallback.AuthType)
		{
		case AuthenticateCallback.CallbackType.Complete:
		{
			IsLoggingIn = false;
			// A master completion sets MasterUser before the check below, so the master itself is
			// stored too; sub-user completions are stored only while a master is set.
			if (authenticateCallback.UserLoginProcess.IsMaster)
			{
				IsUserLoggedIn = true;
				MasterUser = authenticateCallback.UserLoginProcess.User;
				_currentUserLoginProcess = authenticateCallback.UserLoginProcess;
			}
			if (MasterUser != null)
			{
				// Add throws if AuthNickName is already present.
				_userLoginProcessDictionary.Add(authenticateCallback.UserLoginProcess.AuthNickName, authenticateCallback.UserLoginProcess);
			}
			break;
		}
		case AuthenticateCallback.CallbackType.Fail:
			IsLoggingIn = false;
			OnError(authenticateCallback.AuthenticateCallbackError);
			break;
		case AuthenticateCallback.CallbackType.StartAuth:
			break;
		}
		// Every callback type, including StartAuth, is forwarded after local state is updated.
		_onAuthCallback?.Invoke(authenticateCallback);
	}

	private void OnError(AuthenticateCallbackError error)
	{
		Debug.Log($"SelviZo360 API Error: {error.ErrorCode} {error.ErrorMessage}");
	}
}
