namespace Data
{
    /// <summary>
    /// Links the master user to a friend's account. A removed friend keeps the row with IsDeleted
    /// set.
    /// </summary>
    [DataTable("Friend")]
    public class Friend : DataEntry
    {
        [DataColumn("masterUserId")]
        public User MasterUser { get; set; }

        [DataColumn("userId")]
        public User User { get; set; }

        private Friend(int id)
            : base(id) { }
    }
}
