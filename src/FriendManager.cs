/*
 * Keeps the master user's friends in step across memory, the local database and the server. Adding
 * a friend first authenticates or creates that friend's account through LoginManager. Its
 * quiet-user events are routed to private handlers that register the friend online and then store
 * it locally. Synchronization loads non-deleted friends from the database, merges in the server's
 * list, soft-deletes local friends the server no longer has, and reports the ids still in use to
 * the master user's color settings. FriendList and _onlineFriendList are shared static state, and
 * only ResetFriendManager empties them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Utilities;
using NetworkUtilities = Utilities.NetworkUtilities;

public static class FriendManager
{
    /// <summary>
    /// Users currently treated as friends. The list is filled from the database, extended by sync
    /// and AddFriend, and shrunk on deletion.
    /// </summary>
    public static List<User> FriendList = new List<User>();
    /// <summary>
    /// Users from the server fetch. StartFriendSynchronization appends to it and
    /// CompareFriendsLists reads it.
    /// </summary>
    private static List<User> _onlineFriendList = new List<User>();

    public static event Action<User> OnAddFriend;
    public static event Action<string> OnErrorAddFriend;

    public static event Action OnUserChangedColor;

    public static void ResetFriendManager()
    {
        FriendList.Clear();
        _onlineFriendList.Clear();
    }

    /// <summary>
    /// Add a friend.
    /// </summary>
    public static void AddFriend(string username, string password, bool rememberUser)
    {
        // Removing before adding keeps each handler attached once, even when AddFriend runs
        // repeatedly or a failed attempt left the handlers subscribed. Removing a handler that is
        // not attached does nothing.
        LoginManager.OnQuietUserReady    -= LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -= LoginManager_OnQuietUserNotReady;

        LoginManager.OnQuietUserReady    += LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady += LoginManager_OnQuietUserNotReady;

        LoginManager.AuthenticateUser(username, password, rememberUser);
    }

    public static void CreateFriendAccount(Dictionary<string, string> parameters)
    {
        // Uses the same detach-then-attach step as AddFriend, so account creation also ends in the
        // quiet-user handlers.
        LoginManager.OnQuietUserReady    -= LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -= LoginManager_OnQuietUserNotReady;

        LoginManager.OnQuietUserReady    += LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady += LoginManager_OnQuietUserNotReady;

        LoginManager.CreateAccount(parameters);
    }

    private static void LoginManager_OnQuietUserReady(User user)
    {
        // Detaching here means each successful authentication triggers at most one friend
        // registration.
        LoginManager.OnQuietUserReady    -= LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -= LoginManager_OnQuietUserNotReady;

        // An existing Friend row for this master/user pair is reused rather than duplicated.
        // Otherwise a new row takes the next free id.
        var friend = DatabaseManager.GetFriend(LoginManager.MasterUser.Id, user.Id);
        if (friend is null)
        {
            friend                       = DataEntry.GetInstance<Friend>(DatabaseManager.GetAvailableId<Friend>());
            friend.MasterUser = LoginManager.MasterUser;
        }

        friend.IsDeleted = false;
        friend.User      = user;

        // Local storage and FriendList change only after the server accepts the friend. On failure
        // only OnErrorAddFriend fires and nothing is persisted.
        FriendsApi.AddFriendOnline(friend,
                                   () =>
                                   {
                                       DatabaseManager.InsertOrUpdate(friend);
                                       FriendList.Add(user);
                                       OnAddFriend?.Invoke(friend.User);
                                   },
                                   onError => { OnErrorAddFriend?.Invoke(onError); });
    }

    private static void LoginManager_OnQuietUserNotReady(AuthenticateCallbackError callbackError)
    {
        // Falls back to the error code's text when the error message is empty.
        var message = string.IsNullOrEmpty(callbackError.ErrorMessage)
                          ? callbackError.ErrorCode.ToString()
                          : callbackError.ErrorMessage;
        OnErrorAddFriend?.Invoke(message);
    }

    public static void StartFriendSynchronization(Action onFinishSynchronization)
    {
        //STEP 1
        BuildFriendListOffline();

        // Without internet, the caller finishes with just the database list.
        if (!NetworkUtilities.IsInternetAvailable())
        {
            onFinishSynchronization?.Invoke();
            return;
        }

        //STEP 2
        FriendsApi.GetFriendsOnline(userList =>
                                    {
                                        // The fetched users are appended, not replaced, so the
                                        // list starts empty again only after ResetFriendManager.
                                        _onlineFriendList.AddRange(userList);

                                        //STEP 3
                                        CompareFriendsLists();

                                        CheckFreeIds();

                                        onFinishSynchronization?.Invoke();
                                    },
                                    onError =>
                                    {
                                        // A server error is logged and the callback still runs,
                                        // leaving FriendList as loaded from the database.
                                        AppLog.LogError(onError);
                                        onFinishSynchronization?.Invoke();
                                    });
    }

    /// <summary>
    /// Step 3. -> Compare offline and online friends lists
    /// </summary>
    private static void CompareFriendsLists()
    {
        // Matching uses List.Contains, so it depends on how User equality is defined.
        foreach (var user in _onlineFriendList)
        {
            if (!FriendList.Contains(user))
            {
                // Each server friend missing locally gets a new Friend row and has its User saved,
                // then joins FriendList.
                var friend = DataEntry.GetInstance<Friend>(DatabaseManager.GetAvailableId<Friend>());

                friend.MasterUser = LoginManager.MasterUser;
                friend.IsDeleted  = false;
                friend.User       = user;

                DatabaseManager.InsertOrUpdate(friend);
                DatabaseManager.InsertOrUpdate(user);
                FriendList.Add(user);
            }
        }

        // Walks backwards so RemoveAt does not shift entries not yet visited. With FriendList [A,
        // B, C] and online [A, C]: i=2 keeps C, i=1 marks B deleted and removes it, and i=0 keeps
        // A.
        for (var i = FriendList.Count -1; i >= 0; i--)
        {
            if (!_onlineFriendList.Contains(FriendList[i]))
            {
                SetFriendDeleted(DatabaseManager.GetFriend(LoginManager.MasterUser.Id, FriendList[i].Id));
                FriendList.RemoveAt(i);
            }
        }
    }

    private static void CheckFreeIds()
    {
        //Update the HudColours for the master user freeing up ID's that the friends list is using.
        var friendList = FriendList.Select(x => x.DalviRelId).ToList();
        // The master user's own id is included, so its color also counts as in use.
        friendList.Add(LoginManager.MasterUser.DalviRelId);
        LoginManager.MasterUser.Settings.CheckFreeColors(friendList);
    }

    /// <summary>
    /// Step 1. -> Get the list of offline friends from the db
    /// </summary>
    private static void BuildFriendListOffline()
    {
        var friends = DatabaseManager.GetFriendList(LoginManager.MasterUser.Id);

        foreach (var friend in friends)
        {
            if (!friend.IsDeleted)
            {
                // The friend whose nickname matches the last active user goes first, and the
                // others follow in database order.
                if (friend.User.NickName == LoginManager.GetLastActiveUser())
                    FriendList.Insert(0, friend.User);
                else
                    FriendList.Add(friend.User);
            }
        }
    }

    public static void DeleteFriend(User user, Action OnFinish, Action<string> onError)
    {
        // The local Friend row is looked up first because RemoveFriendOnline needs its User's
        // DalviRelId.
        var friend = DatabaseManager.GetFriend(LoginManager.MasterUser.Id, user.Id);

        FriendsApi.RemoveFriendOnline(friend,
                                      () =>
                                      {
                                          // Local changes happen only after the server removal
                                          // succeeds. Errors go straight to the caller's onError.
                                          SetFriendDeleted(friend);
                                          if (FriendList.Contains(user)) FriendList.Remove(user);

                                          LoginManager.DeleteUser(user);

                                          OnFinish.Invoke();
                                      },
                                      onError);
    }

    private static void SetFriendDeleted(Friend friend)
    {
        // Releases the color held by this friend, then flags the row as deleted instead of
        // removing it from the database.
        LoginManager.MasterUser.Settings.ClearUserColor(friend.User.DalviRelId);

        friend.IsDeleted = true;
        DatabaseManager.InsertOrUpdate(friend);
    }

    public static void UserChangedColor()
    {
        // Lets other code tell subscribers that a user's color assignment changed.
        OnUserChangedColor?.Invoke();
    }
}
