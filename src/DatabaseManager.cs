using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Converters;
using Data;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The local SQLite database, a file under Application.persistentDataPath. It is opened on first
/// use and opened again when that folder changes; every access is serialised, so worker threads
/// may call it too. A main activity, its sub-activities and its shots hang together through
/// Activity.parentActivityId and Shot.activityId; activities belong to a user through their
/// session.
/// </summary>
public static class DatabaseManager
{
    public enum QueryType
    {
        Practices,
        Challenges,
        GameImprovements
    }

    /// <summary>
    /// How the shot scores of one challenge make its leaderboard score: the best shot (the highest,
    /// or the lowest when ranking ascending) or their sum.
    /// </summary>
    public enum QueryAggregateFunc
    {
        MAX_OF_GROUP,
        SUM_OF_GROUP
    }

    private const string FileName = "Database.db";

    /// <summary>
    /// Makes table "tree" of the ids of activity @p0 and of its sub-activities at every depth.
    /// </summary>
    private const string ActivityTree =
        "WITH RECURSIVE tree(id) AS (SELECT @p0 UNION ALL SELECT a.id FROM Activity a JOIN tree ON a.parentActivityId = tree.id) ";

    /// <summary>
    /// The main activities of user @p0 that were not deleted; more conditions may follow.
    /// </summary>
    private const string UserMainActivities =
        "FROM Activity a JOIN Session se ON a.sessionId = se.id WHERE se.userId = @p0 AND a.parentActivityId IS NULL AND a.isDeleted = 0 ";

    private static readonly object Lock = new object();
    private static readonly Dictionary<(Type, int), DataEntry> Entries = new Dictionary<(Type, int), DataEntry>();
    private static SqliteConnection _connection;
    private static string _path;
    private static DeliveryRunner _runner;

    #region Writes and ids

    /// <summary>
    /// Stores every column of the entry, replacing its row if there is one.
    /// </summary>
    public static void InsertOrUpdate<T>(T entry) where T : DataEntry
    {
        var table = DataEntry.GetTable(entry.GetType());
        Execute("INSERT OR REPLACE INTO [" + table.Name + "] (" + string.Join(", ", table.Columns.Select(c => "[" + c.Name + "]"))
                + ") VALUES (" + string.Join(", ", table.Columns.Select((c, i) => "@p" + i)) + ")",
            table.Columns.Select(c => c.Read(entry)).ToArray());
    }

    /// <summary>
    /// Writes the entry's row, also for an entry made with GetInstance and not stored yet (a bag
    /// merged from the server on a new device is first stored by the sync's updates).
    /// </summary>
    public static void Update<T>(T entry) where T : DataEntry
    {
        InsertOrUpdate(entry);
    }

    /// <summary>
    /// One more than the highest id stored or already handed out by DataEntry.GetInstance.
    /// </summary>
    public static int GetAvailableId<T>() where T : DataEntry
    {
        lock (Lock)
        {
            var table = DataEntry.GetTable(typeof(T));
            int stored = Convert.ToInt32(Scalar("SELECT IFNULL(MAX([" + table.Key.Name + "]), 0) FROM [" + table.Name + "]"), CultureInfo.InvariantCulture);
            int made = Entries.Keys.Where(k => k.Item1 == typeof(T)).Select(k => k.Item2).DefaultIfEmpty(0).Max();
            return Math.Max(stored, made) + 1;
        }
    }

    public static void UpdateLastOnlineDate(DateTime date)
    {
        lock (Lock)
        {
            if (Execute("UPDATE OfflineUse SET lastOnlineDate = @p0", date) == 0)
            {
                Execute("INSERT INTO OfflineUse (lastOnlineDate) VALUES (@p0)", date);
            }
        }
    }

    #endregion

    #region Users and equipment

    public static List<UserBag> GetUserBags(int userId)
    {
        return Load<UserBag>("SELECT id FROM UserBag WHERE userId = @p0 AND isDeleted = 0 ORDER BY id", userId);
    }

    public static List<UserClub> GetUserClubs(int userId)
    {
        return Load<UserClub>("SELECT id FROM UserClub WHERE userId = @p0 AND isDeleted = 0 ORDER BY id", userId);
    }

