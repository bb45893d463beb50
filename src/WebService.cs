using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MelriTix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Utilities;

/// <summary>
/// Sends the game's requests to its web server over HTTP: POST {server}/{service}/{request} with
/// the arguments as form fields. The server answers JSON {"status", "code", "message", "data"}.
/// The server is the URL in the setting GAME_SERVER_URL (default http://127.0.0.1:5080). Every
/// answer reaches its callback on the main thread, on a later frame.
/// </summary>
public static class WebService
{
    private const string ServerUrlSetting = "GAME_SERVER_URL";
    private const string DefaultServerUrl = "http://127.0.0.1:5080";

    private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    private static CancellationTokenSource _cancellation = new CancellationTokenSource();

    /// <summary>
    /// Raised with IsNewServer when the server in use is set again (Reset).
    /// </summary>
    public static event Action<bool> OnServerUpdated;

    /// <summary>
    /// The server at the setting is the new one: it asks for the terms of use and the password
    /// policy, so the privacy policy is shown.
    /// </summary>
    public static bool IsNewServer => true;

    /// <summary>
    /// The licence server the launch-monitor SDK is to use with this game server.
    /// </summary>
    public static TELDETORServerUrlMode ServerUrl => TELDETORServerUrlMode.TELDETOR_SERVER_URL_BETA_TESTING;

    /// <summary>
    /// The server's address, without a closing slash.
    /// </summary>
    internal static string BaseUrl { get; private set; } = ReadServerUrl();

    /// <summary>
    /// Sends the request. With isGetRequest the arguments go in the query of a GET; with files,
    /// the arguments and the files go as multipart form data.
    /// </summary>
    public static void CallWebService(ServerRequest request, Dictionary<string, string> args, Action<WebServiceResponse> callback, bool isGetRequest = false, Dictionary<string, byte[]> files = null)
    {
        ServerService service = ServiceOf(request);
        string url = BaseUrl + "/" + service + "/" + request;
        CancellationToken cancellation = _cancellation.Token;
        Task<WebServiceResponse> task = Send(service, request, url, args ?? new Dictionary<string, string>(), isGetRequest, files, cancellation);
        ThreadingUtilities.StartOnMainThread(Deliver(task, callback, cancellation, Time.frameCount));
    }

    /// <summary>
    /// Drops the answers still on their way (they belonged to the user who left), reads the server
    /// setting again and tells the listeners.
    /// </summary>
    public static void Reset()
    {
        _cancellation.Cancel();
        _cancellation = new CancellationTokenSource();
        BaseUrl = ReadServerUrl();
        OnServerUpdated?.Invoke(IsNewServer);
    }

    /// <summary>
    /// Waits in a WaitUntil from the start (the player waits for such outside work before the next
    /// typed command), and at least until the frame after the call.
    /// </summary>
    private static IEnumerator Deliver(Task<WebServiceResponse> task, Action<WebServiceResponse> callback, CancellationToken cancellation, int callFrame)
    {
        yield return new WaitUntil(() => task.IsCompleted && Time.frameCount > callFrame);
        if (!cancellation.IsCancellationRequested)
        {
            callback?.Invoke(task.Result);
        }
    }

    private static async Task<WebServiceResponse> Send(ServerService service, ServerRequest request, string url, Dictionary<string, string> args, bool isGetRequest, Dictionary<string, byte[]> files, CancellationToken cancellation)
    {
        try
        {
            using (HttpRequestMessage message = await BuildMessage(url, args, isGetRequest, files))
            using (HttpResponseMessage reply = await _client.SendAsync(message, cancellation))
            {
                string text = await reply.Content.ReadAsStringAsync(cancellation);
                return Parse(service, request, text) ?? Failed(service, request, "The server answered " + (int)reply.StatusCode + " without a readable reply.");
            }
        }
        catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is InvalidOperationException || e is UriFormatException)
        {
            return Failed(service, request, "The server did not answer: " + e.Message);
        }
    }

    private static async Task<HttpRequestMessage> BuildMessage(string url, Dictionary<string, string> args, bool isGetRequest, Dictionary<string, byte[]> files)
    {
        if (files != null)
        {
            var form = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> arg in args)
            {
                form.Add(new StringContent(arg.Value ?? string.Empty), arg.Key);
            }
            foreach (KeyValuePair<string, byte[]> file in files)
            {
                form.Add(new ByteArrayContent(file.Value), file.Key, file.Key);
            }
            return new HttpRequestMessage(HttpMethod.Post, url) { Content = form };
        }
        var fields = new FormUrlEncodedContent(args);
        if (isGetRequest)
        {
            string query = await fields.ReadAsStringAsync();
            return new HttpRequestMessage(HttpMethod.Get, query.Length == 0 ? url : url + "?" + query);
        }
        return new HttpRequestMessage(HttpMethod.Post, url) { Content = fields };
    }

    /// <summary>
    /// The reply in the shape WebServiceResponse reads; null when it is not a JSON object.
    /// </summary>
    private static WebServiceResponse Parse(ServerService service, ServerRequest request, string text)
    {
        JObject reply;
        try
        {
            reply = JObject.Parse(text);
        }
        catch (JsonReaderException)
        {
            return null;
        }
        JToken data = reply["data"];
        return new WebServiceResponse(service, request, text, Text(reply["status"]), Text(reply["message"]), Text(reply["code"]),
            data != null && data.Type != JTokenType.Null);
    }

    private static string Text(JToken token)
    {
        return token == null || token.Type == JTokenType.Null ? null : token.ToString();
    }

    /// <summary>
    /// A failure written in the server's shape, with code -1 (the code the callers take for a lost
    /// connection) and an empty data object, since some callers read Data on failure too.
    /// </summary>
    private static WebServiceResponse Failed(ServerService service, ServerRequest request, string message)
    {
        var reply = new JObject
        {
            ["status"] = "error",
            ["code"] = -1,
            ["message"] = message,
            ["data"] = new JObject()
        };
        return new WebServiceResponse(service, request, reply.ToString(Formatting.None), "error", message, "-1", true);
    }

    private static ServerService ServiceOf(ServerRequest request)
    {
        switch (request)
        {
            case ServerRequest.CreateAccount:
            case ServerRequest.CheckEmailExists:
            case ServerRequest.CheckUserExists:
            case ServerRequest.RegisterDalvirel:
                return ServerService.Registration;
            case ServerRequest.GetSessionGuid:
                return ServerService.Session;
            case ServerRequest.GetUserInfo:
            case ServerRequest.UpdateUser:
            case ServerRequest.UpdateNickname:
                return ServerService.User;
            case ServerRequest.AgreePrivacyPolicy:
            case ServerRequest.ChangePassword:
                return ServerService.Authorization;
            case ServerRequest.ResetPassword:
            case ServerRequest.GetCustomerEsns:
                return ServerService.Account;
            case ServerRequest.GetUserFriends:
            case ServerRequest.AddFriend:
            case ServerRequest.RemoveFriend:
                return ServerService.Social;
            case ServerRequest.ListBags:
            case ServerRequest.UpdateBag:
                return ServerService.Equipment;
            case ServerRequest.SendLogs:
                return ServerService.Reporting;
            default:
                return ServerService.General;
        }
    }

    private static string ReadServerUrl()
    {
        string url = Environment.GetEnvironmentVariable(ServerUrlSetting);
        return (string.IsNullOrWhiteSpace(url) ? DefaultServerUrl : url.Trim()).TrimEnd('/');
    }
}
