/*
 * Serializable club record whose field names match the API payload. LastModified turns the
 * modified string into a DateTime.
 */
using System;

[Serializable]
public class UserClubApiModel
{
    public int id;
    public string modified;
    public int cell;
    public string brand;
    public string model;
    public string club_type_id;

    #region Helpers

    public DateTime LastModified()
    {
        // A null, empty or unparsable timestamp returns GetDateTimeFromEposh(0) instead of
        // throwing.
        if (String.IsNullOrEmpty(modified) || !DateTime.TryParse(modified, out var date))
        {
            return TimeUtilities.GetDateTimeFromEposh(0);
        }

        return date;
    }
    #endregion
}
