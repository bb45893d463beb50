/*
 * Wraps the account web service calls. Each public method builds a string dictionary of request
 * parameters that includes DevKey and passes it to WebService.CallWebService with a ServerRequest
 * value. A callback then turns the response into onFinish or onError. CreateAccount hashes the
 * password through HashValueManager before sending it, and reports back the username and the
 * session token from the response. UpdateUser takes no caller callbacks; it calls itself again
 * with a different action when the server message says the record already exists or does not
 * exist.
 */
using System;
using System.Collections.Generic;

public static class AccountApi
{
    private const string DevKey = "YOUR_DEV_KEY";

    public static void CreateAccount(Dictionary<string, string> parameters, Action<CreateAccountResponse> onFinish, Action<string> onError)
    {
        // Only the hashed password is sent, under "hashed_pw". The keys password, username, email,
        // gender, firstname, lastname, dexterity and nickname are read with the indexer, so a
        // missing one throws KeyNotFoundException before any request is made.
        string keyHashed = HashValueManager.CreateHashValue(parameters["password"]);
        // The username is kept in a local so the response lambda can return it in
        // CreateAccountResponse once the asynchronous call completes.
        string username = parameters["username"];
        Dictionary<string, string> apiParameters = new Dictionary<string, string>() {
            { "username", parameters["username"] },
            { "hashed_pw", keyHashed },
            { "email", parameters["email"] },
            { "gender", parameters["gender"] },
            { "firstname", parameters["firstname"] },
            { "lastname", parameters["lastname"] },
            { "dev", DevKey },
            { "dexterity", parameters["dexterity"] },
            { "nickname", parameters["nickname"] }
        };

        // Country, phone number and lead source are optional; when a key is absent it is left out
        // of the request entirely.
        if (parameters.ContainsKey("country"))
        {
            apiParameters.Add("country", parameters["country"]);
        }
        if (parameters.ContainsKey("phone_number"))
        {
            apiParameters.Add("phone_number", parameters["phone_number"]);
        }
        if (parameters.ContainsKey("lead_source"))
        {
            apiParameters.Add("lead_source", parameters["lead_source"]);
        }

        // If any shipping key is present, all five are sent, and each missing one becomes a single
        // space. For example, if only shipping_city is "Austin", then address1, address2, state
        // and postal code are each sent as " ".
        if (parameters.ContainsKey("shipping_address1") ||
            parameters.ContainsKey("shipping_address2") ||
            parameters.ContainsKey("shipping_city") ||
            parameters.ContainsKey("shipping_state") ||
            parameters.ContainsKey("shipping_postal_code"))
        {
            apiParameters.Add("shipping_address1", parameters.ContainsKey("shipping_address1") ? parameters["shipping_address1"] : " ");
            apiParameters.Add("shipping_address2", parameters.ContainsKey("shipping_address2") ? parameters["shipping_address2"] : " ");
            apiParameters.Add("shipping_city", parameters.ContainsKey("shipping_city") ? parameters["shipping_city"] : " ");
            apiParameters.Add("shipping_state", parameters.ContainsKey("shipping_state") ? parameters["shipping_state"] : " ");
            apiParameters.Add("shipping_postal_code", parameters.ContainsKey("shipping_postal_code") ? parameters["shipping_postal_code"] : " ");
        }

        WebService.CallWebService(ServerRequest.CreateAccount, apiParameters,
            (response) =>
            {
                if (response.Success)
                {
                    // A successful response without a session token is treated as a failure. It is
                    // logged and passed to onError, so onFinish only ever receives a non-empty
                    // token.
                    string token = response.Data["session-guid"].str;
                    if (string.IsNullOrEmpty(token))
                    {
                        string message = "ERROR: Unknown error - Account was not created";
                        AppLog.LogError(message);
                        onError?.Invoke(message);
                        return;
                    }
                    
                    onFinish?.Invoke(new CreateAccountResponse() { Username = username, Token = token });
                }
                else
                {
                    onError?.Invoke(response.Message);
                }
            });
    }

    /// <summary>
    /// Only the success flag is read from the response; no data comes back to the caller.
    /// </summary>
    public static void ResetPassword(string username, Action onFinish, Action<string> onError)
    {
        WebService.CallWebService(ServerRequest.ResetPassword, new Dictionary<string, string>() {
            {"username",username },
            {"dev",DevKey },
        },
            (response) =>
            {
                if (response.Success)
                {
                    onFinish?.Invoke();
                }
                else
                {
                    onError?.Invoke(response.Message);
                }
            });
    }

    public static void UpdateUser(Data.User user, string action, string token)
    {
        // The action is written onto the caller's User object before serialization, so the object
        // keeps the last action that was sent.
        user.Action = action;
        JSONObject json = new JSONObject();
        json.AddField("data", Data.User.SerializeToJson(user));
        WebService.CallWebService(ServerRequest.UpdateUser, new Dictionary<string, string>()
        {
            {"session",token },
            {"dev",DevKey },
            {"data",json.ToString() },
            {"status",user.Status.ToString() },

        },
        (response) =>
        {
            // The outcome is judged by substrings of the message. If the message contains "already
            // exist", the same user is resent with action "update"; if it contains "does not
            // exist", it is resent with "add". Code 3001, an empty message or any other message
            // ends the call with no notice. For example, sending "add" for an existing user gets
            // "already exist" back, and the user is resent as "update".
            if (response.Code == 3001 || string.IsNullOrEmpty(response.Message))
                return;

            if (response.Message.Contains("already exist"))
                UpdateUser(user, "update", token);
            else if (response.Message.Contains("does not exist"))
                UpdateUser(user, "add", token);
        });
    }

    /// <summary>
    /// The password hash is taken as given and is not hashed here. The platform name and short
    /// version are sent with the new nickname.
    /// </summary>
    public static void UpdateNickName(string newNickName, string token, string hashedPassword, Action onFinish, Action<string> onError)
    {
        WebService.CallWebService(ServerRequest.UpdateNickname, new Dictionary<string, string>()
        {
            {"session",token },
            {"dev",DevKey },
            {"new_nickname",newNickName },
            {"platform", UnityEngine.Application.platform.ToString() },
            {"v", SoftwareVersion.ShortVersion},
            {"hashedpw", hashedPassword}
        },
        (response) =>
        {
            if (!response.Success)
            {
                string msg = string.Empty;
                // Code 1136 is replaced by the localized name-taken text; any other failure passes
                // the server's message through.
                if (response.Code == 1136)
                {
                    string localizedMsg1 = LocalizationManager.GetLocalizedString("MAccounts_NameAlreadyTaken");
                    msg = localizedMsg1;
                }
                else
                {
                    msg = response.Message;
                }
                onError?.Invoke(msg);
            }
            else
            {
                onFinish?.Invoke();
            }
        });
    }

    /// <summary>
    /// Holds the username from the request and the session token from the server.
    /// </summary>
    public class CreateAccountResponse
    {
        public string Username;
        public string Token;
    }
}
