using System;
using Security;
using UnityEngine;

/// <summary>
/// The ball on the tee and its flight: takes each shot the launch monitor reports, completes its
/// data, has it stored and flies the ball, then reports landing and completion; also replays a
/// recorded flight. Shots are refused while locked, during a replay, or when no ball waits on the
/// tee.
/// </summary>
public class CSimulationManager : MonoBehaviour
{
    private const float YardsPerMetre = 1.09361f;

    public bool isSimulationComplete;
    public bool ballLaunched;
    public bool ballHasLanded;

    private ClubModel _clubModel;
    private GameSettings _gameSettings;
    private CBallFlightManager _ballFlightManager;
    private ClubService _clubService;
    private GameModel _gameModel;
    private SimulationModel _simulationModel;
    private CBall _currentBall;
    private bool _tracerHasColor;

    public bool IsLocked { get; set; }

    internal CBall CurrentBall => _currentBall;

    public void Init(FlightsModel flightsModel, ClubModel clubModel, GameSettings gameSettings, CBallFlightManager ballFlightManager, ClubService clubService, GameModel gameModel, SimulationModel simulationModel, GrassModel grassModel, WeatherManager weatherManager, GolfFieldService golfFieldService, GameUIHolder gameUiHolder)
    {
        _clubModel = clubModel;
        _gameSettings = gameSettings;
        _ballFlightManager = ballFlightManager;
        _clubService = clubService;
        _gameModel = gameModel;
        _simulationModel = simulationModel;
    }

    /// <summary>
    /// With colour on, each shot's tracer takes its club's colour.
    /// </summary>
    public void SetBallTracerHasColor(bool hasColor)
    {
        _tracerHasColor = hasColor;
    }

    /// <summary>
    /// Puts a new ball on the tee; it becomes the ball the next shot flies.
    /// </summary>
    public CBall GetNewBall()
    {
        ClearFlight();
        _currentBall = new GameObject("Prop_Ball").AddComponent<CBall>();
        _currentBall.transform.position = CBallFlightManager.TeePosition;
        return _currentBall;
    }

    public void DestroyBall(CBall ball)
    {
        if (ball != null)
        {
            Destroy(ball.gameObject);
        }
    }

    /// <summary>
    /// Distance over the ground (height ignored) between two world points, in yards.
    /// </summary>
    public float CalculateDistanceYards(Vector3 from, Vector3 to)
    {
        return new Vector2(to.x - from.x, to.z - from.z).magnitude * YardsPerMetre;
    }

    /// <summary>
    /// Flies the ball on the tee along a recorded flight; nothing new is stored.
    /// </summary>
    public void ReplayShot(TFlightData data)
    {
        ClearFlight();
        Launch(data);
    }

    /// <summary>
    /// Ready for the next turn: the flown ball stays where it lies but is no longer the one on
    /// the tee, so no shot is taken until a new ball is put there.
    /// </summary>
    public void ResetScene()
    {
        ClearFlight();
        _currentBall = null;
    }

    private void ClearFlight()
    {
        ballLaunched = false;
        ballHasLanded = false;
        isSimulationComplete = false;
        _simulationModel.CurrentFlight = null;
    }

    /// <summary>
    /// A shot reported by the launch monitor. It gets the current club, handedness and time, the
    /// spin and smash values the monitor left out, and is then stored and flown.
    /// </summary>
    internal bool TakeShot(TFlightData shot)
    {
        if (IsLocked || _currentBall == null || ballLaunched || _gameModel.IsReplay)
        {
            return false;
        }

        shot.ClubInfo = _clubModel.CurrentClub;
        shot.isLefty = _gameSettings.IsHandnessLefty;
        shot.dateOfHit = DateTime.Now;
        shot.ballTransform = _currentBall.transform;
        shot.isValid = true;
        if (shot.totalSpin <= 0f)
        {
            shot.totalSpin = Mathf.Sqrt(shot.backSpin * shot.backSpin + shot.sideSpin * shot.sideSpin);
        }
        if (shot.spinAxis == 0f && shot.totalSpin > 0f)
        {
            shot.spinAxis = (float)Math.Atan2(shot.sideSpin, shot.backSpin) * Mathf.Rad2Deg;
        }
        if (shot.smashFactor <= 0f && shot.clubSpeed > 0f)
        {
            shot.smashFactor = shot.totalSpeedMPH / shot.clubSpeed;
        }

        _ballFlightManager.AddFlight(shot);
        if (_tracerHasColor)
        {
            _currentBall.SetNewTracerMaterial(Controllers.ApplicationDataManager.GetTracerMaterialByIndex(_clubService.GetClubColorIndex(shot.ClubInfo)));
        }
        Launch(shot);
        return true;
    }

    private void Launch(TFlightData flight)
    {
        var points = flight.trajectory ?? _ballFlightManager.GenerateMissingTrajectory(flight);
        _simulationModel.CurrentFlight = flight;
        _currentBall.Launch(points, Mathf.Max(0, points.IndexOf(flight.carryPoint)));
        ballLaunched = true;
    }

    private void OnEnable()
    {
        SecurityWrapperService.ShotReported += OnDeviceShot;
    }

    private void OnDisable()
    {
        SecurityWrapperService.ShotReported -= OnDeviceShot;
    }

    /// <summary>
    /// The launch monitor measured a hit: it becomes the shot on the tee.
    /// </summary>
    private void OnDeviceShot(DeviceShot shot)
    {
        TakeShot(new TFlightData
        {
            totalSpeedMPH = shot.ballSpeed,
            launchAngle = shot.launchAngle,
            horizontalAngle = shot.sideAngle,
            side = shot.sideAngle,
            backSpin = shot.backSpin,
            sideSpin = shot.sideSpin,
            carry = shot.carry,
            offline = shot.offline,
            maxHeight = shot.height,
            travelTime = shot.flightTime,
            clubSpeed = shot.clubSpeed,
            attackAngle = shot.attackAngle,
            dynamicLoft = shot.dynamicLoft,
            faceAngle = shot.faceAngle,
            swingPath = shot.swingPath,
            clubSpeedConfidence = shot.clubSpeed > 0f ? 1f : 0f
        });
    }

    private void Update()
    {
        if (!ballLaunched || isSimulationComplete || _currentBall == null)
        {
            return;
        }

        ballHasLanded = _currentBall.hasBallLanded;
        if (_currentBall.IsAtRest)
        {
            isSimulationComplete = true;
            _simulationModel.CurrentFlight.IsFlightDataComplete = true;
        }
    }
}
