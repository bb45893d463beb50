using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A single-player challenge read back from the database.
/// </summary>
public class ChallengeHistoryData
{
    /// <summary>
    /// Every shot's score in the order the shots were hit.
    /// </summary>
    public List<float> AllShotScores;

    /// <summary>
    /// In the current culture, as DateTime.Parse reads it.
    /// </summary>
    public string ChallengeStartTime;

    public float DistanceToPin;
    public ChallengeScoringModes ScoringMode;

    /// <summary>
    /// As CGameScoreCard.GetHighestScoreByPlayer scores a game: target practice and cumulative mode
    /// sum the scores (-1 when there are none), closest to pin takes the smallest positive score
    /// and the other challenges the largest score (0 when there are none).
    /// </summary>
    public float GetBestScore(TypesDB.ActivitySubType subType)
    {
        if (subType == TypesDB.ActivitySubType.TargetPractice || ScoringMode == ChallengeScoringModes.Cumulative)
        {
            var recorded = AllShotScores.Where(score => score >= 0).ToList();
            return recorded.Count > 0 ? recorded.Sum() : -1;
        }

        var positive = AllShotScores.Where(score => score > 0).ToList();
        if (positive.Count == 0)
        {
            return 0;
        }
        return subType == TypesDB.ActivitySubType.ClosestToPin ? positive.Min() : positive.Max();
    }
}