    /// <summary>
    /// The user's club of this type, brand and model, ignoring case; a deleted one too, so a club
    /// added again gets its old record back.
    /// </summary>
    public static UserClub GetUserClub(int userId, string clubTypeId, string brand, string model)
    {
        return Load<UserClub>("SELECT id FROM UserClub WHERE userId = @p0 AND clubTypeId = @p1 COLLATE NOCASE "
                              + "AND IFNULL(clubBrand, '') = IFNULL(@p2, '') COLLATE NOCASE AND IFNULL(clubModel, '') = IFNULL(@p3, '') COLLATE NOCASE "
                              + "ORDER BY id LIMIT 1", userId, clubTypeId, brand, model).FirstOrDefault();
    }

    public static UserClub GetUserClubByServerId(int userId, int serverId)
    {
        return Load<UserClub>("SELECT id FROM UserClub WHERE userId = @p0 AND serverId = @p1 ORDER BY id LIMIT 1", userId, serverId).FirstOrDefault();
    }

    /// <summary>
    /// The user's bags and clubs changed since the last upload.
    /// </summary>
    public static DataEntry[] GetDirtyEquipment(int userId)
    {
        lock (Lock)
        {
            return Load<UserBag>("SELECT id FROM UserBag WHERE userId = @p0 AND isDirty = 1 ORDER BY id", userId).Cast<DataEntry>()
                .Concat(Load<UserClub>("SELECT id FROM UserClub WHERE userId = @p0 AND isDirty = 1 ORDER BY id", userId))
                .ToArray();
        }
    }

    /// <summary>
    /// The user's kept shots hit with this club (same name, brand and model, ignoring case).
    /// </summary>
    public static List<Shot> GetUserClubShots(string dalviRelId, ClubInfo clubInfo)
    {
        return Load<Shot>("SELECT sh.id FROM Shot sh JOIN Activity a ON sh.activityId = a.id JOIN Session se ON a.sessionId = se.id "
                          + "JOIN [User] u ON se.userId = u.id WHERE u.dalviRelId = @p0 AND sh.isDeleted = 0 AND a.isDeleted = 0 "
                          + "AND sh.clubName = @p1 COLLATE NOCASE AND IFNULL(sh.clubBrand, '') = IFNULL(@p2, '') COLLATE NOCASE "
                          + "AND IFNULL(sh.clubModel, '') = IFNULL(@p3, '') COLLATE NOCASE ORDER BY sh.id",
            dalviRelId, clubInfo.ClubName, clubInfo.ClubBrand, clubInfo.ClubModel);
    }

    public static UserLoginData GetUserLoginDataByDalvirelId(string dalvirelId)
    {
        return GetUserLoginData("dalviRelId = @p0", dalvirelId);
    }

    /// <summary>
    /// Nicknames match ignoring case.
    /// </summary>
    public static UserLoginData GetUserLoginDataByNickName(string nickName)
    {
        return GetUserLoginData("nickName = @p0 COLLATE NOCASE", nickName);
    }

    public static UserLoginData GetUserLoginDataByCustomerId(int customerId)
    {
        return GetUserLoginData("customerId = @p0", customerId);
    }

    public static string GetUserDexterity(int userId)
    {
        return Scalar("SELECT dexterity FROM [User] WHERE id = @p0", userId) as string;
    }

    /// <summary>
    /// Users stored before 1.8.7 were known by customer id alone. Gives such users of this
    /// customer the DalviRel id; returns true when none was left to change.
    /// </summary>
    public static bool CheckMigration_1_8_7_IsDone(int customerId, string dalviRelId)
    {
        if (customerId <= 0 || string.IsNullOrEmpty(dalviRelId))
        {
            return true;
        }

        var users = Load<User>("SELECT id FROM [User] WHERE customerId = @p0 AND IFNULL(dalviRelId, '') = ''", customerId);
        foreach (var user in users)
        {
            user.DalviRelId = dalviRelId;
            Update(user);
        }
        return users.Count == 0;
    }

