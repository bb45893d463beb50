using System;

namespace Data
{
    /// <summary>
    /// A user's play on one launch monitor: it holds the user's activities from the first one
    /// started until the user changes. Esn is the device's serial number at the start.
    /// </summary>
    [DataTable("Session")]
    public class Session : DataEntry
    {
        [DataColumn("userId")]
        public User User { get; internal set; }

        [DataColumn("esn")]
        public string Esn { get; internal set; }

        [DataColumn("startTime")]
        public DateTime StartTime { get; internal set; }

        [DataColumn("endTime")]
        public DateTime? EndTime { get; internal set; }

        private Session(int id)
            : base(id) { }
    }
}
