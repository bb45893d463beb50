using UnityEngine;

/// <summary>
/// Which partner club sensor is supplying club data, and the text colour that marks a value
/// taken from a partner (partner ids as stored with the shot).
/// </summary>
public static class ClubData3pSettings
{
    private const string SkyProPartnerId = "SKYPRO";
    private const string ClubInsightsPartnerId = "CLUB INSIGHTS";

    private static readonly Color32 DefaultTextColor = new Color32(50, 50, 50, 255);
    private static readonly Color32 SkyProTextColor = new Color32(38, 125, 250, 255);
    private static readonly Color32 ClubInsightsTextColor = new Color32(255, 164, 0, 255);

    public static bool IsSkyProActive { get; set; }

    public static bool IsIgorsActive { get; set; }

    /// <summary>
    /// Unknown or missing partners give the normal text colour.
    /// </summary>
    public static Color32 GetTextColorByPartnerId(string partnerId)
    {
        switch (partnerId)
        {
            case SkyProPartnerId:
                return SkyProTextColor;
            case ClubInsightsPartnerId:
                return ClubInsightsTextColor;
            default:
                return DefaultTextColor;
        }
    }
}
