using UnityEngine;
#if !UNITY_EDITOR || !UNITY_WEBGL

public class SkillAssessmentShotData
{
    public float DistanceToPin { get; }
    public float LeftRightDistance { get; }
    public float ShortLongDistance { get; }
    public TFlightData ShotFlightData { get; }
    public SkillAssessmentShotData(float distanceToPin, float leftRightDistance, float shortLongDistance, TFlightData shotFlightData)
    {
        DistanceToPin = distanceToPin;
        LeftRightDistance = leftRightDistance;
        ShortLongDistance = shortLongDistance;
        ShotFlightData = shotFlightData;
    }
    public bool IsHit => DistanceToPin <= 15;
    public float DynamicHandicap => _dynamicHandicap;
    private float _dynamicHandicap;
    /// <summary>
    /// Calculate SA dynamic handicap
    /// </summary>
    /// <param name="targetDistanceYards">Distance between player and target</param>
    /// <returns>Dynamic handicap</returns>
    public float CalculateDynamicHandicap(float targetDistanceYards)
    {
        var t = DistanceToPin / targetDistanceYards;

        if (targetDistanceYards < 100f)
        {
            // alpha = [0.5+f(d)*0.005]
            var alpha = targetDistanceYards * 0.005f + 0.5f;
            t *= alpha;
        }
        
        t = Mathf.Clamp(t, 0f, 0.3f);
        // F(t) = A * t^2 + B * t - C
        _dynamicHandicap =  -214.29f * t * t + 254.74f * t - 13.994f;
        return _dynamicHandicap;
    }
}
#endif
