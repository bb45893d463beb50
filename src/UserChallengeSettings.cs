/// <summary>
/// Settings a player chose for one challenge type, kept for the session. The challenge setup
/// switches are two-state sliders: a value below 0.5 is the first option (three shots, lefty, top
/// score), anything else the second.
/// </summary>
public class UserChallengeSettings
{
    /// <summary>
    /// None until the player sets the handedness switch for this challenge.
    /// </summary>
    private ePlayerHandedness _playerHandedness = ePlayerHandedness.None;

    public eShotsPerRound ShotsPerRound { get; set; }

    public eScoreMode ScoreMode { get; set; }

    public UserChallengeSettings(eShotsPerRound shotsPerRound, eScoreMode scoreMode)
    {
        ShotsPerRound = shotsPerRound;
        ScoreMode = scoreMode;
    }

    public float GetShotsPerRoundSwitchValue()
    {
        return ShotsPerRound == eShotsPerRound.Three ? 0f : 1f;
    }

    public void AssignShotsPerRound(float switchValue)
    {
        ShotsPerRound = switchValue < 0.5f ? eShotsPerRound.Three : eShotsPerRound.Six;
    }

    /// <summary>
    /// -1 when no handedness was chosen, so the caller falls back to the player's own.
    /// </summary>
    public float GetPlayerHandednessSwitchValue()
    {
        switch (_playerHandedness)
        {
            case ePlayerHandedness.Lefty:
                return 0f;
            case ePlayerHandedness.Righty:
                return 1f;
            default:
                return -1f;
        }
    }

    public void AssignPlayerHandedness(float switchValue)
    {
        _playerHandedness = switchValue < 0.5f ? ePlayerHandedness.Lefty : ePlayerHandedness.Righty;
    }

    public float GetScoreModeSwitchValue()
    {
        return ScoreMode == eScoreMode.TopScore ? 0f : 1f;
    }

    public void AssignScoreMode(float switchValue)
    {
        ScoreMode = switchValue < 0.5f ? eScoreMode.TopScore : eScoreMode.Cumulative;
    }
}
