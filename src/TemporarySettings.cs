/// <summary>
/// Groups one default-built settings object for each challenge type. The getters have no setters,
/// so each reference is fixed at construction, but the objects' own properties stay mutable.
/// </summary>
public class TemporarySettings
{
    public ClosestToPinChallengeSettings ClosestToPinChallengeSettings
    {
        get;
    }

    public TargetPracticeChallengeSettings TargetPracticeChallengeSettings
    {
        get;
    }

    public LongestDriveChallengeSettings LongestDriveChallengeSettings
    {
        get;
    }

    public TemporarySettings()
    {
        ClosestToPinChallengeSettings      = new ClosestToPinChallengeSettings();
        TargetPracticeChallengeSettings    = new TargetPracticeChallengeSettings();
        LongestDriveChallengeSettings      = new LongestDriveChallengeSettings();
    }
}
