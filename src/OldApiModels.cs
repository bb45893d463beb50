/*
 * Serializable shapes of the bag and club JSON exchanged with the server, with helpers to compare
 * clubs and to find when a bag last changed.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListBagsModel
{
    public OldApiBagModel[] bags;
}

[Serializable]
public class OldApiBagModel
{
    public int id { get; set; }
    public string name { get; set; }
    public int is_default { get; set; }
    public int active { get; set; }
    public List<OldApiClubModel> clubs { get; set; }

    /// <summary>
    /// Returns the latest club modification time, or the epoch-zero time when there are no clubs.
    /// </summary>
    public DateTime LastModified()
    {
        var lastModified = TimeUtilities.GetDateTimeFromEposh(0);
        if (clubs == null || clubs.Count == 0)
        {
            return lastModified;
        }

        foreach (var club in clubs)
        {
            // Each club's time comes from its own LastModified, which is already converted to
            // local time.
            var clubModified = club.LastModified();
            if (clubModified > lastModified)
            {
                lastModified = clubModified;
            }
        }

        return lastModified;
    }
}

[Serializable]
public class OldApiClubModel
{
    public string type { get; set; }
    public int id { get; set; }
    public int? slot { get; set; }
    public string alt_brand { get; set; }
    public string alt_model { get; set; }
    public int? last_modified { get; set; }
    public float loft { get; set; }

    public bool EqualsTo(OldApiClubModel other)
    {
        // Type and brand are compared without regard to case through ToUpper, and models are
        // compared only when both match.
        if (type.ToUpper() == other.type.ToUpper() && alt_brand.ToUpper() == other.alt_brand.ToUpper())
        {
            // A null model on both sides counts as equal. Otherwise the upper-cased CheckNULL
            // results must match.
            var model      = alt_model == null ? null : ExtensionsMethods.CheckNULL(alt_model)?.ToUpper();
            var otherModel = other.alt_model == null ? null : ExtensionsMethods.CheckNULL(other.alt_model)?.ToUpper();
            return model == otherModel;
        }

        return false;
    }

    public bool EqualsTo(UserClub userClub)
    {
        // Follows the same rule as the other overload, checked against the UserClub's
        // ClubInfo.ClubId, Brand and Model.
        if (type.ToUpper() == userClub.ClubInfo.ClubId.ToUpper() && alt_brand.ToUpper() == userClub.Brand.ToUpper())
        {
            var model = alt_model == null ? null : ExtensionsMethods.CheckNULL(alt_model)?.ToUpper();
            return model == userClub.Model.ToUpper();
        }

        return false;
    }

    public DateTime LastModified()
    {
        var modified = TimeUtilities.GetDateTimeFromEposh(0);
        if (last_modified.HasValue)
        {
            modified = TimeUtilities.GetDateTimeFromEposh(last_modified.Value);
        }

        // Treats the stored value as UTC and converts it to local time, the reverse of the
        // local-to-UTC step in EquipmentApi.UpdateBag.
        return TimeZoneInfo.ConvertTimeFromUtc(modified, TimeZoneInfo.Local);
    }
}