    private static UserLoginData GetUserLoginData(string condition, object value)
    {
        return Query("SELECT id, userName, email, dalviRelId, sessionToken FROM [User] WHERE " + condition + " ORDER BY id LIMIT 1",
            r => new UserLoginData
            {
                Id = r.GetInt32(0),
                SelviZoUserName = Text(r, 1),
                Email = Text(r, 2),
                DalvirelId = Text(r, 3),
                SessionToken = Text(r, 4)
            }, value).FirstOrDefault();
    }

    #endregion

    #region Friends

    /// <summary>
    /// Deleted friends too.
    /// </summary>
    public static Friend GetFriend(int masterUserId, int userId)
    {
        return Load<Friend>("SELECT id FROM Friend WHERE masterUserId = @p0 AND userId = @p1 ORDER BY id LIMIT 1", masterUserId, userId).FirstOrDefault();
    }

    /// <summary>
    /// Deleted friends too.
    /// </summary>
    public static List<Friend> GetFriendList(int masterUserId)
    {
        return Load<Friend>("SELECT id FROM Friend WHERE masterUserId = @p0 ORDER BY id", masterUserId);
    }

    #endregion

    #region Sessions and history

    /// <summary>
    /// The launch monitor of the latest session that had one, or an empty string.
    /// </summary>
    public static string GetESNFromLastActiveSessions()
    {
        return Scalar("SELECT esn FROM Session WHERE IFNULL(esn, '') <> '' ORDER BY startTime DESC, id DESC LIMIT 1") as string ?? string.Empty;
    }

    /// <summary>
    /// Before the first online start there is no row: the last online date is then DateTime.MinValue,
    /// so no offline day is left, and the allowance is the table's default of 1 day.
    /// </summary>
    public static void GetOfflineUseInfo(out DateTime lastOnlineDate, out int offlineDaysTimeout)
    {
        lastOnlineDate = DateTime.MinValue;
        offlineDaysTimeout = 1;
        var rows = Query("SELECT lastOnlineDate, offlineDaysTimeout FROM OfflineUse LIMIT 1",
            r => (Date: r.IsDBNull(0) ? DateTime.MinValue : r.GetDateTime(0), Days: r.IsDBNull(1) ? 1 : r.GetInt32(1)));
        if (rows.Count > 0)
        {
            lastOnlineDate = rows[0].Date;
            offlineDaysTimeout = rows[0].Days;
        }
    }

