using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The app's version: ShortVersion is major.minor, Version adds the build number from the cloud
/// build manifest in Resources, or 0 when there is none.
/// </summary>
public static class SoftwareVersion
{
    private const string AppShortVersion = "1.0";
    private const string ManifestResource = "UnityCloudBuildManifest.json";

    public static string ShortVersion
    {
        get { return AppShortVersion; }
    }

    public static string Version { get; private set; } = AppShortVersion + ".0";

    public static void ReadBuildInfo()
    {
        string buildNumber = "0";
        var manifest = Resources.Load<TextAsset>(ManifestResource);
        if (manifest != null)
        {
            try
            {
                var data = JsonConvert.DeserializeObject<UnityCloudBuildManifestData>(manifest.text);
                if (!string.IsNullOrEmpty(data?.buildNumber))
                {
                    buildNumber = data.buildNumber;
                }
            }
            catch (JsonException e)
            {
                AppLog.LogException(e);
            }
        }

        Version = ShortVersion + "." + buildNumber;
    }
}
