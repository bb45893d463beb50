/*
 * Get adds each field of every shot into a new AvgShotsData, then divides every sum by the shot
 * count. Distances and speeds go through UnitsConverter.Instance before they are added; spins,
 * angles and flight time are added as stored. A null or empty list returns the zeroed object
 * before the converter is read.
 */
using System.Collections.Generic;

/// <summary>
/// Per-field averages of a set of shots. Distances and speeds are in the current display units,
/// as the single-shot rows show them; partner (3p) club values are used where a shot has them.
/// </summary>
public class AvgShotsData
{
    public float carryAvg;
    public float rollAvg;
    public float offlineAvg;
    public float backSpinAvg;
    public float sideSpinAvg;
    public float totalSpinAvg;
    public float spinAxisAvg;
    public float ballSpdAvg;
    public float clubSpdAvg;
    public float launchAngleAvg;
    public float sideAngleAvg;
    public float flightAvg;
    public float descentAvg;
    public float heightAvg;
    public float ptiAvg;
    public float attackAngleAvg;
    public float dynamicLoftAvg;
    public float swingPathAvg;
    public float faceToPathAvg;

    /// <summary>
    /// An empty list gives all zeros.
    /// </summary>
    public static AvgShotsData Get(IList<TFlightData> shots)
    {
        var avg = new AvgShotsData();
        if (shots == null || shots.Count == 0)
        {
            return avg;
        }

        // The converter is read once and used for every shot, so all the sums share the same
        // display units.
        var units = UnitsConverter.Instance;
        foreach (var shot in shots)
        {
            avg.carryAvg += units.GetDistance(shot.carry);
            avg.rollAvg += units.GetDistance(shot.roll);
            avg.offlineAvg += units.GetDistance(shot.offline);
            avg.heightAvg += units.GetDistance(shot.maxHeight);
            avg.ballSpdAvg += units.GetSpeed(shot.totalSpeedMPH);
            // The partner club speed is used when present, otherwise clubSpeed; either one is
            // converted like ball speed.
            avg.clubSpdAvg += units.GetSpeed(shot.clubHeadSpeed3p ?? shot.clubSpeed);
            avg.backSpinAvg += shot.backSpin;
            avg.sideSpinAvg += shot.sideSpin;
            avg.totalSpinAvg += shot.totalSpin;
            avg.spinAxisAvg += shot.spinAxis;
            avg.launchAngleAvg += shot.launchAngle;
            avg.sideAngleAvg += shot.side;
            avg.flightAvg += shot.travelTime;
            avg.descentAvg += shot.descentAngle;
            // With a partner club speed, this is ball speed over that club speed, both raw mph
            // (150 / 100 gives 1.5), so the result does not depend on display units. Without one,
            // the shot's stored smashFactor is added.
            avg.ptiAvg += shot.clubHeadSpeed3p.HasValue ? shot.totalSpeedMPH / shot.clubHeadSpeed3p.Value : shot.smashFactor;
            avg.attackAngleAvg += shot.attackAngle3p ?? shot.attackAngle;
            avg.dynamicLoftAvg += shot.dynamicLoft3p ?? shot.dynamicLoft;
            avg.swingPathAvg += shot.swingPath3p ?? shot.swingPath;
            // A shot without a partner face-to-path value adds its faceAngle here.
            avg.faceToPathAvg += shot.faceToPath3p ?? shot.faceAngle;
        }

        // The count is a float, so every division is floating-point: carry sums of 450 over 3
        // shots give 150.
        float count = shots.Count;
        avg.carryAvg /= count;
        avg.rollAvg /= count;
        avg.offlineAvg /= count;
        avg.heightAvg /= count;
        avg.ballSpdAvg /= count;
        avg.clubSpdAvg /= count;
        avg.backSpinAvg /= count;
        avg.sideSpinAvg /= count;
        avg.totalSpinAvg /= count;
        avg.spinAxisAvg /= count;
        avg.launchAngleAvg /= count;
        avg.sideAngleAvg /= count;
        avg.flightAvg /= count;
        avg.descentAvg /= count;
        avg.ptiAvg /= count;
        avg.attackAngleAvg /= count;
        avg.dynamicLoftAvg /= count;
        avg.swingPathAvg /= count;
        avg.faceToPathAvg /= count;
        return avg;
    }
}
