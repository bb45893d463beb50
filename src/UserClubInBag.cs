/*
 * Pairs a club with its slot, cellNum. Setting ClubId looks up the club through
 * DataEntry.GetInstance, while Club itself is excluded from serialization. Ordering follows the
 * clubs' ClubInfo comparison, and a null item comes first.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserClubInBag : IComparable<UserClubInBag>
{
    public int cellNum { get; set; }

    [NonSerialized] public UserClub Club;

    public int ClubId
    {
        get { return Club.Id; }
        set { Club = Data.DataEntry.GetInstance<UserClub>(value); }
    }

    public int CompareTo(UserClubInBag other)
    {
        if (other == null)
        {
            return 1;
        }
        return Club.ClubInfo.CompareTo(other.Club.ClubInfo);
    }
}

public class UserClubInBagComparer : IComparer<UserClubInBag>
{
    public int Compare(UserClubInBag x, UserClubInBag y)
    {
        return x.CompareTo(y);
    }
}
