using System.Globalization;
using UnityEngine;

/// <summary>
/// The range's wind, set in the game settings. It blows towards its direction (degrees counter-
/// clockwise from east, north being downrange) and pushes each new shot: a tailwind carries it
/// further, a crosswind drifts it sideways over its flight.
/// </summary>
public class WeatherManager : MonoBehaviour
{
    public enum WindDirection
    {
        NONE,
        RANDOM,
        NORTH,
        NORTH_EAST,
        EAST,
        SOUTH_EAST,
        SOUTH,
        SOUTH_WEST,
        WEST,
        NORTH_WEST
    }

    /// <summary>
    /// Carry gained per mph of tailwind, as a share of the carry.
    /// </summary>
    private const float CarrySharePerMph = 0.01f;
    private const float MetresPerSecondPerMph = 0.44704f;
    private const float YardsPerMetre = 1.09361f;

    [SerializeField]
    private GameObject _weatherUi;

    internal WindDirection Direction { get; set; }

    internal float WindSpeedMph { get; set; }

    public void Init(CBallFlightManager ballFlightManager)
    {
        Direction = WindDirection.NONE;
        WindSpeedMph = 0f;
    }

    public void ShowUI(bool show)
    {
        _weatherUi.SetActive(show);
    }

    /// <summary>
    /// The crosswind drift grows with flight time: half the wind speed over the whole flight.
    /// </summary>
    internal void ApplyWind(TFlightData flight)
    {
        if (Direction == WindDirection.NONE || WindSpeedMph <= 0f)
        {
            return;
        }

        int degrees = Direction.GetDegrees();
        float radians = degrees * Mathf.Deg2Rad;
        float tailwind = WindSpeedMph * Mathf.Sin(radians);
        float crosswind = WindSpeedMph * Mathf.Cos(radians);
        flight.carry *= 1f + CarrySharePerMph * tailwind;
        flight.offline += crosswind * MetresPerSecondPerMph * flight.travelTime * 0.5f * YardsPerMetre;

        var json = new JSONObject();
        json.AddField("WindDirection", degrees.ToString(CultureInfo.InvariantCulture));
        json.AddField("WindSpeed", WindSpeedMph.ToString(CultureInfo.InvariantCulture));
        flight.weatherDataJson = json.ToString();
    }
}
