/// <summary>
/// Hit or miss of a practice-area shot, stored as an int in Shot.ChallengeScoreDetail.
/// </summary>
public enum PracticeShotResult
{
    Miss = 0,
    Hit = 1
}
