/*
 * Turns stored practice-green shots into PerformanceData summaries for performance screens.
 * GetPerformanceDatas first sorts activities into fixed-distance and randomizer groups by
 * comparing their min and max target distance. Deleted shots are dropped, and the remaining shots
 * are grouped by game-type data and then by target field. Fixed-distance shots are further split
 * by club name and by whole-number distance. Each final group becomes one summary that counts
 * hits, misses and accuracy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;

public static class PraciceAreaTools
{
    /// <summary>
    /// Precondition: shotList is non-empty, because the distances are read from its first shot. Any
    /// result other than Hit counts as a miss; for example, 3 hits in 4 shots gives Misses 1 and
    /// Accuracy 0.75.
    /// </summary>
    public static PerformanceData GetPerformance(List<Shot> shotList, int fieldTypeIdx, string activityAdditionalData)
    {
        var hitsCount = shotList.Count(shotData => shotData.ChallengeScoreDetail == (int) PracticeShotResult.Hit);
        var missesCount = shotList.Count - hitsCount;
        // activityAdditionalData is the group key from SplitShotsByGameType, read as JSON for its
        // GameType field.
        var item = new JSONObject(activityAdditionalData);
        var gameData = "";
        item.GetField(ref gameData, "GameType");
        var practiceAreaGameType = PracticeAreaGameType.PracticeGreens;
        // A missing or empty GameType defaults to PracticeGreens. Enum.Parse throws on a name that
        // is not in PracticeAreaGameType.
        if (!string.IsNullOrEmpty(gameData))
        {
            practiceAreaGameType = (PracticeAreaGameType) Enum.Parse(typeof(PracticeAreaGameType), gameData);
        }

        return new PerformanceData
        {
            FieldType = PracticeAreaFieldExtensions.FromIndexToPracticeAreaField(fieldTypeIdx),
            MinDistance = shotList[0].Activity.MinTargetDistance,
            MaxDistance = shotList[0].Activity.MaxTargetDistance,
            Shots = new List<Shot>(shotList),
            Hits = hitsCount,
            Misses = missesCount,
            Accuracy = (float) hitsCount / shotList.Count,
            GameType = practiceAreaGameType
        };
    }

    /// <summary>
    /// Keeps the order of the input.
    /// </summary>
    public static List<Shot> WithoutDeletedShots(IEnumerable<Shot> shotList)
    {
        return shotList.Where(shotData => !shotData.IsDeleted).ToList();
    }

    /// <summary>
    /// Fixed-distance summaries are added to the list before randomizer summaries.
    /// </summary>
    public static List<PerformanceData> GetPerformanceDatas(IEnumerable<Activity> activities)
    {
        var performanceDatas = new List<PerformanceData>();
        // Near-equal min and max distances mark a fixed-distance activity.
        FillPerformanceForStandardMode(activities.Where(a => a.MinTargetDistance.NearEquals(a.MaxTargetDistance)).SelectMany(a => a.Shots).ToList(), performanceDatas);
        FillPerformanceForRandomizerMode(activities.Where(a => !a.MinTargetDistance.NearEquals(a.MaxTargetDistance)).SelectMany(a => a.Shots).ToList(), performanceDatas);
        return performanceDatas;
    }

    private static void FillPerformanceForStandardMode(List<Shot> shots, List<PerformanceData> performanceToFill)
    {
        // Maps each field enum value to its index, which SplitShotsByTargetField uses as a list
        // slot.
        var subIds = new Dictionary<int, int>();
        foreach (PracticeAreaFieldType fieldType in Enum.GetValues(typeof(PracticeAreaFieldType)))
        {
            subIds.Add((int) fieldType, fieldType.ToIndex());
        }

        foreach (var shotsForGameType in SplitShotsByGameType(WithoutDeletedShots(shots)))
        {
            foreach (var shotsByTargetField in SplitShotsByTargetField(shotsForGameType.Value, subIds))
            {
                // A null slot is a field with no shots.
                if (shotsByTargetField == null)
                    continue;
                foreach (var shotsForClub in SplitShotsByClubName(shotsByTargetField))
                {
                    foreach (var shotsForDistance in SplitShotsByDistance(shotsForClub.Value))
                    {
                        // The field index is read back from the group's first shot, since every
                        // shot in a slot shares that field.
                        var performance = GetPerformance(shotsForDistance.Value, ((PracticeAreaFieldType) shotsForDistance.Value[0].Activity.SubTypeId).ToIndex(), shotsForGameType.Key);

                        performanceToFill.Add(performance);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike fixed-distance mode, shots here are not split by club or distance, so one summary
    /// covers a whole field across its distance range.
    /// </summary>
    private static void FillPerformanceForRandomizerMode(List<Shot> shots, List<PerformanceData> performanceToFill)
    {
        var subIds = new Dictionary<int, int>();
        foreach (PracticeAreaFieldType fieldType in Enum.GetValues(typeof(PracticeAreaFieldType)))
        {
            subIds.Add((int) fieldType, fieldType.ToIndex());
        }

        foreach (var shotsForGameType in SplitShotsByGameType(WithoutDeletedShots(shots)))
        {
            foreach (var shotsByTargetField in SplitShotsByTargetField(shotsForGameType.Value, subIds))
            {
                if (shotsByTargetField == null)
                    continue;

                // The field index is read from the first shot, the same way as in
                // FillPerformanceForStandardMode.
                var performance = GetPerformance(shotsByTargetField, ((PracticeAreaFieldType) shotsByTargetField[0].Activity.SubTypeId).ToIndex(), shotsForGameType.Key);

                performanceToFill.Add(performance);
            }
        }
    }

    /// <summary>
    /// Groups by the activity's raw additional-data text, with escaped quotes turned into plain
    /// quotes so escaped and unescaped copies share a key. Activities without data go under
    /// "Empty". Texts that differ only in formatting form separate groups.
    /// </summary>
    public static Dictionary<string, List<Shot>> SplitShotsByGameType(List<Shot> shotList)
    {
        var game2Shot = new Dictionary<string, List<Shot>>();
        foreach (var shot in shotList)
        {
            var empty = "Empty";
            if (!string.IsNullOrEmpty(shot.Activity.AdditionalData))
            {
                empty = shot.Activity.AdditionalData.Replace("\\\"", "\"");
            }

            if (!game2Shot.ContainsKey(empty))
            {
                game2Shot.Add(empty, new List<Shot>());
            }

            game2Shot[empty].Add(shot);
        }

        return game2Shot;
    }
    
    /// <summary>
    /// Returns one slot per map entry, in index order, with null where no shot uses that field.
    /// Every shot's SubTypeId must be a key of the map, and every mapped index must be below the
    /// map's count, or the lookup or indexing throws.
    /// </summary>
    public static List<List<Shot>> SplitShotsByTargetField(List<Shot> shotList, Dictionary<int, int> activitySubTypeToIndexMap)
    {
        int targetFieldsCount = activitySubTypeToIndexMap.Count;
        var sub2Shot = new List<List<Shot>>(targetFieldsCount);
        for (int i = 0; i < targetFieldsCount; i++)
        {
            sub2Shot.Add(null);
        }

        foreach (var shot in shotList)
        {
            int targetField = activitySubTypeToIndexMap[shot.Activity.SubTypeId];
            if (sub2Shot[targetField] != null)
            {
                sub2Shot[targetField].Add(shot);
            }
            else
            {
                sub2Shot[targetField] = new List<Shot> {shot};
            }
        }

        return sub2Shot;
    }
    
    /// <summary>
    /// Groups keep the order in which each club name first appears.
    /// </summary>
    public static Dictionary<string, List<Shot>> SplitShotsByClubName(List<Shot> shotList)
    {
        var club2Shot = new Dictionary<string, List<Shot>>();
        foreach (var shot in shotList)
        {
            if (club2Shot.ContainsKey(shot.ClubName))
            {
                club2Shot[shot.ClubName].Add(shot);
            }
            else
            {
                club2Shot.Add(shot.ClubName, new List<Shot> {shot});
            }
        }

        return club2Shot;
    }

    /// <summary>
    /// Distances are cut toward zero by the int cast, so 149.2 and 149.7 both fall into group 149.
    /// </summary>
    public static Dictionary<int, List<Shot>> SplitShotsByDistance(List<Shot> shotList)
    {
        var distance2Shot = new Dictionary<int, List<Shot>>();
        foreach (var shot in shotList)
        {
           int distance = (int)shot.Activity.DistanceToTarget;
            if (distance2Shot.ContainsKey(distance))
            {
                distance2Shot[distance].Add(shot);
            }
            else
            {
                distance2Shot.Add(distance, new List<Shot> {shot});
            }
        }

        return distance2Shot;
    }
}
