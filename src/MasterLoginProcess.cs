/*
 * Runs the login flow for the master user on top of UserLoginProcess. It reports itself as master,
 * loads the customer's ESNs after sign-in, and decides whether the session token is kept for auto
 * login. A successful ESN reply is stored in the application data and added to the security
 * wrapper's cache, and then the user is saved through LoginManager. A failed reply instead ends
 * authentication with a Fail callback carrying GetCustomerEsnsError.
 */
using System;
using System.Collections.Generic;
using Security;
using static Controllers;
using Data;
using Newtonsoft.Json;
using System.Linq;


public class MasterLoginProcess : UserLoginProcess
{
    protected override bool IsMaster()
    {
        return true;
    }

    protected override void GetUserESNs()
    {
        GetUserESNs(User.Id);
    }

    private void GetUserESNs(int customerId)
    {
        var postData = new Dictionary<string, string>
        {
            {"dev", "YOUR-DEV-KEY"},
            {"session", Token},
        };

        WebService.CallWebService(ServerRequest.GetCustomerEsns, postData, ResponseGetCustomerEsns);
    }

    private void ResponseGetCustomerEsns(WebServiceResponse response)
    {
        if (!response.Success)
        {
            AppLog.LogError("ERROR: " + response.Message);
            _actionCallback(new AuthenticateCallback(AuthenticateCallback.CallbackType.Fail,
                                                     this,
                                                     new AuthenticateCallbackError(AuthErrorCode.GetCustomerEsnsError,
                                                                                   response.Message)));
            return;
        }

        // Reads index 1 of each row under data.DATA as a string and trims surrounding double
        // quotes, so a value wrapped in quotes is kept without them.
        var esns = response.Data["data"]["DATA"].list.Select((e) =>
                                                              {
                                                                  return e[1].str.Trim(new[]
                                                                                       {
                                                                                           '\"'
                                                                                       });
                                                              }).ToList();

        Controllers.ApplicationDataManager.SetPreviousUsedESNList(esns);

        foreach (var esn in esns)
        {
            // Every ESN is added to the security cache before the user is updated.
            SecurityWrapperService.Instance.AddEsnToCache(esn);
        }

        LoginManager.UpdateUser(User);
    }

    protected override void RememberUser()
    {
        if (_rememberUser)
        {
            // An empty Token keeps the token already on the user rather than wiping it.
            User.SessionToken = string.IsNullOrEmpty(Token) ? User.SessionToken : Token;

            LoginManager.EnableAutoLogin("", User.NickName);
        }
        else
        {
            // When the user is not remembered, the stored token is cleared and auto login is
            // turned off.
            User.SessionToken = string.Empty;
            LoginManager.DisableAutoLogin();
        }
    }
}
