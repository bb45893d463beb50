using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dispersion ellipses of a set of shots, on their landing (carry) and resting (total) positions in
/// yards. The maths is the bag-mapping one: the major axis joins the two farthest shots, the minor
/// axis is the smallest that still holds every other shot. Results are recomputed lazily after any
/// change.
/// </summary>
public class ShotsDispersionData
{
    /// <summary>
    /// Fewer shots leave no point to measure the minor axis against.
    /// </summary>
    private const int MinShotsForEllipse = 3;

    private readonly List<TFlightData> _shots = new List<TFlightData>();
    private bool _isCalculated;
    private Ellipse _carry;
    private Ellipse _total;
    private Vector2 _totalAvgPoint;

    internal struct Ellipse
    {
        public Vector2 Center;
        public float A;
        public float B;
        public float Angle;
    }

    public int ShotsCount => _shots.Count;

    public bool IsDispersionAvailable => _shots.Count >= MinShotsForEllipse;

    public Vector2 EllipseCarryCenterPoint => Calculated()._carry.Center;
    public Vector2 EllipseTotalCenterPoint => Calculated()._total.Center;
    public float EllipseCarryAYards => Calculated()._carry.A;
    public float EllipseCarryBYards => Calculated()._carry.B;
    public float EllipseTotalAYards => Calculated()._total.A;
    public float EllipseTotalBYards => Calculated()._total.B;
    public float EllipseCarryAngle => Calculated()._carry.Angle;
    public float EllipseTotalAngle => Calculated()._total.Angle;

    /// <summary>
    /// The full spread: the larger semi-axis doubled.
    /// </summary>
    public float ShotCarryDispersion => Mathf.Max(EllipseCarryAYards, EllipseCarryBYards) * 2;
    public float ShotTotalDispersion => Mathf.Max(EllipseTotalAYards, EllipseTotalBYards) * 2;

    /// <summary>
    /// Mean resting position of all shots.
    /// </summary>
    public Vector2 ShotsTotalAvgPoint => Calculated()._totalAvgPoint;

    public void AddShot(TFlightData shot)
    {
        if (_shots.Contains(shot))
        {
            return;
        }
        _shots.Add(shot);
        _isCalculated = false;
    }

    public void RemoveShot(TFlightData shot)
    {
        if (_shots.Remove(shot))
        {
            _isCalculated = false;
        }
    }

    public void RemoveShotAt(int index)
    {
        if (index < 0 || index >= _shots.Count)
        {
            return;
        }
        _shots.RemoveAt(index);
        _isCalculated = false;
    }

    public void Clear()
    {
        _shots.Clear();
        _isCalculated = false;
    }

    private ShotsDispersionData Calculated()
    {
        if (!_isCalculated)
        {
            var carryPoints = new List<Vector2>();
            var totalPoints = new List<Vector2>();
            foreach (var shot in _shots)
            {
                carryPoints.Add(new Vector2(shot.carryPosX, shot.carryPosY));
                totalPoints.Add(new Vector2(shot.totalPosX, shot.totalPosY));
            }
            _carry = CalculateEllipse(carryPoints);
            _total = CalculateEllipse(totalPoints);
            _totalAvgPoint = Average(totalPoints);
            _isCalculated = true;
        }
        return this;
    }

    private static Vector2 Average(List<Vector2> points)
    {
        var sum = Vector2.zero;
        foreach (var point in points)
        {
            sum += point;
        }
        return points.Count > 0 ? sum / points.Count : sum;
    }

    /// <summary>
    /// The dispersion ellipse of a set of points; all zero (centred on the mean) below three.
    /// </summary>
    internal static Ellipse CalculateEllipse(List<Vector2> points)
    {
        var ellipse = new Ellipse { Center = Average(points) };
        if (points.Count < MinShotsForEllipse)
        {
            return ellipse;
        }

        int first = 0, second = 0;
        float farthest = 0;
        for (int i = 0; i < points.Count; i++)
        {
            for (int j = i + 1; j < points.Count; j++)
            {
                float distance = Vector2.Distance(points[i], points[j]);
                if (distance > farthest)
                {
                    farthest = distance;
                    first = i;
                    second = j;
                }
            }
        }

        var delta = points[second] - points[first];
        ellipse.A = farthest / 2;
        ellipse.Center = points[first] + delta / 2;
        ellipse.Angle = EllipseImage.CalculateAngle(delta);

        for (int i = 0; i < points.Count; i++)
        {
            if (i == first || i == second)
            {
                continue;
            }
            float b = EllipseImage.CalcEllipseB(points[i].x, points[i].y, ellipse.Center.x, ellipse.Center.y, ellipse.Angle, ellipse.A);
            if (!float.IsInfinity(b) && !float.IsNaN(b) && b > ellipse.B)
            {
                ellipse.B = b;
            }
        }
        return ellipse;
    }
}
