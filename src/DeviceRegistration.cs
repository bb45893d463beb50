/*
 * Registers a device, identified by its ESN, to the logged-in user. RegisterDalvirel stops with an
 * error if nobody is logged in. Otherwise it sends the ESN with a fixed SKU and the master user's
 * session token, and hands the response to ResponseRegisterDalvirel. That handler turns failure
 * codes into user-facing text through GetErrorMessage. On success it checks that the server's
 * customer id matches the current user before marking the user as a device owner and pushing the
 * update.
 */
using System;
using System.Collections.Generic;

public static class DeviceRegistration
{
    private const string DevKey = "YOUR_DEV_KEY";

    /// <summary>
    /// Registers the Dalvirel device to the logged-in user
    /// </summary>
    public static void RegisterDalvirel(string esn, Action onFinish, Action<string> onError)
    {
        if (!LoginManager.IsUserLoggedIn)
        {
            onError?.Invoke("Please, log in first");
            return;
        }

        // The session token is looked up by the master user's nickname.
        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            { "dev", DevKey },
            { "esn", esn },         //serial number
            { "sku", "DALVIRELACTIVATE"},
            { "session", LoginManager.GetUserToken(LoginManager.MasterUser.NickName) }
        };

        WebService.CallWebService(ServerRequest.RegisterDalvirel, parameters,
        (response) =>
        {
            ResponseRegisterDalvirel(response, onFinish, onError);
        });
    }

    private static void ResponseRegisterDalvirel(WebServiceResponse response, Action onFinish, Action<string> onError)
    {
        if (!response.Success)
        {
            onError?.Invoke(GetErrorMessage(response.Code));          
        }
        else
        {
            int customerId = 0;
            // customerId starts at 0 and is filled by reference from the "customerid" field of the
            // response.
            response.Data.GetField(ref customerId, "customerid");

            // A mismatched id is logged with both values and reported as registered to another
            // user; the user's status is left unchanged.
            if(customerId != LoginManager.CurrentUserData.Id)
            {
                AppLog.LogError($"ERROR DEVICE REGISTRATION: current customerId = {LoginManager.CurrentUserData.Id}, registered customerId = {customerId}");
                onError?.Invoke("This device is already registered to another user.");
                return;
            }

            // The status is set before LoginManager.UpdateUser so that the pushed data already
            // says DeviceOwner; onFinish runs last.
            LoginManager.CurrentUserData.SetUserStatus(Data.User.UserStatus.DeviceOwner);
            LoginManager.UpdateUser();
            onFinish?.Invoke();
        }
    }

    /// <summary>
    /// Maps server codes to messages; -1 stands for a communication failure. Any code not listed,
    /// including 0, gets the generic unknown-error text.
    /// </summary>
    private static string GetErrorMessage(int errorCode)
    {
        switch (errorCode)
        {
            case -1: // technically this isn't an actual error code but i'm forced to use a number for it
                return "Communication error has occurred.  Please check your connection and try again.";

            case 1:
                return "Application Error. Device cannot be registered with this application";

            case 1019:
                return "Device ESN does not match our records. Please try again.";

            case 1023:
                return "Application Error. Customer ID is not available for registration.";

            case 1024:
                return "This device is already registered and cannot be registered again.";

            case 1060:
                return "This device is already registered to the user logged in.";

            case 1061:
                return "This device is already registered to a different user.";

            default:
                return "Unknown error. Server response not understood.  Please try again.";
        }
    }
}
