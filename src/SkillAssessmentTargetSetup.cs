using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

/// <summary>
/// One skills-assessment target (a green at a distance in yards) and the shots hit at it, with
/// their statistics computed lazily: distances to the pin, left/right and short/long tendencies
/// (positive is right and long), accuracy, dynamic handicap and the dispersion ellipse around the
/// pin (same maths as the shots' dispersion data).
/// </summary>
public class SkillAssessmentTargetSetup
{
    private readonly List<SkillAssessmentShotData> _shots = new List<SkillAssessmentShotData>();

    private bool _isCalculated;
    private float _avgDistanceToPin;
    private float _avgLeftRight;
    private float _avgShortLong;
    private float _avgOffline;
    private float _avgHandicapValue;
    private ShotsDispersionData.Ellipse _ellipse;

    public float Distance { get; set; }

    public ClubInfo ClubInfo { get; set; }

    public ReadOnlyCollection<SkillAssessmentShotData> Shots => _shots.AsReadOnly();

    public bool IsCalculated => _isCalculated;

    public int Hits => _shots.Count(shot => shot.IsHit);

    public int Misses => _shots.Count - Hits;

    /// <summary>
    /// Share of shots on the green, 0 to 1.
    /// </summary>
    public float GreenAccuracy => _shots.Count == 0 ? 0f : (float)Hits / _shots.Count;

    public float AvgDistanceToPin => Calculated()._avgDistanceToPin;
    public float AvgLeftRight => Calculated()._avgLeftRight;
    public float AvgShortLong => Calculated()._avgShortLong;
    public float AvgOffline => Calculated()._avgOffline;
    public float AvgHandicapValue => Calculated()._avgHandicapValue;
    public float EllipseAYards => Calculated()._ellipse.A;
    public float EllipseBYards => Calculated()._ellipse.B;
    public float EllipseAngle => Calculated()._ellipse.Angle;

    /// <summary>
    /// Centre of the ellipse from the pin, x left/right and y short/long.
    /// </summary>
    public Vector2 EllipseCenterPoint => Calculated()._ellipse.Center;

    /// <summary>
    /// The full spread: the larger semi-axis doubled.
    /// </summary>
    public float Dispersion => Mathf.Max(EllipseAYards, EllipseBYards) * 2;

    public string TendencyString => GetTendency(AvgLeftRight, AvgShortLong);

    public void AddShot(SkillAssessmentShotData shot)
    {
        _shots.Add(shot);
        _isCalculated = false;
    }

    public void RemoveShot(SkillAssessmentShotData shot)
    {
        _shots.Remove(shot);
        _isCalculated = false;
    }

    public void CalculatePerformance()
    {
        _avgDistanceToPin = _avgLeftRight = _avgShortLong = _avgOffline = _avgHandicapValue = 0f;
        foreach (var shot in _shots)
        {
            _avgDistanceToPin += shot.DistanceToPin;
            _avgLeftRight += shot.LeftRightDistance;
            _avgShortLong += shot.ShortLongDistance;
            _avgOffline += shot.ShotFlightData.offline;
            _avgHandicapValue += shot.CalculateDynamicHandicap(Distance);
        }
        if (_shots.Count > 0)
        {
            _avgDistanceToPin /= _shots.Count;
            _avgLeftRight /= _shots.Count;
            _avgShortLong /= _shots.Count;
            _avgOffline /= _shots.Count;
            _avgHandicapValue /= _shots.Count;
        }
        _ellipse = ShotsDispersionData.CalculateEllipse(_shots.Select(shot => new Vector2(shot.LeftRightDistance, shot.ShortLongDistance)).ToList());
        _isCalculated = true;
    }

    public void Reset()
    {
        _shots.Clear();
        _isCalculated = false;
    }

    /// <summary>
    /// Negative handicaps are plus handicaps, written "+2.0".
    /// </summary>
    public static string GetHandicapString(float handicap)
    {
        return handicap < 0f ? "+" + (-handicap).ToString("F1") : handicap.ToString("F1");
    }

    /// <summary>
    /// Where the shots tend to finish from the pin, e.g. "Left, Short"; a zero offset reads centre.
    /// </summary>
    public static string GetTendency(float leftRight, float shortLong)
    {
        string side = leftRight < 0f ? "BagMapping_Left2" : leftRight > 0f ? "BagMapping_Right" : "BagMapping_Center";
        string length = shortLong < 0f ? "SkillsAssessment_Short" : shortLong > 0f ? "SkillsAssessment_Long" : "BagMapping_Center";
        return LocalizationManager.GetLocalizedString(side) + ", " + LocalizationManager.GetLocalizedString(length);
    }

    private SkillAssessmentTargetSetup Calculated()
    {
        if (!_isCalculated)
        {
            CalculatePerformance();
        }
        return this;
    }
}
