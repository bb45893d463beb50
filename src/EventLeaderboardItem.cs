/// <summary>
/// Event leaderboard info representation
/// </summary>
public sealed class EventLeaderboardItem
{
    /// <summary>
    /// Displayed rank 
    /// </summary>
    public string Rank { get; }

    /// <summary>
    /// Player name
    /// </summary>
    public string PlayerName { get; }

    /// <summary>
    /// Formatted distance
    /// </summary>
    public string PinDistance { get; }

    /// <summary>
    /// Initializes new instance of <see cref="EventLeaderboardItem"/>
    /// </summary>
    /// <param name="rank">Rank</param>
    /// <param name="playerName">Player name</param>
    /// <param name="pinDistane">Pin distance</param>
    public EventLeaderboardItem(string rank, string playerName, string pinDistane)
    {
        // Values are stored exactly as passed; the rank and the pin distance stay preformatted
        // strings, so nothing here parses, sorts or validates them.
        Rank = rank;
        PlayerName = playerName;
        PinDistance = pinDistane;
    }
}
