/*
 * Keeps a flat table of per-round scores for every player and turns it into ranked results for
 * display. SetUp copies the player list and calls ResetLeaderboard, which lays out roundsToPlay
 * entries per player, so a player's round lives at playerIdx * roundsToPlay + round.
 * AddTrackSheetScore fills entries, and a score of -1 marks a round with nothing recorded.
 * CreateFinalResultsByScore sorts a copy of the entries and reorders the ranked player list,
 * either by summed scores or by each player's best single entry. The place and rank getters read
 * those results and return fallback values until it has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// the list of players is passed in at the starting of a new game
/// The scoreCard constructs an assembly of scores indexible by player and round and can be used both to track the scores of the active players,
/// as well as a presentation aide to show scores recorded in the past by other players
/// The scores can also be ordered according to their valuation (closest to pin, etc) without having to re-arrange the score list or the players
/// so that both the orignal ordering as well as the sorted one (according to score) is available at all times.
/// 
/// currently the scorecard cannot handle multiple score types e.g. IN_YARDS AND IN_PTS.. if needed the ScoreCard could cache it's score type, but I don't see a use for this
/// </summary>
public class CGameScoreCard
{
    public enum POINTS_TYPE { YARDS = 0, POINTS = 1, INCHES = 2, STROKES = 3 };
    private enum SORT {PRECEEDS = 1, SAME_LEVEL = 0, FOLLOWS = -1}
    public enum SORT_DIRECTION { ASCENDING, DESCENDING};

    /// <summary>
    /// One cell of the score table; the constructor's score of -1 and date of invalidEntry mark a
    /// round with nothing recorded, and the getters and filters below skip negative scores for that
    /// reason.
    /// </summary>
    private class CLeaderboardEntry : IComparable<CLeaderboardEntry>
    {
        public CLeaderboardEntry()
        {
            playerName = "NoName";
            score = -1;
            dateTime = invalidEntry;
        }

        public String dateTime { get; set; }
        private String dateAndTime;
        public string playerName;
        public float score;

        /// <summary>
        /// Higher scores come first (returns -1 when this score is larger); scores that NearEquals
        /// treats as equal to 4 places give 0, and a null other sorts first.
        /// </summary>
        public int CompareTo(CLeaderboardEntry other)
        {
            if (other == null) return 1;
            if(score.NearEquals(other.score, 4)) return 0;
            return ((score > other.score) ? -1 : 1);
        }
    }

    /// <summary>
    /// used to walk the sorted player list backwards
    /// </summary>
    private class CReverseComparer : IComparer<CLeaderboardEntry>
    {
        /// <summary>
        /// Used for ascending order: lower scores come first, and any negative score is placed
        /// after a non-negative one, so rounds with nothing recorded end up at the bottom.
        /// </summary>
        public int Compare(CLeaderboardEntry A, CLeaderboardEntry B)
        {
            if (A == null) return -1;
            if (B == null) return +1;
            if (A.score.NearEquals(B.score, 4)) return 0;
            if (A.score < 0) return +1; // projectile was enforced OB BUT KEPT IN POSITION WE WANT THIS ON TOP 
            if (B.score < 0) return -1;
            if (A.score < B.score) return -1;
            return 1;
        }
    }
    
    /// <summary>
    /// Flat table in player-then-round order; its length is always players times roundsToPlay, and
    /// the index arithmetic in the getters relies on that.
    /// </summary>
    private List<CLeaderboardEntry> _playerScores;
    /// <summary>
    /// Null until CreateFinalResultsByScore runs; the leaderboard place getters test it to tell
    /// whether results exist.
    /// </summary>
    private List<CLeaderboardEntry> _sortedPlayerScores;
    /// <summary>
    /// Set only by CreateFinalResultsByScore; until then it holds ASCENDING, the enum's default
    /// value.
    /// </summary>
    private SORT_DIRECTION sortDirection;

    public const string invalidEntry = "InvalidEntry";
    private const string dateFormat = "MM/dd/yyyy";
    public POINTS_TYPE pointsType { get; private set; }
    private int roundsToPlay;
    private List<PLAYER> _originPlayerList;
    private int iEntries;

    //---------------- RANKED PLAYERS LIST ---------------//
    private List<PLAYER> _rankedPlayers;
    public string player1_Name
    { get { return _rankedPlayers.Count > 0 ? _rankedPlayers[0].Name : string.Empty; } }

    public IList<PLAYER> RankedPlayers
    {
        get { return _rankedPlayers.AsReadOnly(); }
    }
    
    public float DistanceToPin { get; private set; }

    public static string GetFormattedScoreWithUnits(float score, POINTS_TYPE scoreType)
    {
        switch (scoreType)
        {
            case POINTS_TYPE.YARDS:
                // INCHES is left without a suffix because GetFormattedScore already adds its own
                // feet/inches marks or metre abbreviation; STROKES and any other type give an
                // empty string.
                return string.Format("{0} {1}", GetFormattedScore(score, scoreType), UnitsConverter.CurrentDistanceUnitsShort);
            case POINTS_TYPE.POINTS:
                return string.Format("{0} {1}", GetFormattedScore(score, scoreType), LocalizationManager.GetLocalizedString("ChallengesMisc_Pts"));
            case POINTS_TYPE.INCHES:
                return GetFormattedScore(score, scoreType);
            default:
                return "";
        }
    }

    public static string GetFormattedScore(float score, POINTS_TYPE scoreType)
    {
        switch (scoreType)
        {
            case POINTS_TYPE.YARDS:
                return string.Format("{0:F0}", score);
            case POINTS_TYPE.POINTS:
                return string.Format("{0}", score);
            case POINTS_TYPE.INCHES:
                // feet and inches
                if (UnitsConverter.Instance.IsMetricsEnabled)
                {
                    var meters = UnitsConverter.Instance.GetDistance(score);
                    return string.Format("{0:F2}{1}", meters, UnitsConverter.Instance.GetUnits("Units_MetersAbbr"));
                }
                else
                {
                    // The value is treated as yards here, since 36 inches make a yard. For
                    // example, 1.5 becomes 54 inches, then 54 / 12 = 4 feet and 54 - 48 = 6
                    // inches, giving 4'6". Casting to int drops any part of an inch.
                    score *= 36f; // convert to inches

                    var feet = (int)score / 12;
                    var inches = (int)score - (feet * 12);

                    return feet.ToString() + "'" + inches.ToString() + "\"";
                }
            default:
                return "";
        }
    }

    public DateTime CurrentDate { get; private set; }

    /// <summary>
    /// Brings back the player order given to SetUp and clears all scores to -1. Setting
    /// _sortedPlayerScores to null makes the place getters return fallback values until results are
    /// built again.
    /// </summary>
    public void ResetLeaderboard()
    {
        _rankedPlayers = new List<PLAYER>(_originPlayerList);
        int lengthOfPlayerScores = _rankedPlayers.Count*roundsToPlay;
        _playerScores = new List<CLeaderboardEntry>(lengthOfPlayerScores);
        for (int idx = 0; idx < _rankedPlayers.Count; idx++)
        {
            for (int round = 0; round < roundsToPlay; round++)
                _playerScores.Add(new CLeaderboardEntry() { playerName = _rankedPlayers[idx].Name });
        }

        _sortedPlayerScores = null;
        CurrentDate = DateTime.Now;
    }

    /// <summary>
    /// Must run before any other member, because the lists are created only through
    /// ResetLeaderboard.
    /// </summary>
    public void SetUp(int rounds, List<PLAYER> players, POINTS_TYPE pointsType, float distanceToPin)
    {
        DistanceToPin = distanceToPin;

        roundsToPlay = rounds;
        _originPlayerList = new List<PLAYER>(players);
        this.pointsType = pointsType;

        ResetLeaderboard();
    }

    /// <summary>
    /// Adds the new player's block of entries at the end of the table, so their index is the old
    /// player count. The player is not added to _originPlayerList, so a later ResetLeaderboard will
    /// not include them.
    /// </summary>
    public void AddNewPlayer(PLAYER player)
    {
        _rankedPlayers.Add(player);
        for (int round = 0; round < roundsToPlay; round++)
            _playerScores.Add(new CLeaderboardEntry() { playerName = player.Name });

       
    }

    /// <summary>
    /// Returns a player's recorded scores in round order and leaves out negative (unrecorded)
    /// rounds, so the list can be shorter than roundsToPlay.
    /// </summary>
    public IList<float> GetTrackSheetScores(int playerIdx)
    {
        List<float> _list = new List<float>();
        float score = 0;
        for (int round = 0; round < roundsToPlay; round++)
        {
            if (_playerScores.Count > 0)
            {
                score = _playerScores[playerIdx * roundsToPlay + round].score;
            }
            if (score >= 0)
                _list.Add(score);
        }

        return _list.AsReadOnly();
    }

    /// <summary>
    /// Example for the entries {-1, 12.5, 8}: POINTS or Cumulative gives the sum of non-negative
    /// scores, 20.5 (or -1 if there are none). Ascending gives the smallest positive score, 8, and
    /// descending gives the largest, 12.5; both give 0 when no score is positive. The direction
    /// comes from the last CreateFinalResultsByScore call.
    /// </summary>
    public float GetHighestScoreByPlayer(int playerIdx, ChallengeScoringModes scoringMode)
    {
        var scores = _playerScores.GetRange(playerIdx * roundsToPlay, roundsToPlay);

        if (pointsType == POINTS_TYPE.POINTS || scoringMode == ChallengeScoringModes.Cumulative)
        {
            var validScores = scores.Where(entry => entry.score >= 0).ToList();

            if (validScores.Count > 0)
                return validScores.Sum(entry => entry.score);

            return -1;
        }

        if (sortDirection == SORT_DIRECTION.ASCENDING)
        {
            var validScores = scores.Where(entry => entry.score > 0).ToList();

            if (validScores.Count > 0)
                return validScores.Min(entry => entry.score);

            return 0;
        }

        if (sortDirection == SORT_DIRECTION.DESCENDING)
        {
            var validScores = scores.Where(entry => entry.score > 0).ToList();

            if (validScores.Count > 0)
                return scores.Max(entry => entry.score);

            return 0;
        }

        return 0;
    }
    
    public int GetPlayerValidScoresAmount(int playerIdx)
    {
        var scores = _playerScores.GetRange(playerIdx * roundsToPlay, roundsToPlay);
        var validScores = scores.Where(entry => entry.score >= 0).ToList();
        return validScores.Count;
    }
    /// <summary>
    /// Only an empty table is guarded against; an out-of-range round or player index makes the list
    /// indexer throw.
    /// </summary>
    public void AddTrackSheetScore(int round, int playerIndex, float score)
    {
        if(_playerScores.Count>0){
            _playerScores[playerIndex * roundsToPlay + round].score = score;
            _playerScores[playerIndex * roundsToPlay + round].dateTime = DateTime.Now.ToString(dateFormat);
        }
    }

    /// <summary>
    /// When scores are summed (Cumulative or POINTS), each player gets one total of their
    /// non-negative entries, or -1 if none, and the totals are sorted. Otherwise the sorted
    /// per-round entries are walked, and a player's first, best entry sets their place. Each
    /// matched player is removed from _rankedPlayers, so later entries for the same name find no
    /// match and are skipped. Players are matched by Name, so the first player with a given name is
    /// the one taken.
    /// </summary>
    public void CreateFinalResultsByScore(bool isDescending, POINTS_TYPE pointsType, ChallengeScoringModes scoringMode)
    {
        sortDirection = isDescending ? SORT_DIRECTION.DESCENDING : SORT_DIRECTION.ASCENDING;

        _sortedPlayerScores = new List<CLeaderboardEntry>(_playerScores);
		if(!isDescending)
		{
			CReverseComparer icReverseComparer = new CReverseComparer();
			_sortedPlayerScores.Sort(icReverseComparer);
		}
		else {
			_sortedPlayerScores = _sortedPlayerScores.OrderByDescending(a => a.score).ToList();
        } 

        var rankedPlayers = new List<PLAYER>();

        if (scoringMode == ChallengeScoringModes.Cumulative || pointsType == POINTS_TYPE.POINTS)
        {
            var summedScores = _rankedPlayers.Select(player =>
            {
                var validEntries = _sortedPlayerScores.Where(entry => entry.playerName.Equals(player.Name) && entry.score >= 0).ToList();
                var totalScore = validEntries.Count > 0 ? validEntries.Sum(entry => entry.score) : -1;
                return new CLeaderboardEntry { playerName = player.Name, score = totalScore };
            }).ToList();

            if (!isDescending)
            {
                CReverseComparer icReverseComparer = new CReverseComparer();
                summedScores.Sort(icReverseComparer);
            }
            else
            {
                summedScores = summedScores.OrderByDescending(a => a.score).ToList();
            }

            foreach (var score in summedScores)
            {
                foreach (var player in _rankedPlayers)
                {
                    if (player.Name.Equals(score.playerName))
                    {
                        rankedPlayers.Add(player);
                        _rankedPlayers.Remove(player);
                        break;
                    }
                }
            }
        }
        else
        {
            foreach (var score in _sortedPlayerScores)
            {
                foreach (var player in _rankedPlayers)
                {
                    if (player.Name.Equals(score.playerName))
                    {
                        rankedPlayers.Add(player);
                        _rankedPlayers.Remove(player);
                        break;
                    }
                }
            }
        }
        
        _rankedPlayers = rankedPlayers;
    }
    
    /// <summary>
    /// Places count from 1, and each place is one round entry, so a single player can hold several
    /// places. Before results are built, this returns null.
    /// </summary>
    public string GetPlayerNameAtLeaderboardPlace(int place)
    {
        if (place == 0) return "value of 0 OutOfBounds";
        if (_sortedPlayerScores != null)
        {
            if (place > _sortedPlayerScores.Count) return "OutOfBounds";
            return _sortedPlayerScores[place - 1].playerName;
        }
        return null;
    }

    /// <summary>
    /// Unlike the place getters, this ranks whole players, one per place, but it still needs
    /// results to have been built.
    /// </summary>
    public string GetPlayerNameByWinningRank(int place)
    {
        if (place == 0) return "value of 0 OutOfBounds";
        if (_sortedPlayerScores != null)
        {
            if (place > _rankedPlayers.Count) return "OutOfBounds";
            return _rankedPlayers[place-1].Name;
        }
        return string.Empty;
    }

    public float GetPlayerScoreAtLeaderboardPlace(int place)
    {
        if (place == 0) return -1;
        if (_sortedPlayerScores != null)
        {
            if (place > _sortedPlayerScores.Count) return -1;
            return _sortedPlayerScores[place - 1].score;
        }
        return -1;
    }

    /// <summary>
    /// Returns invalidEntry when the place is out of range or results are missing, and also for a
    /// round that never got a score, because the entry keeps its default date.
    /// </summary>
    public string GetDateAtLeaderboardPlace(int place)
    {
        string date = invalidEntry;
        if (place == 0) return date;
        if (_sortedPlayerScores != null)
        {
            if (place > _sortedPlayerScores.Count) return date;
            date = _sortedPlayerScores[place - 1].dateTime;
        }
        return date;
    }
}
