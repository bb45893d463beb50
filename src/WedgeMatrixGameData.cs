/*
 * Holds a wedge matrix game's point setups and its start time, and can reset them or return them
 * ordered by distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class WedgeMatrixGameData
{
    private IList<WedgeMatrixPointSetup> _points;
    public DateTime GameStartTime { get; private set; }

    public IList<WedgeMatrixPointSetup> Points
    {
        get
        {
            return _points;
        }
    }

    public WedgeMatrixGameData(IList<WedgeMatrixPointSetup> points, DateTime startTime)
    {
        _points = points;
        GameStartTime = startTime;
    }

    /// <summary>
    /// When points already exist, only the club of each existing point is copied index by index,
    /// while swings and recorded shots stay. pointSetups must have at least as many entries as the
    /// current list.
    /// </summary>
    public void UpdateSetup(IList<WedgeMatrixPointSetup> pointSetups)
    {
        if (_points == null)
        {
            _points = pointSetups;
            return;
        }

        for (int i = 0; i < _points.Count; i++)
        {
            _points[i].ClubInfo = pointSetups[i].ClubInfo;
        }
    }

    public void Reset()
    {
        foreach (var point in _points)
        {
            point.Reset();
        }
        // Restarts the clock so a repeated game gets its own start time.
        GameStartTime = DateTime.Now.ToLocalTime();
    }

    /// <summary>
    /// Orders points ascending by the average carry of each point's largest swing, plus average
    /// roll when isTotal is true. Carries 60 and 55 with rolls 2 and 10 sort as 55, 60 by carry but
    /// as 60 (62), 55 (65) by total. The stored list keeps its order.
    /// </summary>
    public IList<WedgeMatrixPointSetup> GetSortedPoints(bool isTotal)
    {
        return _points.OrderBy(
            point =>
            {
                AvgShotsData avgShotsData = point.GetAvgData(point.GetMaxSwing());
                return isTotal ? avgShotsData.carryAvg + avgShotsData.rollAvg : avgShotsData.carryAvg;
            }
        ).ToList();
    }
}
