/*
 * Wraps three friend calls to the web service: fetching the master user's friends, adding a friend
 * and removing one. Each request carries the master user's session token from LoginManager. Each
 * reports failure through onError, with the server message prefixed by "ERROR: ". GetFriendsOnline
 * builds User objects from the reply, reusing local ids for users already known by their
 * dalvirel-id and assigning fresh ids to the rest, but it saves nothing itself.
 */
using System;
using System.Collections.Generic;
using Data;

public static class FriendsApi
{
    /// <summary>
    /// Call the API to get the friend list
    /// </summary>
    public static void GetFriendsOnline(Action<List<User>> onFinish, Action<string> onError)
    {
        var postData = new Dictionary<string, string>
        {
            {"session", LoginManager.GetUserToken(LoginManager.MasterUser.NickName)},
            {"dev", "YOUR-DEV-KEY"},
        };

        WebService.CallWebService(ServerRequest.GetUserFriends, postData,
            (response) =>
            {
                if (!response.Success)
                {
                    var errorMessage = "ERROR: " + response.Message;
                    onError?.Invoke(errorMessage);
                    return;
                }
                
                var friendsList = new List<User>();
                
                // The first free User id is read once and then incremented locally, so new users
                // in one reply get consecutive ids. If the call returns 7, two unknown friends
                // become 7 and 8, while a known friend keeps its stored id.
                var nextId = DatabaseManager.GetAvailableId<User>();
                // A reply without a friends field yields an empty list, which is still passed to
                // onFinish.
                if (response.Data.HasField("friends"))
                {
                    foreach (var friendJson in response.Data.GetField("friends").list)
                    {
                        var dalvirelId = string.Empty;
                        // The dalvirel-id is read from inside partner-keys. Entries without it
                        // keep an empty id and are skipped.
                        if (friendJson.HasField("partner-keys"))
                        {
                            var friendKeys = friendJson.GetField("partner-keys");
                            
                            if (friendKeys.HasField("dalvirel-id"))
                                friendKeys.GetField(ref dalvirelId, "dalvirel-id");                            
                        }

                        if (!string.IsNullOrEmpty(dalvirelId))
                        {
                            int friendId;
                            // Known users keep their database id, so a later InsertOrUpdate
                            // addresses the same record.
                            var existingUser = DatabaseManager.GetUserLoginDataByDalvirelId(dalvirelId);
                            if (existingUser == null)
                                friendId = nextId++;
                            else
                                friendId = existingUser.Id;

                            // Only fields present in the JSON are copied. Absent ones keep
                            // whatever the instance from DataEntry.GetInstance already holds.
                            var friend = DataEntry.GetInstance<User>(friendId);
                            friend.DalviRelId = dalvirelId;
                            
                            var friendEmail = string.Empty;
                            if (friendJson.HasField("email"))
                            {
                                friendJson.GetField(ref friendEmail, "email");
                                friend.Email = friendEmail;
                            }
                            
                            var nick = string.Empty;
                            if (friendJson.HasField("username"))
                            {
                                friendJson.GetField(ref nick, "username");
                                friend.UserName = nick;
                            }
                            
                            var firstName = string.Empty;
                            if (friendJson.HasField("firstName"))
                            {
                                friendJson.GetField(ref firstName, "firstName");
                                friend.FirstName = firstName;
                            }
                            
                            var lastName = string.Empty;
                            if (friendJson.HasField("lastName"))
                            {
                                friendJson.GetField(ref lastName, "lastName");
                                friend.LastName = lastName;
                            }
                            
                            // The server's nickname field fills NickName, while its username field
                            // fills UserName.
                            var alias = string.Empty;
                            if (friendJson.HasField("nickname"))
                            {
                                friendJson.GetField(ref alias, "nickname");
                                friend.NickName = alias;
                            }

                            friendsList.Add(friend);
                        }
                    }
                }
                onFinish.Invoke(friendsList);
            });
    }
    
    public static void AddFriendOnline(Friend friend, Action onFinish, Action<string> onError)
    {
        // The friend's token is looked up by the friend's nickname, which FriendManager obtains by
        // authenticating the friend before calling here.
        var postData = new Dictionary<string, string>
        {
            {"friendsessionid", LoginManager.GetUserToken(friend.User.NickName)},
            {"session", LoginManager.GetUserToken(LoginManager.MasterUser.NickName)},
            {"dev", "YOUR-DEV-KEY"},
        };

        WebService.CallWebService(ServerRequest.AddFriend, postData,
            (response) =>
            {
                if (!response.Success)
                {
                    var errorMessage = "ERROR: " + response.Message;
                    onError?.Invoke(errorMessage);
                    return;
                }
            
                onFinish?.Invoke();
            });
    }
    
    public static void RemoveFriendOnline(Friend friend, Action onFinish, Action<string> onError)
    {
        // Removal identifies the friend by DalviRelId rather than by a session token.
        var postData = new Dictionary<string, string>
        {
            {"dalvirel-id", friend.User.DalviRelId},
            {"session", LoginManager.GetUserToken(LoginManager.MasterUser.NickName)},
            {"dev", "YOUR-DEV-KEY"},
        };

        WebService.CallWebService(ServerRequest.RemoveFriend, postData,
            (response) =>
            {
                if (!response.Success)
                {
                    var errorMessage = "ERROR: " + response.Message;
                    onError?.Invoke(errorMessage);
                    return;
                }
            
                onFinish?.Invoke();
            });
    }
}
