/*
 * Holds a saved setup for a wedge matrix session: name, shots per point, best shots kept,
 * handedness, club ids, swing types and the total flag. IsCorrect checks whether a preset can be
 * used and is left out of JSON. GetDefault builds the standard preset, and Equals compares presets
 * field by field and item by item.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class WedgeMatrixSetupPreset : ISetupPreset, IEquatable<WedgeMatrixSetupPreset>
{
    public string PresetName { get; set; }

    public int ShotsPerPoint { get; set; }

    public int BestShotsSelected { get; set; }

    public bool IsLefty { get; set; }

    public List<string> Clubs { get; set; }

    public List<SwingTypes> SwingTypeList { get; set; }

    /// <summary>
    /// Requires a non-empty name, at least 3 shots per point and 3 best shots, and non-empty club
    /// and swing type lists.
    /// </summary>
    [JsonIgnore] public bool IsCorrect => !String.IsNullOrEmpty(PresetName) && ShotsPerPoint >= 3 &&
                                          BestShotsSelected >= 3 &&
                                          Clubs != null && Clubs.Count > 0 && SwingTypeList != null &&
                                          SwingTypeList.Count > 0;

    public bool IsTotal { get; set; }

    /// <summary>
    /// The default uses four wedges by unique id, four swing types, 5 shots with 5 kept, and total
    /// on.
    /// </summary>
    public static WedgeMatrixSetupPreset GetDefault() {
        return new WedgeMatrixSetupPreset {
            PresetName = "DEFAULT",
            ShotsPerPoint = 5,
            BestShotsSelected = 5,
            IsLefty = false,
            IsTotal = true,
            Clubs = new List<string> { Club.GetClubInfoByName("LW").UniqueId, Club.GetClubInfoByName("SW").UniqueId, Club.GetClubInfoByName("GW").UniqueId, Club.GetClubInfoByName("PW").UniqueId },
            SwingTypeList = new List<SwingTypes> { SwingTypes.OneQuarter, SwingTypes.Half, SwingTypes.ThreeQuarters, SwingTypes.Full }
        };
    }

    /// <summary>
    /// PresetName and IsTotal are not compared, so presets that differ only in those count as
    /// equal. Counts are checked first, then items in order, so the same clubs in another order are
    /// not equal.
    /// </summary>
    public bool Equals(WedgeMatrixSetupPreset other) {
        bool result = (Clubs == null && other.Clubs == null || Clubs.Count == other.Clubs.Count) &&
                      ShotsPerPoint == other.ShotsPerPoint &&
                      BestShotsSelected == other.BestShotsSelected && IsLefty == other.IsLefty &&
                      (SwingTypeList == null && other.SwingTypeList == null ||
                       SwingTypeList.Count == other.SwingTypeList.Count);
        if (!result)
            return false;

        // The loops run only when both lists exist, and the matched counts keep every index in
        // range.
        if (Clubs != null && other.Clubs != null) {
            for (var i = 0; i < Clubs.Count; i++) {
                result = result && Clubs[i] == other.Clubs[i];
            }
        }

        if (SwingTypeList != null && other.SwingTypeList != null) {
            for (var i = 0; i < SwingTypeList.Count; i++) {
                result = result && SwingTypeList[i] == other.SwingTypeList[i];
            }
        }

        return result;
    }
}
