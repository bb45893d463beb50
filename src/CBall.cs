using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ball on the range. Once launched it follows its trajectory in real time (the points' own
/// times), marks when it first touches down and when it comes to rest, and draws its tracer up to
/// where it is.
/// </summary>
public class CBall : MonoBehaviour
{
    public bool hasBallLanded;

    private readonly BallTrajectory _trajectory = new BallTrajectory();
    private LineRenderer _tracer;
    private bool _isTracerShown = true;
    private float _flightTime;
    private int _flownPoints;

    private string _markerName;
    private string _markerNumber;
    private Color _markerColor;
    private bool _markerIsGuest;
    private bool _isMarkerShown;

    /// <summary>
    /// The path the ball is flying or has flown; HasPoints is false before launch.
    /// </summary>
    public class BallTrajectory
    {
        internal IList<TFlightPoint> Points = new List<TFlightPoint>();
        internal int LandingIndex;
        internal bool IsLaunched;
        internal bool IsAtRest;

        public bool HasPoints => Points.Count > 0;

        public Vector3 StartPosition => HasPoints ? Points[0].location : Vector3.zero;

        public Vector3 FirstBouncePosition => HasPoints ? Points[LandingIndex].location : Vector3.zero;

        public Vector3 EndPosition => HasPoints ? Points[Points.Count - 1].location : Vector3.zero;

        /// <summary>
        /// True from launch until the ball comes to rest, roll included.
        /// </summary>
        public bool IsMidFlight => IsLaunched && !IsAtRest;
    }

    internal bool IsAtRest => _trajectory.IsAtRest;

    internal Material TracerMaterial => _tracer.material;

    internal bool IsTracerShown => _isTracerShown;

    internal bool IsMarkerShown => _isMarkerShown;

    internal string MarkerText => _markerNumber + " " + _markerName;

    private void Awake()
    {
        _tracer = gameObject.AddComponent<LineRenderer>();
        _tracer.positionCount = 0;
    }

    public BallTrajectory GetTrajectory()
    {
        return _trajectory;
    }

    public void SetupMarker(string playerName, string playerNumber, Color color, bool isGuest)
    {
        _markerName = playerName;
        _markerNumber = playerNumber;
        _markerColor = color;
        _markerIsGuest = isGuest;
    }

    public void ShowMarker()
    {
        _isMarkerShown = true;
    }

    public void HideMarker()
    {
        _isMarkerShown = false;
    }

    public void SetNewTracerMaterial(Material material)
    {
        _tracer.material = material;
    }

    /// <summary>
    /// A hidden tracer keeps no line; showing it again draws the part already flown.
    /// </summary>
    internal void ShowTracer(bool show)
    {
        _isTracerShown = show;
        DrawTracer();
    }

    /// <summary>
    /// Starts flying the given path from its first point; landingIndex is the first bounce.
    /// </summary>
    internal void Launch(IList<TFlightPoint> points, int landingIndex)
    {
        _trajectory.Points = points;
        _trajectory.LandingIndex = landingIndex;
        _trajectory.IsLaunched = true;
        _trajectory.IsAtRest = points.Count == 0;
        _flightTime = 0f;
        hasBallLanded = false;
        _flownPoints = 0;
        DrawTracer();
        if (points.Count > 0)
        {
            transform.position = points[0].location;
        }
    }

    private void Update()
    {
        if (!_trajectory.IsMidFlight)
        {
            return;
        }

        _flightTime += Time.deltaTime;
        var points = _trajectory.Points;
        float startTime = points[0].time;
        int next = 1;
        while (next < points.Count && points[next].time - startTime <= _flightTime)
        {
            next++;
        }

        if (next >= points.Count)
        {
            transform.position = points[points.Count - 1].location;
            _trajectory.IsAtRest = true;
        }
        else
        {
            var from = points[next - 1];
            var to = points[next];
            float span = to.time - from.time;
            float t = span > 0f ? (_flightTime - (from.time - startTime)) / span : 1f;
            transform.position = Vector3.Lerp(from.location, to.location, t);
        }

        if (!hasBallLanded && next > _trajectory.LandingIndex)
        {
            hasBallLanded = true;
        }

        _flownPoints = Mathf.Min(next, points.Count);
        DrawTracer();
    }

    private void DrawTracer()
    {
        var flown = new Vector3[_isTracerShown ? _flownPoints : 0];
        for (int i = 0; i < flown.Length; i++)
        {
            flown[i] = _trajectory.Points[i].location;
        }
        _tracer.positionCount = flown.Length;
        _tracer.SetPositions(flown);
    }
}
