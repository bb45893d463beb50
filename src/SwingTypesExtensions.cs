using UnityEngine;

/// <summary>
/// Display texts and colours of a swing length, as the shot-history, wedge-matrix and swing-selection views show them.
/// </summary>
public static class SwingTypesExtensions
{
    private static readonly Color32[] SwingColors =
    {
        new Color32(235, 87, 87, 255),
        new Color32(242, 153, 74, 255),
        new Color32(242, 201, 76, 255),
        new Color32(39, 174, 96, 255)
    };

    public static string GetSwingTypeString(this SwingTypes swingType)
    {
        switch (swingType)
        {
            case SwingTypes.OneQuarter:
                return "1/4";
            case SwingTypes.Half:
                return "1/2";
            case SwingTypes.ThreeQuarters:
                return "3/4";
            default:
                return "FULL";
        }
    }

    public static string GetSwingTypeFullString(this SwingTypes swingType) => swingType.GetSwingTypeString() + " SWING";

    public static Color GetSwingTypeColor(this SwingTypes swingType) => SwingColors[(int)swingType];
}
