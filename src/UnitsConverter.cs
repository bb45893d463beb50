using System;

/// <summary>
/// The game keeps distances in yards and speeds in mph. This converts them for display: metres
/// and km/h when the signed-in user has metric distances enabled, yards and mph otherwise
/// (including when nobody is signed in).
/// </summary>
public class UnitsConverter
{
    private const float YardsToMeters = 0.9144f;
    private const float MilesToKilometers = 1.609344f;

    private static UnitsConverter _instance;

    public static UnitsConverter Instance => _instance ?? (_instance = new UnitsConverter());

    public static string CurrentDistanceUnitsShort => Instance.IsMetricsEnabled ? "m" : "yds";

    public static string CurrentDistanceUnitsLong => Instance.IsMetricsEnabled ? "meters" : "yards";

    public static string CurrentSpeedUnits => Instance.IsKPHEnabled ? "km/h" : "mph";

    /// <summary>
    /// Raised when a change of signed-in user switches between metric and imperial units.
    /// </summary>
    public event Action OnUnitsChanged;

    private bool _wasMetricsEnabled;

    public bool IsMetricsEnabled => LoginManager.IsUserLoggedIn && LoginManager.CurrentUserData.Settings.IsMetricDistancesEnabled;

    /// <summary>
    /// Speeds follow the distance setting; there is no separate speed setting.
    /// </summary>
    public bool IsKPHEnabled => IsMetricsEnabled;

    private UnitsConverter()
    {
        _wasMetricsEnabled = IsMetricsEnabled;
        LoginManager.OnCurrentUserChanged += OnCurrentUserChanged;
    }

    /// <summary>
    /// Yards to the current distance units, e.g. 100 gives 91.44 when metric.
    /// </summary>
    public float GetDistance(float yards)
    {
        return IsMetricsEnabled ? yards * YardsToMeters : yards;
    }

    /// <summary>
    /// Mph to the current speed units, e.g. 100 gives 160.9344 when metric.
    /// </summary>
    public float GetSpeed(float mph)
    {
        return IsKPHEnabled ? mph * MilesToKilometers : mph;
    }

    /// <summary>
    /// Always converts, whatever the setting: 91.44 m gives 100 yards.
    /// </summary>
    public float ConvertToYards(float meters)
    {
        return meters / YardsToMeters;
    }

    /// <summary>
    /// Always converts, whatever the setting: 100 yards give 91.44 m.
    /// </summary>
    public float ConvertToMeters(float yards)
    {
        return yards * YardsToMeters;
    }

    public string GetUnits(string locKey)
    {
        return LocalizationManager.GetLocalizedString(locKey);
    }

    private void OnCurrentUserChanged()
    {
        var isMetricsEnabled = IsMetricsEnabled;
        if (isMetricsEnabled == _wasMetricsEnabled)
        {
            return;
        }

        _wasMetricsEnabled = isMetricsEnabled;
        OnUnitsChanged?.Invoke();
    }
}
