using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Data
{
    /// <summary>
    /// One row of the local database. A subclass names its table with [DataTable] and each stored
    /// property with [DataColumn]; a DataEntry-typed property is stored as the id of the row it
    /// refers to. Subclasses have a non-public (int id) constructor and are only made through
    /// GetInstance, so there is one object per table and id.
    /// </summary>
    public abstract class DataEntry
    {
        private static readonly Dictionary<Type, TableInfo> Tables = new Dictionary<Type, TableInfo>();

        private readonly int _id;

        protected DataEntry(int id)
        {
            _id = id;
        }

        [DataColumn("id", true, true)]
        public virtual int Id => _id;

        /// <summary>
        /// Changed locally since the last upload.
        /// </summary>
        [DataColumn("isDirty")]
        public bool IsDirty { get; set; }

        [DataColumn("isSynchronized")]
        public bool IsSynchronized { get; set; }

        [DataColumn("isOnServer")]
        public bool IsOnServer { get; set; }

        [DataColumn("isReadyToBeSynchronized")]
        public bool IsReadyToBeSynchronized { get; set; }

        /// <summary>
        /// Deleted rows stay in the table with this flag set.
        /// </summary>
        [DataColumn("isDeleted")]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// The object for this id: the one made before, else a new one filled from its stored row,
        /// or left blank when no row has this id yet (it is stored by InsertOrUpdate).
        /// </summary>
        public static T GetInstance<T>(int id) where T : DataEntry
        {
            return (T)DatabaseManager.GetEntry(typeof(T), id);
        }

        /// <summary>
        /// Fills a user from the server's user info. A new user (id 0) takes the server's customer id
        /// as its id when no stored user has it, else the next free id.
        /// </summary>
        public static User DeserializeUserFromData(JSONObject data, int id)
        {
            if (data == null)
            {
                return null;
            }

            if (id == 0)
            {
                string customer = null;
                data.GetField(ref customer, "customerid");
                int.TryParse(customer, out int customerId);
                id = customerId > 0 && !DatabaseManager.Exists<User>(customerId) ? customerId : DatabaseManager.GetAvailableId<User>();
            }

            var user = GetInstance<User>(id);
            user.UserName = ReadString(data, "username", user.UserName);
            user.NickName = ReadString(data, "nickname", user.NickName ?? user.UserName);
            user.Email = ReadString(data, "email", user.Email);
            user.FirstName = ReadString(data, "firstName", user.FirstName);
            user.LastName = ReadString(data, "lastName", user.LastName);
            user.Gender = ReadString(data, "gender", user.Gender);
            user.Dexterity = ReadString(data, "dexterity", user.Dexterity);
            if (data.HasField("status"))
            {
                int status = 0;
                data.GetField(ref status, "status");
                user.SetUserStatus((User.UserStatus)status);
            }
            if (data.HasField("dalvirel_app_settings"))
            {
                user.Settings = User.UserSettings.FromJson(data.GetField("dalvirel_app_settings").str);
            }
            return user;
        }

        private static string ReadString(JSONObject data, string name, string current)
        {
            string value = null;
            data.GetField(ref value, name);
            return string.IsNullOrEmpty(value) ? current : value;
        }

        internal static TableInfo GetTable(Type type)
        {
            lock (Tables)
            {
                if (!Tables.TryGetValue(type, out TableInfo table))
                {
                    table = new TableInfo(type);
                    Tables.Add(type, table);
                }
                return table;
            }
        }

        /// <summary>
        /// Every concrete subclass, one table each.
        /// </summary>
        internal static IEnumerable<TableInfo> GetAllTables()
        {
            return typeof(DataEntry).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(DataEntry)) && !t.IsAbstract)
                .Select(GetTable);
        }

        /// <summary>
        /// Integers, bools, enums and references are INTEGER, floats REAL, strings and dates TEXT.
        /// </summary>
        internal static object ToDbValue(object value)
        {
            switch (value)
            {
                case null:
                    return DBNull.Value;
                case DataEntry entry:
                    return entry.Id;
                case bool flag:
                    return flag ? 1 : 0;
                case Enum enumValue:
                    return Convert.ToInt64(enumValue, CultureInfo.InvariantCulture);
                case float number:
                    return (double)number;
                default:
                    return value;
            }
        }

        internal sealed class TableInfo
        {
            public readonly Type EntryType;
            public readonly string Name;
            public readonly List<ColumnInfo> Columns;
            public readonly ColumnInfo Key;

            public TableInfo(Type type)
            {
                EntryType = type;
                Name = ((DataTableAttribute)Attribute.GetCustomAttribute(type, typeof(DataTableAttribute))).Name;
                Columns = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Select(p => new ColumnInfo(p, (DataColumnAttribute)Attribute.GetCustomAttribute(p, typeof(DataColumnAttribute), true)))
                    .Where(c => c.Attribute != null)
                    .OrderBy(c => !c.Attribute.IsPrimaryKey)
                    .ToList();
                Key = Columns.First(c => c.Attribute.IsPrimaryKey);
            }

            public string CreateStatement()
            {
                return "CREATE TABLE IF NOT EXISTS [" + Name + "] (" + string.Join(", ", Columns.Select(c => c.Definition())) + ")";
            }
        }

        internal sealed class ColumnInfo
        {
            public readonly PropertyInfo Property;
            public readonly DataColumnAttribute Attribute;

            public ColumnInfo(PropertyInfo property, DataColumnAttribute attribute)
            {
                Property = property;
                Attribute = attribute;
            }

            public string Name => Attribute.Name;

            private Type ValueType => Nullable.GetUnderlyingType(Property.PropertyType) ?? Property.PropertyType;

            public string Definition()
            {
                var type = ValueType;
                string sqlType = type == typeof(float) || type == typeof(double) ? "REAL"
                    : type == typeof(string) || type == typeof(DateTime) ? "TEXT"
                    : "INTEGER";
                string definition = "[" + Name + "] " + sqlType;
                if (Attribute.IsPrimaryKey)
                {
                    definition += Attribute.IsAutoincrement ? " PRIMARY KEY AUTOINCREMENT" : " PRIMARY KEY";
                }
                if (Attribute.DefaultValue != null)
                {
                    var value = ToDbValue(Attribute.DefaultValue);
                    definition += " DEFAULT " + (value is string text ? "'" + text.Replace("'", "''") + "'" : Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                return definition;
            }

            public object Read(DataEntry entry)
            {
                return ToDbValue(Property.GetValue(entry));
            }

            /// <summary>
            /// A NULL leaves the property as the constructor set it. The key is never written back.
            /// </summary>
            public void Write(DataEntry entry, object raw)
            {
                if (raw == null || raw == DBNull.Value || !Property.CanWrite || Attribute.IsPrimaryKey)
                {
                    return;
                }

                var type = ValueType;
                object value;
                if (typeof(DataEntry).IsAssignableFrom(type))
                {
                    value = DatabaseManager.GetEntry(type, Convert.ToInt32(raw, CultureInfo.InvariantCulture));
                }
                else if (type == typeof(bool))
                {
                    value = Convert.ToInt64(raw, CultureInfo.InvariantCulture) != 0;
                }
                else if (type.IsEnum)
                {
                    value = Enum.ToObject(type, Convert.ToInt64(raw, CultureInfo.InvariantCulture));
                }
                else if (type == typeof(DateTime))
                {
                    value = DateTime.Parse(Convert.ToString(raw, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
                else
                {
                    value = Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
                }
                Property.SetValue(entry, value);
            }
        }
    }
}
