/*
 * Collects one club's shots and derives their statistics lazily. Adding or removing a shot clears
 * the calculated flag, and most getters then run Calculate before returning a field. Calculate
 * resets every derived field, then works through averages, a tendency label, mean landing
 * positions, the farthest pair of shots, a dispersion ellipse along that pair and an averaged
 * trajectory. Gap values to neighbouring clubs sit outside that pass: call
 * CalculateNextPointGAPValues on the earlier point, then SetPrevPointGapValues on the later one.
 * The static helpers turn signed spin, angle and offline values into localized labels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class BagMappingPointSetup
{
    public ClubInfo ClubInfo;
    
    /// <summary>
    /// Holds each shot at most once, because AddShot checks Contains first. Every change to it
    /// clears _isCalculated.
    /// </summary>
    private readonly List<BagMappingShotData> _shots;
    
    /// <summary>
    /// When false, any getter that calls CheckCalculated runs Calculate first. Shots, IsCalculated
    /// and the two dispersion properties read their values without doing so.
    /// </summary>
    private bool _isCalculated;

    /// <summary>
    /// Carry, roll and total are in the converted distance unit and truncated to whole numbers,
    /// while offline, side spin and side angle are plain float means of the raw flight data.
    /// </summary>
    private float _avgCarry;
    private float _avgTotal;
    private float _avgRoll;
    private float _avgOffline;
    private float _avgSideSpin;
    private float _avgSideAngle;

    public ReadOnlyCollection<BagMappingShotData> Shots => _shots.AsReadOnly();
    
    //value in yards
    //farthest distance between shots (total/carry)
    private float _totalFarthestDistance;
    private float _carryFarthestDistance;
    
    private float _longestShotCarry;
    private float _longestShotTotal;
    
    private float _shortestShotCarry;
    private float _shortestShotTotal;
    
    //value in yards
    //dispersion ellipse
    private float _totalEllipseAYards;
    private float _totalEllipseBYards;
    
    private float _carryEllipseAYards;
    private float _carryEllipseBYards;
    
    /// <summary>
    /// Positions in _shots of the two shots farthest apart; both stay 0 when there are fewer than
    /// two shots.
    /// </summary>
    private int _totalFarthestShotIndex1;
    private int _totalFarthestShotIndex2;
    
    private int _carryFarthestShotIndex1;
    private int _carryFarthestShotIndex2; 
    
    private string _tendencyString;
    
    //value in degrees
    private float _totalEllipseAngle;
    private float _carryEllipseAngle;
    
    /// <summary>
    /// Center points are the mean shot positions, while the ellipse center points are the midpoints
    /// of the farthest pair, measured as offsets from those means.
    /// </summary>
    private Vector2 _totalCenterPoint;  
    private Vector2 _carryCenterPoint;
    
    private Vector2 _totalEllipseCenterPoint;  
    private Vector2 _carryEllipseCenterPoint;
    
    /// <summary>
    /// Calculate zeroes these through ResetLocalValues, so they only hold data after the neighbour
    /// methods run on an already calculated point.
    /// </summary>
    private float _gapCarryPrevPoint;
    private float _gapTotalPrevPoint;

    private float _gapCarryNextPoint;
    private float _gapTotalNextPoint;

    private bool _hasPrevPoint;
    private bool _hasNextPoint;

    /// <summary>
    /// ResetLocalValues leaves this untouched, so with no shots it keeps the result of the last
    /// non-empty calculation.
    /// </summary>
    private TFlightTrajectory _avgTrajectory;

    public BagMappingPointSetup(ClubInfo club)
    {
        _shots = new List<BagMappingShotData>();
        ClubInfo = club;
    }

    public bool IsCalculated => _isCalculated;

    public IList<TFlightPoint> AvgTotalTrajectory
    {
        get
        {
            CheckCalculated();
            return _avgTrajectory.TotalTrajectory;
        }
    }

    public IList<TFlightPoint> AvgCarryTrajectory
    {
        get
        {
            CheckCalculated();
            return _avgTrajectory.CarryTrajectory;
        }
    }
    
    public float AvgOffline
    {
        get
        {
            CheckCalculated();
            return _avgOffline;
        }
    }

    public float AvgCarry
    {
        get
        {
            CheckCalculated();
            return _avgCarry;
        }
    }

    public float AvgTotal
    {
        get
        {
            CheckCalculated();
            return _avgTotal;
        }
    }

    public float AvgRoll
    {
        get
        {
            CheckCalculated();
            return _avgRoll;
        }
    }

    public float AvgSideAngle
    {
        get
        {
            CheckCalculated();
            return _avgSideAngle;
        }
    }

    public float AvgTendency
    {
        get
        {
            CheckCalculated();
            return _avgSideSpin;
        }
    }

    public string TendencyString
    {
        get
        {
            CheckCalculated();
            return _tendencyString;
        }
    }

    /// <summary>
    /// Full length of the longer ellipse axis, twice the larger semi-axis. It reads the fields
    /// directly, so it shows the last calculation, or zero with fewer than three shots.
    /// </summary>
    public float TotalDispersion => Mathf.Max(_totalEllipseAYards, _totalEllipseBYards) * 2;
    public float CarryDispersion => Mathf.Max(_carryEllipseAYards, _carryEllipseBYards) * 2;
    
    public float TotalEllipseAYards
    {
        get
        {
            CheckCalculated();
            return _totalEllipseAYards;
        }
    }
    public float CarryEllipseAYards
    {
        get
        {
            CheckCalculated();
            return _carryEllipseAYards;
        }
    }
    public float TotalEllipseBYards
    {
        get
        {
            CheckCalculated();
            return _totalEllipseBYards;
        }
    }
    public float CarryEllipseBYards
    {
        get
        {
            CheckCalculated();
            return _carryEllipseBYards;
        }
    }

    public float TotalEllipseAngle
    {
        get
        {
            CheckCalculated();
            return _totalEllipseAngle;
        }
    }

    public float CarryEllipseAngle
    {
        get
        {
            CheckCalculated();
            return _carryEllipseAngle;
        }
    }
    
    public Vector2 TotalCenterPoint
    {
        get
        {
            CheckCalculated();
            return _totalCenterPoint;
        }
    }
    public Vector2 CarryCenterPoint
    {
        get
        {
            CheckCalculated();
            return _carryCenterPoint;
        }
    }

    public Vector2 TotalEllipseCenterPoint
    {
        get
        {
            CheckCalculated();
            return _totalEllipseCenterPoint;
        }
    }
    public Vector2 CarryEllipseCenterPoint
    {
        get
        {
            CheckCalculated();
            return _carryEllipseCenterPoint;
        }
    }

    public float TotalFarthestDistance
    {
        get
        {
            CheckCalculated();
            return _totalFarthestDistance;
        }
    }
    
    public float CarryFarthestDistance
    {
        get
        {
            CheckCalculated();
            return _carryFarthestDistance;
        }
    }

    public float TotalFarthestShotIndex1
    {
        get
        {
            CheckCalculated();
            return _totalFarthestShotIndex1;
        }
    }

    public float CarryFarthestShotIndex1
    {
        get
        {
            CheckCalculated();
            return _carryFarthestShotIndex1;
        }
    }
    
    public float TotalFarthestShotIndex2
    {
        get
        {
            CheckCalculated();
            return _totalFarthestShotIndex2;
        }
    }

    public float CarryFarthestShotIndex2
    {
        get
        {
            CheckCalculated();
            return _carryFarthestShotIndex2;
        }
    }

    public float GAPCarryPrevPoint
    {
        get
        {
            CheckCalculated();
            return _gapCarryPrevPoint;
        }
    }
    
    public float GAPTotalPrevPoint
    {
        get
        {
            CheckCalculated();
            return _gapTotalPrevPoint;
        }
    }
    
    public float GAPCarryNextPoint
    {
        get
        {
            CheckCalculated();
            return _gapCarryNextPoint;
        }
    }
    
    public float GAPTotalNextPoint
    {
        get
        {
            CheckCalculated();
            return _gapTotalNextPoint;
        }
    }

    public float LongestShotCarry
    {
        get
        {
            CheckCalculated();
            return _longestShotCarry;
        }
    }

    public float LongestShotTotal
    {
        get
        {
            CheckCalculated();
            return _longestShotTotal;
        }
    }
    
    public float ShortestShotCarry
    {
        get
        {
            CheckCalculated();
            return _shortestShotCarry;
        }
    }

    public float ShortestShotTotal
    {
        get
        {
            CheckCalculated();
            return _shortestShotTotal;
        }
    }
    
    public bool HasPrevPoint
    {
        get
        {
            CheckCalculated();
            return _hasPrevPoint;
        }
    }

    public bool HasNextPoint
    {
        get
        {
            CheckCalculated();
            return _hasNextPoint;
        }
    }
    
    /// <summary>
    /// A shot already in the list is ignored and leaves the cached results valid.
    /// </summary>
    public void AddShot(BagMappingShotData shot)
    {
        if (_shots.Contains(shot))
            return;

        _shots.Add(shot);
        _isCalculated = false;
    }

    public void RemoveShot(BagMappingShotData shot)
    {
        if (_shots.Contains(shot))
        {
            _shots.Remove(shot);
            _isCalculated = false;
        }
    }

    /// <summary>
    /// An index at or past the count is logged and ignored without clearing the cached results.
    /// </summary>
    public void RemoveShotAt(int index)
    {
        if (index >= _shots.Count)
        {
            AppLog.LogError("Shots doesn't contain shot with index " + index);
            return;
        }
       
        _shots.RemoveAt(index);
        _isCalculated = false;
    }
    
    /// <summary>
    /// Steps run in a fixed order: tendency needs the averages, the farthest-pair search needs the
    /// center points, and the ellipse needs the farthest pair.
    /// </summary>
    public void Calculate()
    {
        if (_isCalculated)
            return;
        
        // The flag is set before any work, so a getter reached while the calculation runs does not
        // start Calculate again.
        _isCalculated = true;
        
        ResetLocalValues();

        // With no shots, every derived value stays at the zero set by ResetLocalValues.
        if (_shots.Count == 0)   
            return;
        
        CalculateAvgValues();
        CalculateTendency();
        SearchCenterPoint();
        SearchFarthestShots();
        CalculateDispersionEllipse();

        var shotDatas = from BagMappingShotData data in _shots select data.ShotFlightData;

        _avgTrajectory = GenerateTrajectoryService.CalculateAverageTrajectory(shotDatas.ToList(), 100);
    }
    
    /// <summary>
    /// Reads this point's own averages without triggering Calculate, so this point must already be
    /// calculated. The next point is calculated on demand. Example: average carries 150 and 135
    /// give a gap of 15 either way round.
    /// </summary>
    public void CalculateNextPointGAPValues(BagMappingPointSetup nextPointSetup)
    {
        _hasNextPoint = nextPointSetup != null;
        
        if (_hasNextPoint)
        {
            if (!nextPointSetup.IsCalculated)
                nextPointSetup.Calculate();
            
            _gapCarryNextPoint = Mathf.Abs(_avgCarry - nextPointSetup.AvgCarry);
            _gapTotalNextPoint = Mathf.Abs(_avgTotal - nextPointSetup.AvgTotal);
        }
        else
        {
            _gapCarryNextPoint = _gapTotalNextPoint = 0;
        }
    }

    /// <summary>
    /// Copies the earlier point's next-point gaps, so the gap between two neighbours is stored on
    /// both. The earlier point must have run CalculateNextPointGAPValues after its last
    /// calculation, or its getters recalculate and return zero.
    /// </summary>
    public void SetPrevPointGapValues(BagMappingPointSetup prevPointSetup)
    {
        _hasPrevPoint = prevPointSetup != null;
        
        if (_hasPrevPoint)
        {
            _gapCarryPrevPoint = prevPointSetup.GAPCarryNextPoint;
            _gapTotalPrevPoint = prevPointSetup.GAPTotalNextPoint;
        }
        else
        {
            _gapCarryPrevPoint = _gapTotalPrevPoint = 0;
        }
    }
    
    /// <summary>
    /// Clears the shots and drops the cache, so the next getter recalculates from an empty list.
    /// </summary>
    public void Reset()
    {
        ResetLocalValues();
        _shots.Clear();
        _isCalculated = false;
    }

    /// <summary>
    /// For a right-hander, positive side spin reads as fade and negative as draw; a left-hander
    /// swaps them. Exactly zero gives the center label.
    /// </summary>
    public static string GetTendency(float sideSpin, bool isLefty)
    {
        if ((sideSpin > 0 && !isLefty) || (sideSpin < 0 && isLefty))
        {
            return LocalizationManager.GetLocalizedString("BagMapping_Fade");
        }
            
        if ((sideSpin < 0 && !isLefty) || (sideSpin > 0 && isLefty))
        {
            return LocalizationManager.GetLocalizedString("BagMapping_Draw");
        }

        return LocalizationManager.GetLocalizedString("BagMapping_Center");
    }
   
    /// <summary>
    /// Negative side angle is pull and positive is push for a right-hander, reversed for a
    /// left-hander.
    /// </summary>
    public static string GetSideAngleString(float sideAngle, bool isLefty)
    {
        if ((sideAngle < 0 && !isLefty) || (sideAngle > 0 && isLefty))
        {
            return LocalizationManager.GetLocalizedString("BagMapping_Pull");
        }
            
        if ((sideAngle > 0 && !isLefty) || (sideAngle < 0 && isLefty))
        {
            return LocalizationManager.GetLocalizedString("BagMapping_Push");
        }

        return LocalizationManager.GetLocalizedString("BagMapping_Center");
    }
    
    /// <summary>
    /// Only the sign matters, with no handedness: above zero is right, below zero is left.
    /// </summary>
    public static string GetOfflineString(float offline)
    {
        if (offline > 0)
        {
            return LocalizationManager.GetLocalizedString("BagMapping_Right");
        }
            
        if (offline < 0)
        {
            return LocalizationManager.GetLocalizedString("BagMapping_Left2");
        }

        return LocalizationManager.GetLocalizedString("BagMapping_Center");
    }
    
    /// <summary>
    /// Recomputes the mean total position itself, so it works without the calculated flag. It
    /// returns the first shot with the greatest distance from that mean, or null when there are no
    /// shots.
    /// </summary>
    public BagMappingShotData GetRemotenessShot()
    {
        SearchCenterPoint();

        BagMappingShotData shot = null;
        var maxDistance = float.MinValue;
        
        foreach (var shotData in _shots)
        {
            var distance = Vector2.Distance(_totalCenterPoint, shotData.TotalBallPosition);
            if (distance > maxDistance)
            {
                maxDistance = distance;
                shot = shotData;
            }
        }

        return shot;
    }
    
    private void CheckCalculated()
    {
        if (_isCalculated)
            return;
        Calculate();
    }
    
    /// <summary>
    /// Leaves the longest and shortest values, the neighbour flags and the average trajectory
    /// unchanged.
    /// </summary>
    private void ResetLocalValues()
    {
        _avgCarry = _avgTotal = _avgRoll = _totalFarthestDistance = _carryFarthestDistance = _avgOffline = _totalEllipseAYards = _totalEllipseBYards = _carryEllipseAYards = _carryEllipseBYards = _totalEllipseAngle = _carryEllipseAngle = _avgSideSpin = _avgSideAngle = 0;
        _totalFarthestShotIndex1 = _totalFarthestShotIndex2 = _carryFarthestShotIndex1 = _carryFarthestShotIndex2 = 0;
        _tendencyString = "";
        _totalCenterPoint = _carryCenterPoint = _totalEllipseCenterPoint = _carryEllipseCenterPoint = Vector2.zero;
        _gapCarryPrevPoint = _gapTotalPrevPoint = _gapCarryNextPoint = _gapTotalNextPoint = 0;
    }

    /// <summary>
    /// Longest and shortest start at the float extremes, so the first shot always replaces them.
    /// </summary>
    private void CalculateAvgValues()
    {
        _avgCarry = _avgTotal = _avgRoll = _avgOffline = _avgSideSpin = _avgSideAngle = 0;
        _longestShotCarry = _longestShotTotal = float.MinValue;
        _shortestShotCarry = _shortestShotTotal = float.MaxValue;
        
        foreach (var shotData in _shots)
        {
            // Each carry and roll is converted to the display unit and rounded before summing.
            // Longest and shortest therefore use rounded values, with total taken as carry plus
            // roll.
            int carry = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(shotData.ShotFlightData.carry));
            int roll = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(shotData.ShotFlightData.roll));
            
            _avgCarry += carry;
            _avgRoll += roll;
            _avgOffline += shotData.ShotFlightData.offline;
            _avgSideSpin += shotData.ShotFlightData.sideSpin;
            _avgSideAngle += shotData.ShotFlightData.side;

            if (carry > _longestShotCarry)
                _longestShotCarry = carry;
            
            if (carry < _shortestShotCarry)
                _shortestShotCarry = carry;
            
            var shotTotal = carry + roll;
            if (shotTotal > _longestShotTotal)
                _longestShotTotal = shotTotal;
            
            if (shotTotal < _shortestShotTotal)
                _shortestShotTotal = shotTotal;
        }

        // The cast applies to the sum, so this is integer division. Example: carries 150 and 151
        // sum to 301, and 301 / 2 gives 150.
        _avgCarry = (int)_avgCarry / _shots.Count;
        _avgRoll = (int)_avgRoll / _shots.Count;
        // Total is the sum of the two truncated averages, not a separate mean of each shot's
        // total.
        _avgTotal = _avgCarry + _avgRoll;
        _avgOffline /= _shots.Count;
        _avgSideSpin /= _shots.Count;
        _avgSideAngle /= _shots.Count;
    }
    
    private void CalculateTendency()
    {
        // Handedness comes from the first shot only; Calculate has already returned on an empty
        // list.
        _tendencyString = GetTendency(_avgSideSpin, _shots[0].ShotFlightData.isLefty);
    }

    /// <summary>
    /// Example: total positions (0,100) and (10,120) give a center of (5,110).
    /// </summary>
    private void SearchCenterPoint()
    {
        _totalCenterPoint = _carryCenterPoint = Vector2.zero;

        if (_shots.Count == 0)
            return;

        foreach (var shotData in _shots)
        {
            _totalCenterPoint += shotData.TotalBallPosition;
            _carryCenterPoint += shotData.CarryBallPosition;
        }

        _totalCenterPoint /= _shots.Count;
        _carryCenterPoint /= _shots.Count;
    }

    private void SearchFarthestShots()
    {
        _totalFarthestDistance         = _carryFarthestDistance = 0;
        _totalFarthestShotIndex1       = _totalFarthestShotIndex2 = _carryFarthestShotIndex1 = _carryFarthestShotIndex2 = 0;

        if (_shots.Count < 2)
            return;
        
        // Visits every ordered pair, both (i,j) and (j,i). The strict comparison keeps the first
        // pair that reaches the maximum.
        for (int i = 0; i < _shots.Count; i++)
        {
            for (int j = 0; j < _shots.Count; j++)
            {
                if (i != j)
                {
                    var totalDistance = Vector2.Distance(_shots[i].GetShotOffset(_totalCenterPoint, true), _shots[j].GetShotOffset(_totalCenterPoint, true));
                    var carryDistance = Vector2.Distance(_shots[i].GetShotOffset(_carryCenterPoint, false), _shots[j].GetShotOffset(_carryCenterPoint, false));
                    
                    if (totalDistance > _totalFarthestDistance)
                    {
                        _totalFarthestDistance = totalDistance;
                        _totalFarthestShotIndex1 = i;
                        _totalFarthestShotIndex2 = j;
                    }

                    if (carryDistance > _carryFarthestDistance)
                    {
                        _carryFarthestDistance = carryDistance;
                        _carryFarthestShotIndex1 = i;
                        _carryFarthestShotIndex2 = j;
                    }
                }
            }
        }
    }

    private void CalculateDispersionEllipse()
    {
        // An ellipse needs a third shot beyond the axis endpoints, so with two or fewer shots all
        // ellipse values keep their reset zeros.
        if (_shots.Count < 3)
            return;
        
        // The semi-major axis is half the farthest-pair distance.
        _totalEllipseAYards = _totalFarthestDistance / 2;
        _carryEllipseAYards = _carryFarthestDistance / 2;

        var totalPoint1 = _shots[_totalFarthestShotIndex1].GetShotOffset(_totalCenterPoint, true);
        var totalPoint2 = _shots[_totalFarthestShotIndex2].GetShotOffset(_totalCenterPoint, true);
        var totalDelta = totalPoint2 - totalPoint1;

        var carryPoint1 = _shots[_carryFarthestShotIndex1].GetShotOffset(_carryCenterPoint, false);
        var carryPoint2 = _shots[_carryFarthestShotIndex2].GetShotOffset(_carryCenterPoint, false);
        var carryDelta = carryPoint2 - carryPoint1;
        
        // Example: endpoint offsets (0,-10) and (0,10) give a delta of (0,20), a center of (0,0)
        // and, from the distance of 20, A = 10.
        _totalEllipseCenterPoint = totalPoint1 + totalDelta / 2;
        _totalEllipseAngle       = EllipseImage.CalculateAngle(totalDelta);
        
        _carryEllipseCenterPoint = carryPoint1 + carryDelta / 2;
        _carryEllipseAngle       = EllipseImage.CalculateAngle(carryDelta);
        
        // B is the largest value needed to cover the remaining shots around that axis.
        _totalEllipseBYards       = SearchMaxEllipseB(_totalEllipseCenterPoint, _totalEllipseAYards, _totalEllipseAngle, true);
        _carryEllipseBYards       = SearchMaxEllipseB(_carryEllipseCenterPoint, _carryEllipseAYards, _carryEllipseAngle, false);
    }

    /// <summary>
    /// Returns the largest finite EllipseImage.CalcEllipseB result over all shots except the axis
    /// endpoints. Each shot's offset is measured from the matching mean center.
    /// </summary>
    private float SearchMaxEllipseB(Vector2 ellipseCenterPoint, float ellipseA, float angle, bool isTotal)
    {
        float maxDistance = Single.MinValue;
        
        for (int i = 0; i < _shots.Count; i++)
        {
            // For the total ellipse the carry clauses are always true, so only the total endpoints
            // are skipped; for the carry ellipse the reverse holds.
            if ((!isTotal || i != _totalFarthestShotIndex1) && (!isTotal || i != _totalFarthestShotIndex2) && (isTotal || i != _carryFarthestShotIndex1) && (isTotal || i != _carryFarthestShotIndex2))
            {
                var point = _shots[i].GetShotOffset(isTotal ? _totalCenterPoint : _carryCenterPoint, isTotal);
                var distance = EllipseImage.CalcEllipseB(point.x, point.y, ellipseCenterPoint.x, ellipseCenterPoint.y, angle, ellipseA);

                // NaN and infinite results are dropped, so they cannot become the maximum.
                if (!float.IsInfinity(distance) && !float.IsNaN(distance))
                {
                    if (distance > maxDistance)
                    {
                        maxDistance = distance;
                    }
                }
            }
        }

        // If no shot gave a finite value, this stays float.MinValue.
        return maxDistance;
    }
}
