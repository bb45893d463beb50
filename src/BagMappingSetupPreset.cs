/*
 * Holds a bag mapping setup that is saved with Newtonsoft JSON, along with a validity check, a
 * default preset and a value comparison between presets.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public class BagMappingSetupPreset : ISetupPreset, System.IEquatable<BagMappingSetupPreset>
{
    public string PresetName { get; set; }

    public int ShotsPerPoint { get; set; }

    public int BestShotsSelected { get; set; }

    public bool IsLefty { get; set; }

    public float IntendedGap { get; set; }

    public float GapTolerance { get; set; }

    public List<string> Clubs { get; set; }

    /// <summary>
    /// Left out of the JSON because it is computed. It needs a non-empty name, at least 3 shots per
    /// point, at least 3 best shots and at least one club.
    /// </summary>
    [JsonIgnore]
    public bool IsCorrect => !string.IsNullOrEmpty(PresetName)
        && ShotsPerPoint >= 3
        && BestShotsSelected >= 3
        && Clubs != null
        && Clubs.Count > 0;

    /// <summary>
    /// Default preset: 5 shots, 5 best, right-handed, a gap of 7 with tolerance 2, and thirteen
    /// club slots that all hold the undefined club's id.
    /// </summary>
    public static BagMappingSetupPreset GetDefault()
    {
        return new BagMappingSetupPreset
        {
            PresetName = "DEFAULT",
            ShotsPerPoint = 5,
            BestShotsSelected = 5,
            IsLefty = false,
            IntendedGap = 7f,
            GapTolerance = 2f,
            Clubs = new List<string> { Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId,
                Club.UndefinedClubInfo.UniqueId}

        };
    }

    /// <summary>
    /// Compares the club count and every setting except PresetName, then the clubs slot by slot.
    /// The same clubs in another order are therefore not equal, and floats must match exactly.
    /// </summary>
    public bool Equals(BagMappingSetupPreset other)
    {
        var b = Clubs.Count == other.Clubs.Count
            && ShotsPerPoint == other.ShotsPerPoint
            && BestShotsSelected == other.BestShotsSelected
            && IsLefty == other.IsLefty
            && IntendedGap == other.IntendedGap
            && GapTolerance == other.GapTolerance;
        if (!b)
        {
            return false;
        }

        for (var i = 0; i < Clubs.Count; i++)
        {
            b = b && Clubs[i] == other.Clubs[i];
        }
        return b;
    }
}
