/*
 * Maps one row of the ClubData3p table to an entry whose attributed properties hold club
 * measurements for a shot and partner id.
 */
using Data;

namespace Data
{
    [DataTable("ClubData3p")]
    public class ClubData3p : DataEntry
    {
        private Shot _shot;

        /// <summary>
        /// Returns the base identifier unchanged.
        /// </summary>
        public override int Id { get { return base.Id; } }

        [DataColumn("shotId")]
        public Shot Shot { get { return _shot; } set { _shot = value; } }

        [DataColumn("partnerId")]
        public int PartnerId { get; set; }

        [DataColumn("clubheadSpeed")]
        public float ClubHeadSpeed { get; set; }

        [DataColumn("angleToFace")]
        public float AngleToFace { get; set; }

        [DataColumn("angleOfAttack")]
        public float AngleOfAttack { get; set; }

        [DataColumn("swingPath")]
        public float SwingPath { get; set; }

        [DataColumn("dynamicLoft")]
        public float DynamicLoft { get; set; }

        /// <summary>
        /// Private, so the class cannot be created with new from outside it.
        /// </summary>
        private ClubData3p(int id)
            : base(id) { }
    }
}
