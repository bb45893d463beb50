/*
 * Holds one shot's flight data and its total and carry landing positions, which are fixed at
 * construction. ValueForSorting is a separate mutable field the constructor does not set.
 */
using UnityEngine;

public class BagMappingShotData
{
    public TFlightData ShotFlightData { get; }
    public Vector2 TotalBallPosition { get; }
    public Vector2 CarryBallPosition { get; }
    public float ValueForSorting;

    public BagMappingShotData(TFlightData flightData, Vector2 totalBallPosition, Vector2 carryBallPosition)
    {
        ShotFlightData = flightData;
        TotalBallPosition = totalBallPosition;
        CarryBallPosition = carryBallPosition;
    }

    public string GetTendency()
    {
        // Shape text comes from the static BagMappingPointSetup.GetTendency, using side spin and
        // handedness.
        return BagMappingPointSetup.GetTendency(ShotFlightData.sideSpin, ShotFlightData.isLefty);
    }

    /// <summary>
    /// Returns the chosen landing position minus the centre: (3, 152) against centre (1, 150) gives
    /// (2, 2).
    /// </summary>
    public Vector2 GetShotOffset(Vector2 centerPoint, bool isTotal)
    {
        var xOffset = (isTotal ? TotalBallPosition.x : CarryBallPosition.x) - centerPoint.x;
        var yOffset = (isTotal ? TotalBallPosition.y : CarryBallPosition.y) - centerPoint.y;
        return new Vector2(xOffset, yOffset);
    }
}
