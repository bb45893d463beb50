using System;
using System.Net.Http;
using UnityEngine;

/// <summary>
/// Online means the game server at the setting GAME_SERVER_URL (default http://127.0.0.1:5080)
/// answers at all; any HTTP status counts. Nothing else is contacted.
/// </summary>
public class NetworkInternetVerification
{
    public enum NET_STATES
    {
        VERIFIED_ONLINE,
        VERIFIED_OFFLINE
    }

    private const string DefaultServerUrl = "http://127.0.0.1:5080";

    public static readonly NetworkInternetVerification instance = new NetworkInternetVerification();

    private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

    /// <summary>
    /// Blocks until the server answers or the 3 s timeout passes.
    /// </summary>
    public NET_STATES VerifyInternetAvailability()
    {
        // Without any network route there is no point asking the server.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return NET_STATES.VERIFIED_OFFLINE;
        }

        try
        {
            using (_client.GetAsync(ServerUrl(), HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
            {
                return NET_STATES.VERIFIED_ONLINE;
            }
        }
        catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is UriFormatException || e is InvalidOperationException)
        {
            return NET_STATES.VERIFIED_OFFLINE;
        }
    }

    private static string ServerUrl()
    {
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        return string.IsNullOrWhiteSpace(url) ? DefaultServerUrl : url;
    }
}
