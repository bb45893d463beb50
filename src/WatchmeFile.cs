/*
 * Writes each shot as the ball flight manager adds it. Call Init first: it subscribes Write to
 * OnFlightAdded and keeps the weather manager so the wind can be read.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps the latest shot, with the wind it was hit in, in a file (watchme.json in the persistent
/// data folder) that an outside viewer can watch.
/// </summary>
public class WatchmeFile
{
    private const string FileName = "watchme.json";

    private WeatherManager _weatherManager;

    public void Init(CBallFlightManager ballFlightManager, WeatherManager weatherManager)
    {
        _weatherManager = weatherManager;
        ballFlightManager.OnFlightAdded += Write;
    }

    private void Write(TFlightData flight)
    {
        // Property names become JSON keys. TotalYards is carry plus roll. The wind is the current
        // setting at write time, with the direction written as its enum name, such as NORTH_EAST.
        var shot = new
        {
            ShotId = flight.esnShotId,
            Date = flight.dateOfHit,
            Club = flight.ClubInfo.ClubName,
            flight.isLefty,
            BallSpeedMph = flight.totalSpeedMPH,
            ClubSpeedMph = flight.clubSpeed,
            LaunchAngle = flight.launchAngle,
            SideAngle = flight.side,
            BackSpin = flight.backSpin,
            SideSpin = flight.sideSpin,
            CarryYards = flight.carry,
            RollYards = flight.roll,
            TotalYards = flight.carry + flight.roll,
            OfflineYards = flight.offline,
            HeightYards = flight.maxHeight,
            FlightTime = flight.travelTime,
            WindDirection = _weatherManager.Direction.ToString(),
            WindSpeedMph = _weatherManager.WindSpeedMph
        };
        // Makes the folder if it is missing. WriteAllText then replaces the whole file, so only
        // the latest shot remains.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, FileName), JsonConvert.SerializeObject(shot, Formatting.Indented));
    }
}
