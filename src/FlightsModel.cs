using System;
using System.Collections.Generic;

/// <summary>
/// The flights of the current session, oldest first.
/// </summary>
public class FlightsModel
{
    private readonly List<TFlightData> _flights = new List<TFlightData>();
    private bool _isReplay;

    public event Action<TFlightData> OnFlightWasDeleted;

    public IList<TFlightData> RecentFlights => _flights;

    /// <summary>
    /// The latest flight may be acted on (deleted) only when it exists and no replay is running.
    /// </summary>
    public bool IsLastFlightOk => _flights.Count > 0 && !_isReplay;

    public TFlightData GetMostRecentFlight()
    {
        return _flights.Count > 0 ? _flights[_flights.Count - 1] : null;
    }

    /// <summary>
    /// A copy, so callers may reorder it freely.
    /// </summary>
    public List<TFlightData> GetFlights()
    {
        return new List<TFlightData>(_flights);
    }

    /// <summary>
    /// Zero-based; null outside the list.
    /// </summary>
    public TFlightData GetFlightData(int index)
    {
        return index >= 0 && index < _flights.Count ? _flights[index] : null;
    }

    public void ClearAllData()
    {
        _flights.Clear();
    }

    public void UpdateIsReplayValue(bool isReplay)
    {
        _isReplay = isReplay;
    }

    internal void AddFlight(TFlightData flight)
    {
        _flights.Add(flight);
    }

    /// <summary>
    /// Listeners are told even when the flight is no longer held, so callers that trim their own
    /// lists through this event always make progress.
    /// </summary>
    internal void RemoveFlight(TFlightData flight)
    {
        _flights.Remove(flight);
        OnFlightWasDeleted?.Invoke(flight);
    }
}
