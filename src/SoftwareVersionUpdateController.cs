/*
 * Sends the installed version, hashed serial, platform and developer key to the version request.
 * When the reply succeeds and names a higher version, it shows an update popup with both versions.
 * A failed request is only logged.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asks the game server for the latest app version and tells the user when a newer one exists.
/// </summary>
public static class SoftwareVersionUpdateController
{
    private const string DevKey = "YOUR_DEV_KEY";
    private const string UpdateHeader = "SOFTWARE UPDATE";
    private const string UpdateMessage = "Version {0} of the DalviRel software is available. You are using version {1}.";

    public static void GetAppVersion(string version, string hashedEsn)
    {
        var parameters = new Dictionary<string, string>
        {
            { RequestFields.DevKey, DevKey },
            { RequestFields.SoftwareVersion, version },
            { RequestFields.HashedEsn, hashedEsn },
            { RequestFields.Platform, Application.platform.ToString() }
        };

        WebService.CallWebService(ServerRequest.GetAppVersion, parameters, response =>
        {
            if (!response.Success)
            {
                AppLog.LogError("App version check failed: " + response.Message);
                return;
            }

            // When the version field yields null, latest is null and IsNewer returns false, so no
            // popup appears.
            string latest = response.Data["version"]?.str;
            AppLog.Log("Latest app version: " + latest);
            if (IsNewer(latest, version))
            {
                MonoSingleton<UIData>.Singleton.MenuPopupData.Show(UpdateHeader, string.Format(UpdateMessage, latest, version));
            }
        });
    }

    private static bool IsNewer(string latest, string current)
    {
        // Both strings must parse as System.Version, whose parts compare as numbers, so "1.0.12"
        // is newer than "1.0.9". An unparsable value on either side means no popup.
        return System.Version.TryParse(latest, out var latestVersion)
            && System.Version.TryParse(current, out var currentVersion)
            && latestVersion > currentVersion;
    }
}
