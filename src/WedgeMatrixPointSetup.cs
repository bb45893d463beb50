/*
 * Collects golf shot flight data per swing type for one club, keeping for each swing type a list
 * of shots, a dispersion record and an average record. Shots are added to and removed from
 * whichever swing type the current index points at, and each such change goes to both the shot
 * list and its dispersion record so their positions stay aligned. Averages are rebuilt lazily:
 * every shot change clears a flag, and methods that read averages first recompute them for all
 * swing types. The current index moves forward through the swing list or jumps to a named swing,
 * which is appended if absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WedgeMatrixPointSetup
{
    public ClubInfo ClubInfo;

    private readonly Dictionary<SwingTypes, List<TFlightData>> _shotsDic;
    private readonly Dictionary<SwingTypes, AvgShotsData> _avgValues;
    private readonly Dictionary<SwingTypes, ShotsDispersionData> _dispersionDatas;

    private int _currentSwingNumber;
    /// <summary>
    /// Cleared by every shot change and by Reset, and set only after CalculateAvgValues rebuilds
    /// every entry.
    /// </summary>
    private bool _isCalculated;

    public int CurrentSwingNumber => _currentSwingNumber;
    public SwingTypes CurrentSwing => SwingTypeList[_currentSwingNumber];
    /// <summary>
    /// Wraps to the first swing after the last, so with three swings and index 2 it returns the
    /// swing at index 0.
    /// </summary>
    public SwingTypes NextSwing => (_currentSwingNumber + 1) < SwingTypeList.Count ? SwingTypeList[_currentSwingNumber + 1] : SwingTypeList[0];

    public List<SwingTypes> SwingTypeList { get; private set; }
    public int ShotsCount => _shotsDic[CurrentSwing].Count;

    public WedgeMatrixPointSetup(ClubInfo club, List<SwingTypes> swingTypes)
    {
        // A copy, so swings appended in SetCurrentSwing do not change the caller's list.
        SwingTypeList = new List<SwingTypes>(swingTypes);
        _shotsDic = new Dictionary<SwingTypes, List<TFlightData>>();
        _avgValues = new Dictionary<SwingTypes, AvgShotsData>();
        _dispersionDatas = new Dictionary<SwingTypes, ShotsDispersionData>();
        // A duplicate in swingTypes makes Dictionary.Add throw an ArgumentException.
        foreach (var swing in swingTypes)
        {
            _shotsDic.Add(swing, new List<TFlightData>());
            _avgValues.Add(swing, new AvgShotsData());
            _dispersionDatas.Add(swing, new ShotsDispersionData());
        }


        ClubInfo = club;
        _currentSwingNumber = 0;
    }

    /// <summary>
    /// Clears all shots and dispersion data and marks the averages stale, so they are rebuilt on the
    /// next read.
    /// </summary>
    public void Reset()
    {
        foreach (var shots in _shotsDic)
        {
            shots.Value.Clear();
        }

        foreach (var dispersionData in _dispersionDatas)
        {
            dispersionData.Value.Clear();
        }

        _isCalculated = false;
        _currentSwingNumber = 0;
    }

    public void RemoveShotAt(int index)
    {
        // Only an index past the end is logged and ignored; otherwise the shot and its dispersion
        // entry are removed at the same position.
        if (index >= _shotsDic[CurrentSwing].Count)
        {
            AppLog.LogError("Shots doesn't contain shot with index " + index);
            return;
        }

        _shotsDic[CurrentSwing].RemoveAt(index);
        _dispersionDatas[CurrentSwing].RemoveShotAt(index);
        _isCalculated = false;
    }

    public void AddShot(TFlightData shot)
    {
        // Contains relies on the shot type's equality, so a repeated shot leaves both the list and
        // the dispersion data unchanged.
        if (_shotsDic[CurrentSwing].Contains(shot))
        {
            return;
        }

        _shotsDic[CurrentSwing].Add(shot);
        _dispersionDatas[CurrentSwing].AddShot(shot);
        _isCalculated = false;
    }

    public void RemoveShot(TFlightData shot)
    {
        if (_shotsDic[CurrentSwing].Contains(shot))
        {
            _shotsDic[CurrentSwing].Remove(shot);
            _dispersionDatas[CurrentSwing].RemoveShot(shot);
            _isCalculated = false;
        }
    }

    public List<TFlightData> GetShots(SwingTypes swingType)
    {
        if (_shotsDic.ContainsKey(swingType))
        {
            return _shotsDic[swingType];
        }
        return new List<TFlightData>();
    }

    public bool IsLastSwing => CurrentSwing == SwingTypeList.Last();

    public bool SetNextSwing()
    {
        // Stays on the last swing and returns false, unlike NextSwing, which wraps around.
        if (CurrentSwing == SwingTypeList.Last())
        {
            return false;
        }

        _currentSwingNumber++;
        return true;
    }

    public void SetCurrentSwing(SwingTypes swing)
    {
        int index = SwingTypeList.IndexOf(swing);
        if (index >= 0)
        {
            _currentSwingNumber = index;
        }
        else
        {
            // An unknown swing is appended with empty collections and becomes the current one.
            SwingTypeList.Add(swing);
            _shotsDic.Add(swing, new List<TFlightData>());
            _avgValues.Add(swing, new AvgShotsData());
            _dispersionDatas.Add(swing, new ShotsDispersionData());
            _currentSwingNumber = SwingTypeList.Count - 1;
        }
    }

    public SwingTypes GetMaxSwing()
    {
        return SwingTypeList.Max();
    }

    public AvgShotsData GetAvgData(SwingTypes swingType)
    {
        CheckIsCalculated();
        if (_avgValues.ContainsKey(swingType))
        {
            return _avgValues[swingType];
        }

        // An unknown swing gets a fresh empty average that is not stored.
        return new AvgShotsData();
    }

    public ShotsDispersionData GetDispersionData(SwingTypes type)
    {
        if (_dispersionDatas.ContainsKey(type))
        {
            return _dispersionDatas[type];
        }
        return null;
    }

    public float MaxAvgDistance(bool isTotal)
    {
        CheckIsCalculated();
        // Covers every swing type, including those with no shots; with carry 100 and roll 10 the
        // total form gives 110.
        return _avgValues.Max(pair => isTotal ? pair.Value.carryAvg + pair.Value.rollAvg : pair.Value.carryAvg);
    }

    public float GetMaxShotDistance(bool isTotal)
    {
        // Each swing type must hold at least one shot, since Max over an empty list throws. Carry
        // and roll are converted and rounded separately before adding, so 10.4 and 5.4 give 15
        // rather than 16.
        return _shotsDic.Max(pair => pair.Value.Max(flight =>
        {
            int distCarry = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(flight.carry));
            int distRoll = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(flight.roll));
            return isTotal ? distCarry + distRoll : distCarry;
        }));
    }

    private void CalculateAvgValues()
    {
        foreach (var shots in _shotsDic)
        {
            // Replaces each entry with a new result instead of updating the old one.
            _avgValues[shots.Key] = AvgShotsData.Get(shots.Value);
        }
        _isCalculated = true;
    }

    public TFlightData GetRemotenessShot()
    {
        CheckIsCalculated();
        TFlightData shotContactResult = null;
        // Starting from float.MinValue means the first shot is always taken; ties keep the earlier
        // shot, and an empty current swing returns null.
        float maxDist = float.MinValue;
        for (int i = 0; i < _shotsDic[CurrentSwing].Count; i++)
        {
            // Measures from the dispersion record's total average point to the shot's total
            // landing position.
            float dist = Vector2.Distance(_dispersionDatas[CurrentSwing].ShotsTotalAvgPoint, new Vector2(_shotsDic[CurrentSwing][i].totalPosX, _shotsDic[CurrentSwing][i].totalPosY));
            if(dist > maxDist)
            {
                maxDist = dist;
                shotContactResult = _shotsDic[CurrentSwing][i];
            }
        }
        return shotContactResult;
    }
    
    private void CheckIsCalculated()
    {
        if (!_isCalculated)
        {
            CalculateAvgValues();
        }
    }
}
