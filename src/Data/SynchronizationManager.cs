using System.Linq;
using Microsoft.Data.Sqlite;

namespace Data
{
    /// <summary>
    /// Brings the local database in line with the game before it is used: creates the missing
    /// tables (CreateTables), then records the app version in the Version table (InsertData).
    /// DatabaseManager runs it whenever State is Unknown, that is when it opens a database file and
    /// after Reset (log-out). History waits until it is Done.
    /// </summary>
    public static class SynchronizationManager
    {
        public enum SynchronizationState
        {
            Unknown,
            CreateTables,
            InsertData,
            Done
        }

        private static volatile SynchronizationState _state;

        public static SynchronizationState State => _state;

        public static void Reset()
        {
            _state = SynchronizationState.Unknown;
        }

        internal static void Synchronize(SqliteConnection connection)
        {
            _state = SynchronizationState.CreateTables;
            var statements = DataEntry.GetAllTables().Select(t => t.CreateStatement())
                .Concat(new[] { DBQueries.CreateVersion, DBQueries.CreateOfflineUse });
            foreach (var sql in statements)
            {
                Execute(connection, sql);
            }

            _state = SynchronizationState.InsertData;
            if (Execute(connection, "UPDATE [Version] SET [VersionId] = @version", SoftwareVersion.Version) == 0)
            {
                Execute(connection, "INSERT INTO [Version] ([VersionId]) VALUES (@version)", SoftwareVersion.Version);
            }

            _state = SynchronizationState.Done;
        }

        private static int Execute(SqliteConnection connection, string sql, string version = null)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.Parameters.AddWithValue("@version", (object)version ?? System.DBNull.Value);
                return command.ExecuteNonQuery();
            }
        }
    }
}
