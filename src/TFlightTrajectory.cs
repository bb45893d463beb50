using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A trajectory split at the landing point: the flight up to the first bounce, and that flight
/// followed by the roll.
/// </summary>
public class TFlightTrajectory
{
    public IList<TFlightPoint> CarryTrajectory { get; }

    public IList<TFlightPoint> TotalTrajectory { get; }

    public TFlightTrajectory(List<TFlightPoint> carryTrajectory, List<TFlightPoint> rollTrajectory)
    {
        CarryTrajectory = carryTrajectory;
        TotalTrajectory = carryTrajectory.Concat(rollTrajectory).ToList();
    }
}
