using System;
using System.Collections.Generic;
using System.Linq;

namespace Data
{
    /// <summary>
    /// One game played in a session (a main activity), or a part of it such as one target or one
    /// practice-area setup (a sub-activity, whose ParentActivity is the game). Shots belong to the
    /// activity that was current when they were hit.
    /// </summary>
    [DataTable("Activity")]
    public class Activity : DataEntry
    {
        [DataColumn("sessionId")]
        internal Session Session { get; set; }

        [DataColumn("parentActivityId")]
        internal Activity ParentActivity { get; set; }

        /// <summary>
        /// A TypesDB.GameType code.
        /// </summary>
        [DataColumn("typeId")]
        public int TypeId { get; set; }

        /// <summary>
        /// A TypesDB.ActivitySubType code, or for practice-area parts a PracticeAreaFieldType.
        /// </summary>
        [DataColumn("subTypeId")]
        public int SubTypeId { get; set; }

        /// <summary>
        /// A GameModeFlags value: 0 regular, 1 event, 2 multiplayer challenge.
        /// </summary>
        [DataColumn("gameModeFlag")]
        public int GameModeFlag { get; set; }

        /// <summary>
        /// JSON written by the game mode, with its quotes escaped as \".
        /// </summary>
        [DataColumn("additionalData")]
        public string AdditionalData { get; set; }

        [DataColumn("minTargetDistance")]
        public float MinTargetDistance { get; set; }

        [DataColumn("maxTargetDistance")]
        public float MaxTargetDistance { get; set; }

        [DataColumn("distanceToTarget")]
        public float DistanceToTarget { get; set; }

        [DataColumn("eventName")]
        public string EventName { get; set; }

        [DataColumn("startTime")]
        internal DateTime StartTime { get; set; }

        [DataColumn("endTime")]
        internal DateTime? EndTime { get; set; }

        private Activity(int id)
            : base(id) { }

        /// <summary>
        /// The stored shots of this activity in the order they were hit, deleted ones included.
        /// </summary>
        public Shot[] Shots => DatabaseManager.GetShotsOfActivity(Id).ToArray();

        /// <summary>
        /// The sub-activities at every depth below this one, parents before their children, and
        /// this activity first when includeSelf is set.
        /// </summary>
        public IEnumerable<Activity> GetSubactivitiesRecursively(bool includeSelf)
        {
            var result = new List<Activity>();
            if (includeSelf)
            {
                result.Add(this);
            }
            foreach (var child in DatabaseManager.GetSubActivities(Id))
            {
                result.AddRange(child.GetSubactivitiesRecursively(true));
            }
            return result;
        }

        public static TypesDB.ActivitySubType GetChallengesSubTypeForGameRulesType(GameTypeModel.GAME_RULES_TYPE gameRulesType)
        {
            return TypesDB.GetActivitySubType(gameRulesType);
        }
    }
}
