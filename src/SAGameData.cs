/*
 * Holds one skill-assessment game's target setups and start time, and lazily computes seven
 * averages across those targets: target distance, distance to pin, left-right, short-long, green
 * accuracy, dispersion and handicap. Each average getter calls CheckCalculated, which runs
 * CalculatePerformance once and caches the results behind _isCalculated. Setup, UpdateSetup and
 * Reset clear that flag, so the next read recomputes. Each target computes its own statistics
 * first if it has not done so yet.
 */
using System;
using System.Collections.Generic;

public class SAGameData {
    /// <summary>
    /// True only after CalculatePerformance has averaged a non-empty target list.
    /// </summary>
    private bool _isCalculated;
    private float _avgTargetDistance;
    private float _avgDistanceToPin;
    private float _avgLeftRight;
    private float _avgShortLong;
    private float _avgAccuracy;
    private float _avgDispersion;
    private float _avgHandicap;
    
    private IList<SkillAssessmentTargetSetup> _targets;
    
    public SAGameData(IList<SkillAssessmentTargetSetup> targets, DateTime startTime) {
        Setup(targets, startTime);
    }

    public DateTime GameStartTime { get; private set; }

    public IList<SkillAssessmentTargetSetup> Targets {
        get { return _targets; }
    }

    /// <summary>
    /// Reading any one average computes all seven at once.
    /// </summary>
    public float AvgTargetDistance {
        get {
            CheckCalculated();
            return _avgTargetDistance;
        }
    }

    public float AvgDistanceToPin {
        get {
            CheckCalculated();
            return _avgDistanceToPin;
        }
    }

    public float AvgLeftRight {
        get {
            CheckCalculated();
            return _avgLeftRight;
        }
    }

    public float AvgShortLong {
        get {
            CheckCalculated();
            return _avgShortLong;
        }
    }

    public float AvgAccuracy {
        get {
            CheckCalculated();
            return _avgAccuracy;
        }
    }

    public float AvgDispersion {
        get {
            CheckCalculated();
            return _avgDispersion;
        }
    }
    
    public float AvgHandicap {
        get {
            CheckCalculated();
            return _avgHandicap;
        }
    }

    public void Setup(IList<SkillAssessmentTargetSetup> targetSetups, DateTime startTime) {
        _targets = targetSetups;
        GameStartTime = startTime;
        _isCalculated = false;
    }

    /// <summary>
    /// When targets already exist, only Distance and ClubInfo are copied into the existing objects
    /// by index, so their shots are kept; targetSetups must then have at least _targets.Count
    /// items.
    /// </summary>
    public void UpdateSetup(IList<SkillAssessmentTargetSetup> targetSetups) {
        if (_targets == null) {
            _targets = targetSetups;
        }
        else {
            for (int i = 0; i < _targets.Count; i++) {
                _targets[i].Distance = targetSetups[i].Distance;
                _targets[i].ClubInfo = targetSetups[i].ClubInfo;
            }
        }
        
        _isCalculated = false;
    }
    
    public void CalculatePerformance() {
        if (_isCalculated) {
            return;
        }
             
        ResetLocalValues();
        
        // A null or empty list leaves every average at zero and the flag false, so each later
        // getter repeats this check.
        if (_targets == null || _targets.Count == 0) {
            return;
        }
        
        foreach (var targetSetup in _targets) {
            if (!targetSetup.IsCalculated) {
                targetSetup.CalculatePerformance();
            }

            _avgTargetDistance += targetSetup.Distance;
            _avgDistanceToPin += targetSetup.AvgDistanceToPin;
            _avgLeftRight += targetSetup.AvgLeftRight;
            _avgShortLong += targetSetup.AvgShortLong;
            _avgAccuracy += targetSetup.GreenAccuracy;
            _avgDispersion += targetSetup.Dispersion;
            _avgHandicap += targetSetup.AvgHandicapValue;
        }

        // Each target counts equally whatever its shot count, e.g. target distances of 100 and 150
        // average to 125.
        _avgTargetDistance /= _targets.Count;
        _avgDistanceToPin /=_targets.Count;
        _avgLeftRight /= _targets.Count;
        _avgShortLong /= _targets.Count;
        _avgAccuracy /= _targets.Count;
        _avgDispersion /= _targets.Count;
        _avgHandicap /= _targets.Count;

        _isCalculated = true;
    }

    private void ResetLocalValues() {
        _avgTargetDistance = 0;
        _avgDistanceToPin = _avgLeftRight = _avgShortLong =_avgAccuracy = _avgDispersion = _avgHandicap = 0;
    }
    
    public void Reset() {
        ResetLocalValues();

        foreach (var target in _targets) {
            target.Reset();
        }

        // Restarting the game also restarts its clock.
        GameStartTime = DateTime.Now.ToLocalTime();
        _isCalculated = false;
    }

    private void CheckCalculated() {
        if (!_isCalculated) {
            CalculatePerformance();
        }
    }
}
