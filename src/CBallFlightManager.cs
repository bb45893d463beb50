using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the session's flights: shapes each new shot's flight (wind, roll on the ground it lands
/// on, trajectory), stores it, and deletes shots again. In the menu scene it only generates
/// trajectories for history shots.
/// </summary>
public class CBallFlightManager : MonoBehaviour
{
    /// <summary>
    /// The tee in world metres. Downrange is +z and right is +x, so a shot's positions in yards are
    /// the world x and z times 1.09361 (see BallService.GetRelativeBallPos).
    /// </summary>
    internal static readonly Vector3 TeePosition = new Vector3(118.5399f, 0f, 0f);

    private const float MetresPerYard = 0.9144f;
    private const float FeetPerYard = 3f;
    private const float Gravity = 9.81f;
    private const int FlightPointsCount = 60;
    private const int RollPointsCount = 20;
    /// <summary>
    /// The ball starts rolling at this speed (m/s) and slows evenly to a stop.
    /// </summary>
    private const float RollStartSpeed = 8f;
    /// <summary>
    /// Share of the carry a ball rolls on fairway grass when it lands flat and without backspin;
    /// a green holds the ball three times better.
    /// </summary>
    private const float FairwayRollShare = 0.15f;
    private const float GreenRollShare = 0.05f;
    /// <summary>
    /// Backspin at which a ball stops dead.
    /// </summary>
    private const float StopSpinRpm = 12000f;

    private NumericDisplays _numericDisplays;
    private ReplayDeleteView _replayDeleteView;
    private FlightsModel _flightsModel;
    private BallService _ballService;
    private GrassModel _grassModel;
    private GrassService _grassService;
    private WeatherManager _weatherManager;
    private int _lastShotId;

    /// <summary>
    /// Raised with each new shot once it is stored.
    /// </summary>
    internal event Action<TFlightData> OnFlightAdded;

    public void Init(NumericDisplays numericDisplays, ReplayDeleteView replayDeleteView, FlightsModel flightsModel, BallService ballService, ClubDataView clubDataView, ShotHistoryTableView shotHistoryTableView, GrassModel grassModel, GrassService grassService, WeatherManager weatherManager)
    {
        _numericDisplays = numericDisplays;
        _replayDeleteView = replayDeleteView;
        _flightsModel = flightsModel;
        _ballService = ballService;
        _weatherManager = weatherManager;
        clubDataView.DeleteFlightCallback = DeleteShot;
        shotHistoryTableView.OnShotDeleted = DeleteShot;
        Init(grassModel, grassService);
    }

    public void Init(GrassModel grassModel, GrassService grassService)
    {
        _grassModel = grassModel;
        _grassService = grassService;
    }

    /// <summary>
    /// Removes a flight from the session: its ball, its stored shot (flagged deleted) and the
    /// flight itself, whose listeners are told.
    /// </summary>
    public void DeleteFlight(TFlightData flight)
    {
        if (flight == null)
        {
            return;
        }

        if (flight.ballTransform != null)
        {
            var ball = flight.ballTransform.GetComponent<CBall>();
            _ballService.RemovePrevBall(ball);
            Destroy(flight.ballTransform.gameObject);
        }

        SessionAndActivityManager.Instance.DeleteShot(flight);
        _flightsModel.RemoveFlight(flight);
    }

    /// <summary>
    /// The player's delete: the flight goes, and the replay and delete buttons with it.
    /// </summary>
    public void DeleteShot(TFlightData flight)
    {
        DeleteFlight(flight);
        _replayDeleteView.SetButtonsVisiblity(false, false);
    }

    /// <summary>
    /// Deletes up to count of the latest flights, newest first.
    /// </summary>
    public void DeleteCountOfShots(int count)
    {
        for (int i = 0; i < count && _flightsModel.RecentFlights.Count > 0; i++)
        {
            DeleteFlight(_flightsModel.GetMostRecentFlight());
        }
    }

    /// <summary>
    /// A plain trajectory from the shot's numbers, in world metres from the tee: the flight rises
    /// as a parabola to the shot's apex and lands at its carry, bending from its start direction
    /// (side angle) to its offline at landing; then the ball rolls on straight for its roll,
    /// slowing evenly. Point times run from 0. The landing point becomes the shot's carryPoint.
    /// </summary>
    public List<TFlightPoint> GenerateMissingTrajectory(TFlightData data)
    {
        float carry = data.carry * MetresPerYard;
        float offline = data.offline * MetresPerYard;
        float apex = data.maxHeight > 0f ? data.maxHeight * MetresPerYard : VacuumApex(carry, data.launchAngle);
        float flightTime = data.travelTime > 0f ? data.travelTime : (apex > 0f ? 2f * Mathf.Sqrt(2f * apex / Gravity) : 1f);
        float startSide = carry * Mathf.Tan(data.side * Mathf.Deg2Rad);
        float bend = offline - startSide;

        var points = new List<TFlightPoint>();
        for (int i = 0; i <= FlightPointsCount; i++)
        {
            float u = (float)i / FlightPointsCount;
            var location = TeePosition + new Vector3(startSide * u + bend * u * u, 4f * apex * u * (1f - u), carry * u);
            points.Add(new TFlightPoint { location = location, time = flightTime * u });
        }
        data.carryPoint = points[FlightPointsCount];

        var heading = new Vector3(startSide + 2f * bend, 0f, carry);
        heading = heading.magnitude > 0f ? heading.normalized : Vector3.forward;
        float roll = data.roll * MetresPerYard;
        float rollTime = Mathf.Max(2f * roll / RollStartSpeed, 0.1f);
        for (int i = 1; i <= RollPointsCount; i++)
        {
            float s = (float)i / RollPointsCount;
            float rolled = roll * (1f - (1f - s) * (1f - s));
            points.Add(new TFlightPoint { location = data.carryPoint.location + heading * rolled, time = flightTime + rollTime * s });
        }
        return points;
    }

    /// <summary>
    /// Shapes and stores a shot that was just hit: wind, the ground where it lands and its roll,
    /// its trajectory and an id (the stored shot's; shots that are not stored, as a guest's, get
    /// the next one after the session's highest).
    /// </summary>
    internal void AddFlight(TFlightData flight)
    {
        _weatherManager.ApplyWind(flight);

        // The grass service takes the landing spot in feet from the tee: downrange, then sideways.
        var grass = _grassService.getGrassType(flight.carry * FeetPerYard, flight.offline * FeetPerYard);
        if (_grassModel.CurrentGrassType == GrassModel.GrassType.GRASS_TYPE_GREEN)
        {
            grass = GrassModel.GrassType.GRASS_TYPE_GREEN;
        }
        flight.courseConditionId = (int)grass;
        if (flight.descentAngle <= 0f && flight.carry > 0f)
        {
            float apex = flight.maxHeight > 0f ? flight.maxHeight : VacuumApex(flight.carry, flight.launchAngle);
            flight.descentAngle = (float)Math.Atan(4f * apex / flight.carry) * Mathf.Rad2Deg;
        }
        float rollShare = grass == GrassModel.GrassType.GRASS_TYPE_GREEN ? GreenRollShare : FairwayRollShare;
        flight.roll = flight.carry * rollShare * Mathf.Clamp01(1f - flight.descentAngle / 90f) * Mathf.Clamp01(1f - flight.backSpin / StopSpinRpm);
        flight.trajectory = GenerateMissingTrajectory(flight);

        flight.esnShotId = 0;
        SessionAndActivityManager.Instance.AddShot(flight);
        flight.esnShotId = flight.esnShotId > 0 ? flight.esnShotId : _lastShotId + 1;
        _lastShotId = Math.Max(_lastShotId, flight.esnShotId);

        _flightsModel.AddFlight(flight);
        _numericDisplays.ShowNewFlight();
        OnFlightAdded?.Invoke(flight);
    }

    /// <summary>
    /// Apex of a drag-free flight of that range and launch angle: range * tan(angle) / 4.
    /// </summary>
    private static float VacuumApex(float range, float launchAngle)
    {
        return Mathf.Max(0f, range * Mathf.Tan(launchAngle * Mathf.Deg2Rad) / 4f);
    }
}