    /// <summary>
    /// A GameModeFlags value.
    /// </summary>
    public static int GetActivityGameModeFlag(int activityId)
    {
        return Convert.ToInt32(Scalar("SELECT gameModeFlag FROM Activity WHERE id = @p0", activityId) ?? 0, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The user's games of one kind, newest first, each with the clubs its kept shots used. The
    /// query runs on a worker thread; the result or the error is delivered on the main thread.
    /// </summary>
    public static void GetHistoryActivityDataByUserAsync(string dalviRelId, QueryType queryType, Action<List<HistoryActivityData>> onResult, Action<Exception> onError)
    {
        var task = Task.Run(() => GetHistoryActivityData(dalviRelId, queryType));
        if (_runner == null)
        {
            var runnerObject = new GameObject(nameof(DatabaseManager));
            UnityEngine.Object.DontDestroyOnLoad(runnerObject);
            _runner = runnerObject.AddComponent<DeliveryRunner>();
        }
        _runner.StartCoroutine(Deliver(task, onResult, onError));
    }

    /// <summary>
    /// The kept shots of an activity and its sub-activities, in the order they were hit.
    /// </summary>
    public static IEnumerable<TFlightData> GetHistoryShotsAsFlightData(int activityId)
    {
        var converter = new ShotFlightDataConverter();
        return GetKeptShots(activityId).Select(s => converter.Convert(s)).ToList();
    }

    /// <summary>
    /// One target per sub-activity with kept shots: its DistanceToTarget, the club of its first
    /// shot, and per shot the resting position from the pin, which stands that far straight
    /// downrange (x left/right, y short/long, in yards).
    /// </summary>
    public static SAGameData GetHistorySkillAssessments(int activityId, DateTime activityStart)
    {
        var converter = new ShotFlightDataConverter();
        var ballService = new BallService(null, null);
        var tee = CBallFlightManager.TeePosition;
        var targets = new List<SkillAssessmentTargetSetup>();
        foreach (var subActivity in GetKeptSubActivities(activityId))
        {
            var shots = subActivity.Shots.Where(s => !s.IsDeleted).ToList();
            if (shots.Count == 0)
            {
                continue;
            }

            // As the game measures a shot: from the pin, which stood at the target's distance straight down the range from the tee.
            var pin = ballService.GetRelativeBallPos(new Vector3(tee.x, 0f, tee.z + subActivity.DistanceToTarget * 0.9144f));
            var target = new SkillAssessmentTargetSetup { Distance = subActivity.DistanceToTarget, ClubInfo = shots[0].ClubInfo };
            foreach (var shot in shots)
            {
                var offset = new Vector2(shot.TotalPosX, shot.TotalPosY) - pin;
                var shotData = new SkillAssessmentShotData(offset.magnitude, offset.x, offset.y, converter.Convert(shot));
                shotData.CalculateDynamicHandicap(subActivity.DistanceToTarget);
                target.AddShot(shotData);
            }
            targets.Add(target);
        }
        return new SAGameData(targets, activityStart);
    }

    /// <summary>
    /// One point per sub-activity with kept shots, clubbed by its first shot; gap and tolerance
    /// come from the game's additional data.
    /// </summary>
    public static BagMappingGameData GetHistoryBagMapping(int activityId, DateTime activityStart)
    {
        var converter = new ShotFlightDataConverter();
        var points = new List<BagMappingPointSetup>();
        foreach (var subActivity in GetKeptSubActivities(activityId))
        {
            var shots = subActivity.Shots.Where(s => !s.IsDeleted).ToList();
            if (shots.Count == 0)
            {
                continue;
            }

            var point = new BagMappingPointSetup(shots[0].ClubInfo);
            foreach (var shot in shots)
            {
                point.AddShot(new BagMappingShotData(converter.Convert(shot), new Vector2(shot.TotalPosX, shot.TotalPosY), new Vector2(shot.CarryPosX, shot.CarryPosY)));
            }
            points.Add(point);
        }

        var data = ParseAdditionalData(DataEntry.GetInstance<Activity>(activityId).AdditionalData);
        return new BagMappingGameData(points, ReadFloat(data, "IntendedGap"), ReadFloat(data, "GapTolerance"), activityStart);
    }

    /// <summary>
    /// One point per club, in the order played, with each kept shot under its own swing length.
    /// </summary>
    public static WedgeMatrixGameData GetHistoryWedgeMatrix(int activityId, DateTime activityStart)
    {
        var converter = new ShotFlightDataConverter();
        var points = new List<WedgeMatrixPointSetup>();
        foreach (var shot in GetKeptShots(activityId))
        {
            var swing = (SwingTypes)shot.SwingLength;
            var point = points.FirstOrDefault(p => p.ClubInfo.UniqueId == shot.ClubInfo.UniqueId);
            if (point == null)
            {
                point = new WedgeMatrixPointSetup(shot.ClubInfo, new List<SwingTypes> { swing });
                points.Add(point);
            }
            point.SetCurrentSwing(swing);
            point.AddShot(converter.Convert(shot));
        }
        return new WedgeMatrixGameData(points, activityStart);
    }

    public static bool QueryExistsSubActivity(int activityId)
    {
        return Convert.ToInt64(Scalar("SELECT EXISTS(SELECT 1 FROM Activity WHERE parentActivityId = @p0 AND isDeleted = 0)", activityId), CultureInfo.InvariantCulture) != 0;
    }

    /// <summary>
    /// Whether the game has practice-area parts with kept shots for greens and for fairways.
    /// </summary>
    public static void CheckPracticeAreaGameTypes(int activityId, out bool practiceGreensAvailable, out bool fairwaysAvailable)
    {
        var gameTypes = Query(ActivityTree + "SELECT a.additionalData FROM Activity a JOIN tree ON a.id = tree.id WHERE a.typeId = @p1 AND a.isDeleted = 0 "
                              + "AND EXISTS(SELECT 1 FROM Shot sh WHERE sh.activityId = a.id AND sh.isDeleted = 0)",
                r => Text(r, 0), activityId, (int)TypesDB.GameType.PracticeArea)
            .Select(GetPracticeAreaGameType).ToList();
        practiceGreensAvailable = gameTypes.Contains(PracticeAreaGameType.PracticeGreens);
        fairwaysAvailable = gameTypes.Contains(PracticeAreaGameType.Fairways);
    }

    /// <summary>
    /// A challenge has a leaderboard once one of its kept shots has a score.
    /// </summary>
    public static bool DoesChallengeHaveLeaderboard(int activityId)
    {
        return Convert.ToInt64(Scalar(ActivityTree + "SELECT EXISTS(SELECT 1 FROM Shot sh JOIN tree ON sh.activityId = tree.id WHERE sh.isDeleted = 0 AND sh.score IS NOT NULL)",
            activityId), CultureInfo.InvariantCulture) != 0;
    }

    /// <summary>
    /// The performance rows of the game's practice-area parts whose field type is in the map.
    /// </summary>
    public static IEnumerable<PerformanceData> GetPracticeAreaPerformanceForParentActivity(int activityId, Dictionary<int, int> subTypeToIndex)
    {
        var activities = Load<Activity>(ActivityTree + "SELECT a.id FROM Activity a JOIN tree ON a.id = tree.id WHERE a.typeId = @p1 AND a.isDeleted = 0 ORDER BY a.id",
            activityId, (int)TypesDB.GameType.PracticeArea);
        return PraciceAreaTools.GetPerformanceDatas(activities.Where(a => subTypeToIndex.ContainsKey(a.SubTypeId)));
    }

    #endregion

    #region Challenges

    /// <summary>
    /// The scores of the challenge's kept shots in the order they were hit.
    /// </summary>
    public static ChallengeHistoryData GetChallengeHistory(int activityId, TypesDB.ActivitySubType subType)
    {
        var activity = DataEntry.GetInstance<Activity>(activityId);
        return new ChallengeHistoryData
        {
            AllShotScores = GetKeptShots(activityId).Where(s => s.Score.HasValue).Select(s => s.Score.Value).ToList(),
            ChallengeStartTime = activity.StartTime.ToString(CultureInfo.CurrentCulture),
            DistanceToPin = activity.DistanceToTarget,
            ScoringMode = GetScoringMode(activity)
        };
    }

    /// <summary>
    /// The scores of a multiplayer or event challenge by player name, in the order the player
    /// appears.
    /// </summary>
    public static ChallengeHistoryEventData GetChallengeEventHistory(int activityId, TypesDB.ActivitySubType subType)
    {
        var activity = DataEntry.GetInstance<Activity>(activityId);
        var history = new ChallengeHistoryEventData
        {
            DistanceToPin = activity.DistanceToTarget,
            ChallengeStartTime = activity.StartTime.ToString(CultureInfo.CurrentCulture),
            ScoringMode = GetScoringMode(activity),
            EventName = activity.EventName
        };
        foreach (var shot in GetKeptShots(activityId).Where(s => s.Score.HasValue))
        {
            var name = shot.EventPlayer ?? string.Empty;
            if (!history.PlayersData.TryGetValue(name, out var playerData))
            {
                var shortName = string.Concat(name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Take(2).Select(w => w[0]));
                var player = new PLAYER(history.PlayersData.Count, name, shortName, shot.Dexterity == "L", false, null, default, shot.EventPlayerEmail);
                playerData = Tuple.Create(player, new List<float>());
                history.PlayersData.Add(name, playerData);
            }
            playerData.Item2.Add(shot.Score.Value);
        }
        return history;
    }

    /// <summary>
    /// The current user's best single-player challenges of this kind and scoring mode, best first;
    /// closest to pin ranks ascending.
    /// </summary>
    public static ChallengeTopScore[] GetChallengeTopScores(TypesDB.ActivitySubType subType, int count, QueryAggregateFunc aggregateFunc, ChallengeScoringModes scoringMode, bool isAscending)
    {
        return GetTopActivityScores(subType, count, aggregateFunc, scoringMode, isAscending)
            .Select(s => new ChallengeTopScore
            {
                DistanceToPin = Mathf.RoundToInt(s.DistanceToPin),
                Date = s.Start.ToString(CultureInfo.CurrentCulture),
                Score = s.Score
            }).ToArray();
    }

    /// <summary>
    /// As GetChallengeTopScores, with the ranking direction given the other way round.
    /// </summary>
    public static List<ScoreListObject> GetTopScores(TypesDB.ActivitySubType subType, int count, QueryAggregateFunc aggregateFunc, ChallengeScoringModes scoringMode, bool isDescending)
    {
        return GetTopActivityScores(subType, count, aggregateFunc, scoringMode, !isDescending)
            .Select(s => new ScoreListObject
            {
                esnActivityId = s.ActivityId,
                date = s.Start,
                highScore = s.Score,
                distanceToPin = s.DistanceToPin,
                scoreRecorded = true
            }).ToList();
    }

    private static List<(int ActivityId, DateTime Start, float DistanceToPin, float Score)> GetTopActivityScores(
        TypesDB.ActivitySubType subType, int count, QueryAggregateFunc aggregateFunc, ChallengeScoringModes scoringMode, bool isAscending)
    {
        string aggregate = aggregateFunc == QueryAggregateFunc.SUM_OF_GROUP ? "SUM" : isAscending ? "MIN" : "MAX";
        return Query("SELECT a.id, a.startTime, a.distanceToTarget, " + aggregate + "(sh.score) AS value "
                     + "FROM Activity a JOIN Session se ON a.sessionId = se.id JOIN Shot sh ON sh.activityId = a.id "
                     + "WHERE se.userId = @p0 AND a.typeId = @p1 AND a.subTypeId = @p2 AND a.gameModeFlag = @p3 AND a.additionalData LIKE @p4 "
                     + "AND a.isDeleted = 0 AND sh.isDeleted = 0 AND sh.score IS NOT NULL "
                     + "GROUP BY a.id ORDER BY value " + (isAscending ? "ASC" : "DESC") + ", a.startTime LIMIT @p5",
            r => (r.GetInt32(0), r.GetDateTime(1), (float)r.GetDouble(2), (float)r.GetDouble(3)),
            LoginManager.CurrentUserData?.Id, (int)TypesDB.GameType.Challenge, (int)subType, (int)GameModeFlags.Regular, "%" + scoringMode + "%", count);
    }

    #endregion

    #region Reports

    public static IEnumerable<DataPoint> GetReportForPractice()
    {
        return GetReport(true);
    }

    /// <summary>
    /// Every game that is not free practice.
    /// </summary>
    public static IEnumerable<DataPoint> GetReportForChallenge()
    {
        return GetReport(false);
    }

    public static IEnumerable<DataPoint> GetReportForAll()
    {
        return GetReport(null);
    }

    /// <summary>
    /// Count and total seconds of the current user's practice games.
    /// </summary>
    internal static DataSummary GetActivitiesReportForPractice()
    {
        return GetActivitiesSummary(true);
    }

    internal static DataSummary GetActivitiesReportForNonPractice()
    {
        return GetActivitiesSummary(false);
    }

    /// <summary>
    /// The current user's games: practice ones, the others, or (null) all.
    /// </summary>
    private static List<DataPoint> GetReport(bool? practice)
    {
        return Query("SELECT a.startTime, IFNULL(a.endTime, a.startTime) " + UserMainActivities + PracticeCondition(practice) + " ORDER BY a.startTime",
            r => new DataPoint { Start = r.GetDateTime(0), End = r.GetDateTime(1) },
            LoginManager.CurrentUserData?.Id, (int)TypesDB.GameType.Practice);
    }

    private static DataSummary GetActivitiesSummary(bool practice)
    {
        return Query("SELECT COUNT(*), IFNULL(SUM((julianday(IFNULL(a.endTime, a.startTime)) - julianday(a.startTime)) * 86400), 0) "
                     + UserMainActivities + PracticeCondition(practice),
            r => new DataSummary { Count = r.GetInt32(0), Time = (float)r.GetDouble(1) },
            LoginManager.CurrentUserData?.Id, (int)TypesDB.GameType.Practice)[0];
    }

    /// <summary>
    /// Compares the type with @p1, the practice type code.
    /// </summary>
    private static string PracticeCondition(bool? practice)
    {
        return practice == null ? "" : practice.Value ? "AND a.typeId = @p1" : "AND a.typeId <> @p1";
    }

    #endregion

    #region Entries

    /// <summary>
    /// See DataEntry.GetInstance.
    /// </summary>
    internal static DataEntry GetEntry(Type type, int id)
    {
        lock (Lock)
        {
            Connection();
            if (Entries.TryGetValue((type, id), out DataEntry entry))
            {
                return entry;
            }

            entry = (DataEntry)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { id }, null);
            Entries.Add((type, id), entry);

            // The row is read whole before the columns are set, as referenced entries load in turn.
            var table = DataEntry.GetTable(type);
            var row = Query("SELECT * FROM [" + table.Name + "] WHERE [" + table.Key.Name + "] = @p0",
                r => Enumerable.Range(0, r.FieldCount).ToDictionary(r.GetName, r.GetValue), id).FirstOrDefault();
            if (row != null)
            {
                foreach (var column in table.Columns.Where(c => row.ContainsKey(c.Name)))
                {
                    column.Write(entry, row[column.Name]);
                }
            }
            return entry;
        }
    }

    internal static bool Exists<T>(int id) where T : DataEntry
    {
        var table = DataEntry.GetTable(typeof(T));
        return Convert.ToInt64(Scalar("SELECT COUNT(*) FROM [" + table.Name + "] WHERE [" + table.Key.Name + "] = @p0", id), CultureInfo.InvariantCulture) > 0;
    }

    /// <summary>
    /// Deleted shots too, in the order they were hit.
    /// </summary>
    internal static List<Shot> GetShotsOfActivity(int activityId)
    {
        return Load<Shot>("SELECT id FROM Shot WHERE activityId = @p0 ORDER BY id", activityId);
    }

    /// <summary>
    /// The direct sub-activities, deleted ones too, in the order they were made.
    /// </summary>
    internal static List<Activity> GetSubActivities(int activityId)
    {
        return Load<Activity>("SELECT id FROM Activity WHERE parentActivityId = @p0 ORDER BY id", activityId);
    }

    private static List<Activity> GetKeptSubActivities(int activityId)
    {
        return Load<Activity>("SELECT id FROM Activity WHERE parentActivityId = @p0 AND isDeleted = 0 ORDER BY id", activityId);
    }

    /// <summary>
    /// The kept shots of the activity and its sub-activities, in the order they were hit.
    /// </summary>
    private static List<Shot> GetKeptShots(int activityId)
    {
        return Load<Shot>(ActivityTree + "SELECT sh.id FROM Shot sh JOIN tree ON sh.activityId = tree.id JOIN Activity a ON a.id = tree.id "
                          + "WHERE sh.isDeleted = 0 AND a.isDeleted = 0 ORDER BY sh.id", activityId);
    }

    #endregion

    #region Helpers

    private static List<HistoryActivityData> GetHistoryActivityData(string dalviRelId, QueryType queryType)
    {
        var gameType = queryType == QueryType.Practices ? TypesDB.GameType.Practice
            : queryType == QueryType.Challenges ? TypesDB.GameType.Challenge
            : TypesDB.GameType.GameImprovement;
        lock (Lock)
        {
            var history = Query("SELECT a.id, a.subTypeId, a.startTime, a.endTime FROM Activity a JOIN Session se ON a.sessionId = se.id "
                                + "JOIN [User] u ON se.userId = u.id WHERE u.dalviRelId = @p0 AND a.typeId = @p1 AND a.parentActivityId IS NULL "
                                + "AND a.isDeleted = 0 ORDER BY a.startTime DESC, a.id DESC",
                r =>
                {
                    var data = new HistoryActivityData(r.GetInt32(0));
                    var start = r.GetDateTime(2);
                    data.SetTime(start, r.IsDBNull(3) ? start : r.GetDateTime(3));
                    data.SetActivityType(TypesDB.GetGameRulesType(r.GetInt32(1)));
                    return data;
                }, dalviRelId, (int)gameType);

            foreach (var data in history)
            {
                var clubs = Query(ActivityTree + "SELECT DISTINCT sh.clubName FROM Shot sh JOIN tree ON sh.activityId = tree.id "
                                  + "WHERE sh.isDeleted = 0 AND IFNULL(sh.clubName, '') <> ''", r => r.GetString(0), data.MainActivityId);
                foreach (var club in clubs)
                {
                    data.AddClub(club);
                }
            }
            return history;
        }
    }

    private static IEnumerator Deliver(Task<List<HistoryActivityData>> task, Action<List<HistoryActivityData>> onResult, Action<Exception> onError)
    {
        yield return new WaitUntil(() => task.IsCompleted);
        if (task.IsFaulted)
        {
            onError?.Invoke(task.Exception.InnerException);
        }
        else
        {
            onResult?.Invoke(task.Result);
        }
    }

    /// <summary>
    /// Additional data is JSON with escaped quotes; none gives an empty object.
    /// </summary>
    private static JObject ParseAdditionalData(string additionalData)
    {
        return string.IsNullOrEmpty(additionalData) ? new JObject() : JObject.Parse(additionalData.Replace("\\\"", "\""));
    }

    private static float ReadFloat(JObject data, string name)
    {
        return data[name] == null ? 0f : float.Parse(data[name].ToString(), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Without a GameType the part counts as practice greens, as in PraciceAreaTools.
    /// </summary>
    private static PracticeAreaGameType GetPracticeAreaGameType(string additionalData)
    {
        var gameType = ParseAdditionalData(additionalData)["GameType"];
        return gameType == null ? PracticeAreaGameType.PracticeGreens : (PracticeAreaGameType)Enum.Parse(typeof(PracticeAreaGameType), gameType.ToString());
    }

    /// <summary>
    /// Top score when the challenge recorded none.
    /// </summary>
    private static ChallengeScoringModes GetScoringMode(Activity activity)
    {
        var mode = ParseAdditionalData(activity.AdditionalData)["ScoringMode"];
        return mode != null && Enum.TryParse(mode.ToString(), out ChallengeScoringModes scoringMode) ? scoringMode : ChallengeScoringModes.TopScore;
    }

    private static string Text(SqliteDataReader reader, int ordinal)
    {
        return reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
    }

    /// <summary>
    /// The open connection for the current data folder. Opening another file forgets the entries
    /// of the old one; the tables are brought up to date whenever the synchronization state is
    /// unknown.
    /// </summary>
    private static SqliteConnection Connection()
    {
        var path = Path.Combine(Application.persistentDataPath, FileName);
        if (_connection == null || path != _path)
        {
            _connection?.Dispose();
            Entries.Clear();
            _path = path;
            _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            _connection.Open();
            SynchronizationManager.Reset();
        }
        if (SynchronizationManager.State == SynchronizationManager.SynchronizationState.Unknown)
        {
            SynchronizationManager.Synchronize(_connection);
        }
        return _connection;
    }

    /// <summary>
    /// A command with arguments @p0, @p1, ... in order.
    /// </summary>
    private static SqliteCommand Command(string sql, object[] args)
    {
        var command = Connection().CreateCommand();
        command.CommandText = sql;
        for (int i = 0; i < args.Length; i++)
        {
            command.Parameters.AddWithValue("@p" + i, DataEntry.ToDbValue(args[i]));
        }
        return command;
    }

    private static List<T> Query<T>(string sql, Func<SqliteDataReader, T> read, params object[] args)
    {
        lock (Lock)
        {
            using (var command = Command(sql, args))
            using (var reader = command.ExecuteReader())
            {
                var rows = new List<T>();
                while (reader.Read())
                {
                    rows.Add(read(reader));
                }
                return rows;
            }
        }
    }

    private static object Scalar(string sql, params object[] args)
    {
        lock (Lock)
        {
            using (var command = Command(sql, args))
            {
                var value = command.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }
    }

    private static int Execute(string sql, params object[] args)
    {
        lock (Lock)
        {
            using (var command = Command(sql, args))
            {
                return command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// The entries whose ids the query's first column gives.
    /// </summary>
    private static List<T> Load<T>(string sql, params object[] args) where T : DataEntry
    {
        lock (Lock)
        {
            return Query(sql, r => r.GetInt32(0), args).Select(DataEntry.GetInstance<T>).ToList();
        }
    }

    /// <summary>
    /// Runs the coroutines that hand query results to the main thread.
    /// </summary>
    private class DeliveryRunner : MonoBehaviour
    {
    }

    #endregion
}
