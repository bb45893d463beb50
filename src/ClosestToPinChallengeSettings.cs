/// <summary>
/// Closest-to-pin challenge options: shots per round and score mode from the base settings, plus a
/// distance to the pin that defaults to 155.
/// </summary>
public class ClosestToPinChallengeSettings : UserChallengeSettings
{
    #region Dialog Related Settings

    public int DistanceToPin
    {
        get;
        set;
    }

    #endregion

    public ClosestToPinChallengeSettings(eShotsPerRound shotsPerRound       = eShotsPerRound.Three, 
                                         eScoreMode scoreMode               = eScoreMode.TopScore, 
                                         int distanceToPin                  = 155) : base(eShotsPerRound.Three, eScoreMode.TopScore)
    {
        // The base always receives Three and TopScore, so these assignments are what apply the
        // caller's arguments.
        ShotsPerRound           = shotsPerRound;
        ScoreMode               = scoreMode;
        DistanceToPin           = distanceToPin;
    }
}
