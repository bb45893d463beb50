/*
 * Builds full flight paths from shot data by delegating to the ball flight manager, and averages
 * several shots into one trajectory split at landing. The constructor stores itself in a static
 * field, so the static methods use the most recently constructed instance and need one to exist
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GenerateTrajectoryService
{
    private static GenerateTrajectoryService _instance;
    private CBallFlightManager _cBallFlightManager;
    
    public GenerateTrajectoryService(CBallFlightManager cBallFlightManager)
    {
        _instance = this;
        _cBallFlightManager = cBallFlightManager;
    }
    public List<TFlightPoint> GenerateMissingTrajectory(TFlightData data) {
        return _cBallFlightManager.GenerateMissingTrajectory(data);
    }
    
    public static List<TFlightPoint> GenerateTrajectory(TFlightData data) {
        return _instance.GenerateMissingTrajectory(data);
    }

    public static TFlightTrajectory CalculateAverageTrajectory(IList<TFlightData> shotList, int maxPoints = 100) {
        var shotpointlist = new List<List<TFlightPoint>>();

        foreach (TFlightData data in shotList) {
            var trajectory = _instance.GenerateMissingTrajectory(data);
            shotpointlist.Add(trajectory);
        }

        var apexTrajectories = new List<List<TFlightPoint>>();
        var postLandingTrajectories = new List<List<TFlightPoint>>();
        for (int i = 0; i < shotpointlist.Count; i++) {
            // The carry point is looked up with IndexOf, and the first part ends one point after
            // it. If the carry point is not found, IndexOf gives -1 and the first part holds a
            // single point.
            var carryIndex = shotpointlist[i].IndexOf(shotList[i].carryPoint);
            apexTrajectories.Add(shotpointlist[i].GetRange(0, carryIndex + 2));
            postLandingTrajectories.Add(shotpointlist[i].GetRange(carryIndex + 2, shotpointlist[i].Count - (carryIndex + 2)));
        }
        // Each part is resampled to the shortest list's length, capped at maxPoints, so every shot
        // contributes the same number of points; an empty shotList makes Min throw.
        int minApexCount = apexTrajectories.Min(list => list.Count);
        if (minApexCount > maxPoints) minApexCount = maxPoints;
        int minLandingCount = postLandingTrajectories.Min(list => list.Count);
        if (minLandingCount > maxPoints) minLandingCount = maxPoints;

        var avgApex = new List<Vector3>(new Vector3[minApexCount]);
        var avgLanding = new List<Vector3>(new Vector3[minLandingCount]);
        for (int i = 0; i < minApexCount; i++) {
            foreach (var trajectory in apexTrajectories) {
                // Index i maps proportionally into each longer list: with 30 points and a target
                // of 20 the ratio is 1.5, so i = 19 reads index 28.
                var ratio = (float)trajectory.Count / minApexCount;
                var index = (int)(i * ratio);
                avgApex[i] += trajectory[index].location;
            }
        }
        for (int i = 0; i < minLandingCount; i++) {
            foreach (var trajectory in postLandingTrajectories) {
                var ratio = (float)trajectory.Count / minLandingCount;
                var index = (int)(i * ratio);
                avgLanding[i] += trajectory[index].location;
            }
        }
        var avgApexList = new List<TFlightPoint>();
        // Dividing the summed locations by the shot count gives the mean, and the other
        // TFlightPoint fields keep their defaults.
        foreach (var point in avgApex) {
            avgApexList.Add(new TFlightPoint() {
                location = point / shotList.Count
            });
        }
        var avgLandingList = new List<TFlightPoint>();
        foreach (var point in avgLanding) {
            avgLandingList.Add(new TFlightPoint() {
                location = point / shotList.Count
            });
        }

        return new TFlightTrajectory(avgApexList, avgLandingList);
    }
}
