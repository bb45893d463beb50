/*
 * Holds one row of the Shot table. Each DataColumn property maps to one column: DatabaseManager
 * fills them from the row the first time DataEntry.GetInstance loads the id, and reads them all
 * back when the shot is stored with INSERT OR REPLACE. The club is kept as one ClubInfo value in
 * _clubInfo, and nine private column properties read and write its fields. So the club lies flat
 * in the row but is handled as one object in code. The history views reach these shots through
 * DatabaseManager, mostly skipping deleted ones.
 */
using System;

namespace Data
{
    /// <summary>
    /// One stored shot, in the launch monitor's units (yards, mph, degrees, rpm). Its id is the
    /// esnShotId of the flight it was made from.
    /// </summary>
    [DataTable("Shot")]
    public class Shot : DataEntry
    {
        /// <summary>
        /// Backing store shared by the public ClubInfo property and every private club column, so
        /// replacing ClubInfo changes all nine stored club columns at once.
        /// </summary>
        private ClubInfo _clubInfo;

        /// <summary>
        /// Read from activityId, the column DatabaseManager joins on to gather the shots of an
        /// activity and of its sub-activities; loading a shot loads this activity in turn.
        /// </summary>
        [DataColumn("activityId")]
        public Activity Activity { get; internal set; }

        [DataColumn("shotDate")]
        public DateTime ShotDate { get; set; }

        [DataColumn("backSpin")]
        public float BackSpin { get; set; }

        [DataColumn("ballSpeed")]
        public float BallSpeed { get; set; }

        [DataColumn("verticalLaunchAngle")]
        public float VerticalLaunchAngle { get; set; }

        [DataColumn("horizontalLaunchAngle")]
        public float HorizontalLaunchAngle { get; set; }

        [DataColumn("descentAngle")]
        public float DescentAngle { get; set; }

        [DataColumn("sideSpin")]
        public float SideSpin { get; set; }

        [DataColumn("clubHeadSpeed")]
        public float ClubHeadSpeed { get; set; }

        [DataColumn("clubHeadSpeedConfidence")]
        public float ClubHeadSpeedConfidence { get; set; }

        [DataColumn("carryDistance")]
        public float CarryDistance { get; set; }

        [DataColumn("rollDistance")]
        public float RollDistance { get; set; }

        [DataColumn("totalDistance")]
        public float TotalDistance { get; set; }

        [DataColumn("offline")]
        public float Offline { get; set; }

        [DataColumn("altitude")]
        public float Altitude { get; set; }

        [DataColumn("smashFactor")]
        public float SmashFactor { get; set; }

        [DataColumn("angleOfAttack")]
        public float AngleOfAttack { get; set; }

        [DataColumn("dynamicLoft")]
        public float DynamicLoft { get; set; }

        [DataColumn("faceAngle")]
        public float FaceAngle { get; set; }

        [DataColumn("swingPath")]
        public float SwingPath { get; set; }

        [DataColumn("flightTime")]
        public float FlightTime { get; set; }

        /// <summary>
        /// "L" or "R".
        /// </summary>
        [DataColumn("dexterity")]
        public string Dexterity { get; set; }

        [DataColumn("holeNumber")]
        public int HoleNumber { get; set; }

        /// <summary>
        /// "I" for imperial.
        /// </summary>
        [DataColumn("unitOfMeasure")]
        public string UnitOfMeasure { get; set; }

        [DataColumn("isFavorite")]
        public bool IsFavorite { get; set; }

        [DataColumn("gameXStart")]
        public float GameXStart { get; set; }

        [DataColumn("gameYStart")]
        public float GameYStart { get; set; }

        /// <summary>
        /// Landing and resting positions in yards, x sideways and y downrange from the tee.
        /// </summary>
        [DataColumn("carryPosX")]
        public float CarryPosX { get; set; }

        [DataColumn("carryPosY")]
        public float CarryPosY { get; set; }

        /// <summary>
        /// Skill assessment subtracts the pin position from this resting pair to get each miss. If
        /// the pin comes out at (0, 100), a shot resting at (3, 95) gives offset (3, -5), about
        /// 5.83 yards away. Bag mapping keeps the pair beside the carry pair.
        /// </summary>
        [DataColumn("totalPosX")]
        public float TotalPosX { get; set; }

