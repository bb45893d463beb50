/// <summary>
/// State of the flight the simulation is playing: the shot (or replay) the ball on the range is
/// flying.
/// </summary>
public class SimulationModel
{
    internal TFlightData CurrentFlight;
}
