/*
 * Averages recent shot distances for the club and player of the most recent flight, converting
 * each value through UnitsConverter and rounding it per shot. Both methods filter RecentFlights
 * the same way and return 0 when the list is empty or nothing matches.
 */
using UnityEngine;

public class FlightsController
{
    private FlightsModel _flightsModel;
    private ClubModel _clubModel;
    private GameController _gameController;

    public FlightsController(FlightsModel flightsModel, ClubModel clubModel, GameController gameController)
    {
        this._flightsModel = flightsModel;
        this._clubModel = clubModel;
        this._gameController = gameController;
    }

    public float GetAVGTotalDistance()
    {
        // Returning here keeps GetMostRecentFlight from being read on an empty list.
        if (_flightsModel.RecentFlights.Count == 0)
            return 0f;
        
        var totalCarry = 0;
        var totalRoll = 0;
        var numberOfItems = 0;
        var mostRecentFlight = _flightsModel.GetMostRecentFlight();
        var clubInfo = mostRecentFlight.ClubInfo;
        var eventPlayer = mostRecentFlight.eventPlayer;
        foreach (var flightItem in _flightsModel.RecentFlights)
        {
            if (flightItem.ClubInfo.Equals(clubInfo))
            {
                // A flight with no event player counts toward any player's average.
                if (flightItem.eventPlayer == null || flightItem.eventPlayer.Equals(eventPlayer))
                {
                    var distanceCarry = UnitsConverter.Instance.GetDistance(flightItem.carry);
                    var distanceRoll = UnitsConverter.Instance.GetDistance(flightItem.roll);
                    totalCarry += Mathf.RoundToInt(distanceCarry);
                    totalRoll += Mathf.RoundToInt(distanceRoll);
                    numberOfItems += 1;    
                }
            }
        }
        // Per-shot whole numbers are summed and divided as integers: carries 150.4 and 152.6 round
        // to 150 and 153, and 303 / 2 gives 151, to which the roll average is added.
        return (numberOfItems == 0 ? 0 : totalCarry / numberOfItems) + (numberOfItems == 0 ? 0 : totalRoll / numberOfItems);
    }

    public float GetAVGTotalCarry()
    {
        if (_flightsModel.RecentFlights.Count == 0)
            return 0f;
        
        var totalCarry = 0;
        var numberOfItems = 0;
        var mostRecentFlight = _flightsModel.GetMostRecentFlight();
        var clubInfo = mostRecentFlight.ClubInfo;
        var eventPlayer = mostRecentFlight.eventPlayer;
        foreach (var flightItem in _flightsModel.RecentFlights)
        {
            if (flightItem.ClubInfo.Equals(clubInfo))
            {
                if (flightItem.eventPlayer == null || flightItem.eventPlayer.Equals(eventPlayer))
                {
                    var distanceCarry = UnitsConverter.Instance.GetDistance(flightItem.carry);
                    totalCarry += Mathf.RoundToInt(distanceCarry);
                    numberOfItems += 1;    
                }
            }
        }

        // Float division keeps the fraction here: the same 303 over 2 shots yields 151.5.
        return numberOfItems != 0 ? totalCarry / (float) numberOfItems : 0;
    }
}