        [DataColumn("totalPosY")]
        public float TotalPosY { get; set; }

        [DataColumn("courseConditionId")]
        public int CourseConditionId { get; set; }

        [DataColumn("targetDistance")]
        public float TargetDistance { get; set; }

        [DataColumn("remoteId3p")]
        public string RemoteId3p { get; set; }

        [DataColumn("partnerId3p")]
        public string PartnerId3p { get; set; }

        [DataColumn("clubHeadSpeed3p")]
        public float? ClubHeadSpeed3p { get; set; }

        [DataColumn("attackAngle3p")]
        public float? AttackAngle3p { get; set; }

        [DataColumn("dynamicLoft3p")]
        public float? DynamicLoft3p { get; set; }

        [DataColumn("swingPath3p")]
        public float? SwingPath3p { get; set; }

        [DataColumn("faceAngle3p")]
        public float? FaceAngle3p { get; set; }

        [DataColumn("weatherData")]
        public string WeatherData { get; set; }

        /// <summary>
        /// A SwingTypes value.
        /// </summary>
        [DataColumn("swingLength")]
        public int SwingLength { get; set; }

        /// <summary>
        /// GetChallengeEventHistory groups scored shots by this name, and a null name goes under
        /// the empty string. The initials come from the first letters of its first two words, so
        /// "Red Team Two" gives "RT".
        /// </summary>
        [DataColumn("eventPlayer")]
        public string EventPlayer { get; set; }

        /// <summary>
        /// Only the email on the first scored shot under a player name reaches the PLAYER built for
        /// that name.
        /// </summary>
        [DataColumn("eventPlayerEmail")]
        public string EventPlayerEmail { get; set; }

        /// <summary>
        /// A practice-area shot's PracticeShotResult.
        /// </summary>
        [DataColumn("challengeScoreDetail")]
        public int ChallengeScoreDetail { get; set; }

        /// <summary>
        /// A challenge shot's score: yards for long drive and closest to pin, points for target
        /// practice. Null when none was recorded.
        /// </summary>
        [DataColumn("score")]
        public float? Score { get; set; }

        /// <summary>
        /// The history views take a sub-activity's club from its first kept shot, and wedge matrix
        /// groups shots by this value's UniqueId, so every club field shapes those groupings.
        /// </summary>
        public ClubInfo ClubInfo
        {
            get { return _clubInfo; }
            set { _clubInfo = value; }
        }

        /// <summary>
        /// GetUserClubShots matches the stored clubName ignoring case, and the history list
        /// collects the distinct non-empty names of a game's kept shots.
        /// </summary>
        public string ClubName => _clubInfo.ClubName;

        /// <summary>
        /// Each private property forwards one club column to a field of _clubInfo, both when the
        /// row is loaded and when it is written.
        /// </summary>
        [DataColumn("clubName")]
        private string ClubNameColumn { get { return _clubInfo.ClubName; } set { _clubInfo.ClubName = value; } }

        [DataColumn("clubType")]
        private string ClubTypeColumn { get { return _clubInfo.ClubType; } set { _clubInfo.ClubType = value; } }

        [DataColumn("clubTypeId")]
        private string ClubIdColumn { get { return _clubInfo.ClubId; } set { _clubInfo.ClubId = value; } }

        [DataColumn("clubBrand")]
        private string ClubBrandColumn { get { return _clubInfo.ClubBrand; } set { _clubInfo.ClubBrand = value; } }

        [DataColumn("clubModel")]
        private string ClubModelColumn { get { return _clubInfo.ClubModel; } set { _clubInfo.ClubModel = value; } }

        [DataColumn("clubLoft")]
        private float ClubLoftColumn { get { return _clubInfo.ClubLoft; } set { _clubInfo.ClubLoft = value; } }

        [DataColumn("clubMass")]
        private float ClubMassColumn { get { return _clubInfo.ClubMass; } set { _clubInfo.ClubMass = value; } }

        [DataColumn("clubOrder")]
        private ClubNamesOrder ClubOrderColumn { get { return _clubInfo.ClubOrder; } set { _clubInfo.ClubOrder = value; } }

        [DataColumn("userClubId")]
        private int UserClubIdColumn { get { return _clubInfo.UserClubId; } set { _clubInfo.UserClubId = value; } }

        private Shot(int id)
            : base(id) { }
    }
}
