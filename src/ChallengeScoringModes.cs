/// <summary>
/// How a challenge ranks players: by each player's best shot, or by the sum of all shots. The
/// order matches eScoreMode.
/// </summary>
public enum ChallengeScoringModes
{
    TopScore,
    Cumulative
}
