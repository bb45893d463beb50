/// <summary>
/// Target-practice challenge options: shots per round, score mode, distance to the bullseye centre
/// and target size.
/// </summary>
public class TargetPracticeChallengeSettings : UserChallengeSettings
{
    public int DistanceToBullseyeCenter
    {
        get;
        set;
    }

    public eTargetSize TargetSize
    {
        get;
        set;
    }

    public TargetPracticeChallengeSettings(eShotsPerRound shotsPerRound = eShotsPerRound.Three, 
                                           eScoreMode scoreMode = eScoreMode.Cumulative, 
                                           int distanceToBullseyeCenter = 155, 
                                           eTargetSize targetSize = eTargetSize.Easy) : base(eShotsPerRound.Three, eScoreMode.TopScore)
    {
        ShotsPerRound               = shotsPerRound;
        // The base gets TopScore, but this default is Cumulative, so new
        // TargetPracticeChallengeSettings() ends with Cumulative scoring, distance 155 and an Easy
        // target.
        ScoreMode                   = scoreMode;
        DistanceToBullseyeCenter    = distanceToBullseyeCenter;
        TargetSize                  = targetSize;
    }
}
