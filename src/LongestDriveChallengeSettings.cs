/// <summary>
/// Longest-drive challenge options: shots per round and score mode from the base settings, plus a
/// range width that defaults to Easy.
/// </summary>
public class LongestDriveChallengeSettings : UserChallengeSettings
{
    public eRangeWidth RangeWidth
    {
        get;
        set;
    }

    public LongestDriveChallengeSettings(eShotsPerRound shotsPerRound = eShotsPerRound.Three, 
                                         eScoreMode scoreMode = eScoreMode.TopScore, 
                                         eRangeWidth rangeWidth = eRangeWidth.Easy) : base(eShotsPerRound.Three, eScoreMode.TopScore)
    {
        // These overwrite the fixed values handed to the base constructor.
        ShotsPerRound   = shotsPerRound;
        ScoreMode       = scoreMode;
        RangeWidth      = rangeWidth;
    }
}
