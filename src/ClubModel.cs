/*
 * Tracks the selected club and the clubs used in a session, and gives each used club a color index
 * that stays the same until Reset. CurrentClub raises OnCurrentClubUpdated only on a change.
 * AddToUsedClubs records clubs and colors, and CheckClubsAfterShotRemoval prunes the used list
 * against the remaining shots. The getters also answer for clubs not seen yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ClubModel : IClubModel
{
    public event Action<ClubInfo> OnCurrentClubUpdated;

    private ClubInfo _currentClub;
    private readonly List<ClubInfo> _usedClubs = new List<ClubInfo>();
    private readonly List<UsedClubInfo> _usedClubsColors = new List<UsedClubInfo>();
    private int _nextClubColorIndex = 0;

    public ClubInfo CurrentClub
    {
        get { return _currentClub; }
        set
        {
            // Assigning an equal club returns early, so listeners are not notified again for the
            // same club.
            if (value.Equals(_currentClub)) return;
            _currentClub = value;

            if (OnCurrentClubUpdated != null)
            {
                OnCurrentClubUpdated(_currentClub);
            }
        }
    }

    public IList<ClubInfo> UsedClubs
    {
        get
        {
            return _usedClubs;
        }
    }

    public IList<UsedClubInfo> UsedClubsColors
    {
        get
        {
            return _usedClubsColors;
        }
    }

    public bool CheckClubUsed(ClubInfo club)
    {
        return _usedClubs.Contains(club);
    }

    public void AddToUsedClubs(ClubInfo club)
    {
        if (!_usedClubs.Contains(club))
            _usedClubs.Add(club);

        // A color is handed out only the first time a club is seen, so colors run 0, 1, 2 in
        // first-use order.
        List<UsedClubInfo> clubsColors = _usedClubsColors.FindAll(x => x.Info.Equals(club) == true);
        if (clubsColors.Count == 0)
        {
            _usedClubsColors.Add(new UsedClubInfo { Color = _nextClubColorIndex, Info = club });
            _nextClubColorIndex++;
        }
    }

    public void CheckClubsAfterShotRemoval(List<TFlightData> shots)
    {
        for (int i = 0; i < _usedClubs.Count; i++)
        {
            bool isFounded = false;
            for (int j = 0; j < shots.Count; j++)
            {
                if (shots[j].ClubInfo.Equals(_usedClubs[i]))
                {
                    isFounded = true;
                    break;
                }
            }

            if (!isFounded)
            {
                // Only the used list is pruned and the color list keeps its entry, so a club used
                // again gets its first color back. Decrementing i re-checks the element shifted
                // into slot i.
                _usedClubs.RemoveAt(i);
                i--;
            }
        }
    }

    public void Reset()
    {
        _usedClubs.Clear();
        _usedClubsColors.Clear();
        _nextClubColorIndex = 0;
    }

    /// <summary>
    /// An unknown club gets the color the next new club would receive: after A and B are added
    /// (colors 0 and 1), club C returns 2.
    /// </summary>
    public int GetClubsColor(ClubInfo club)
    {
        List<UsedClubInfo> clubsColors = _usedClubsColors.FindAll(x => x.Info.Equals(club) == true);
        return clubsColors.Count > 0 ? clubsColors.FirstOrDefault().Color : _nextClubColorIndex;
    }

    public int GetClubsIndex(ClubInfo club)
    {
        return _usedClubs.IndexOf(club) < 0 ? _usedClubs.Count : _usedClubs.IndexOf(club);
    }
}
