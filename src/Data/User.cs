using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// A player account kept on this machine: the master account, its friends and sub-users.
    /// </summary>
    [DataTable("User")]
    public class User : DataEntry
    {
        /// <summary>
        /// Starts at 1, so a Status of 0 means none was set.
        /// </summary>
        public enum UserStatus
        {
            DeviceOwner = 1,
            Guest = 2
        }

        [DataColumn("nickName")]
        public string NickName { get; set; }

        [DataColumn("userName")]
        public string UserName { get; set; }

        [DataColumn("email")]
        public string Email { get; set; }

        [DataColumn("firstName")]
        public string FirstName { get; set; }

        [DataColumn("lastName")]
        public string LastName { get; set; }

        [DataColumn("dalviRelId")]
        public string DalviRelId { get; set; }

        [DataColumn("customerId")]
        public int CustomerId { get; set; }

        /// <summary>
        /// Empty when the user is not remembered; offline login needs it.
        /// </summary>
        [DataColumn("sessionToken")]
        public string SessionToken { get; set; }

        /// <summary>
        /// "L" or "R".
        /// </summary>
        [DataColumn("dexterity")]
        public string Dexterity { get; set; }

        [DataColumn("gender")]
        public string Gender { get; set; }

        [DataColumn("status")]
        public int Status { get; private set; }

        /// <summary>
        /// Not stored: the kind of change ("add" or "update") the next server update sends.
        /// </summary>
        public string Action { get; set; }

        private UserSettings _settings;

        public UserSettings Settings
        {
            get { return _settings ?? (Settings = new UserSettings()); }
            internal set
            {
                _settings = value;
                _settings.Owner = this;
            }
        }

        [DataColumn("settings")]
        private string SettingsJson
        {
            get { return Settings.ToJson(); }
            set { Settings = UserSettings.FromJson(value); }
        }

        private User(int id)
            : base(id) { }

        public void SetUserStatus(UserStatus status)
        {
            Status = (int)status;
        }

        /// <summary>
        /// The fields the server keeps for a user, with the same names its user info carries.
        /// </summary>
        public static string SerializeToJson(User user)
        {
            return JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "action", user.Action },
                { "username", user.UserName },
                { "nickname", user.NickName },
                { "email", user.Email },
                { "firstName", user.FirstName },
                { "lastName", user.LastName },
                { "gender", user.Gender },
                { "dexterity", user.Dexterity },
                { "status", user.Status },
                { "dalvirel_app_settings", user.Settings.ToJson() }
            });
        }

        /// <summary>
        /// The app settings of a user, stored as JSON in the user's row and on the server. The
        /// master user also keeps the profile colour of each player, by DalviRel id.
        /// </summary>
        public class UserSettings
        {
            private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            [JsonProperty]
            private Dictionary<string, Color> _userColors = new Dictionary<string, Color>();

            public bool IsLefty { get; set; }

            public bool IsMetricDistancesEnabled { get; set; }

            /// <summary>
            /// Wedge matrix presets; the last game's setup starts as the default one.
            /// </summary>
            [JsonProperty]
            public UserGameImprovementsSettings<WedgeMatrixSetupPreset> WMSettings { get; private set; } =
                new UserGameImprovementsSettings<WedgeMatrixSetupPreset> { LastGameSettings = WedgeMatrixSetupPreset.GetDefault() };

            [JsonProperty]
            public UserGameImprovementsSettings<BagMappingSetupPreset> BMSettings { get; private set; } =
                new UserGameImprovementsSettings<BagMappingSetupPreset> { LastGameSettings = BagMappingSetupPreset.GetDefault() };

            internal string ToJson()
            {
                return JsonConvert.SerializeObject(this, JsonSettings);
            }

            internal static UserSettings FromJson(string json)
            {
                return string.IsNullOrEmpty(json) ? new UserSettings() : JsonConvert.DeserializeObject<UserSettings>(json, JsonSettings) ?? new UserSettings();
            }

            /// <summary>
            /// White for a player with no colour.
            /// </summary>
            public Color GetUserColor(string dalviRelId)
            {
                return dalviRelId != null && _userColors.TryGetValue(dalviRelId, out Color color) ? color : Color.white;
            }

            public bool IsColorUsed(Color color)
            {
                return _userColors.Values.Any(c => c.NearEquals(color));
            }

            public void SetUserColor(string dalviRelId, Color color)
            {
                _userColors[dalviRelId] = color;
                Save();
            }

            public void ClearUserColor(string dalviRelId)
            {
                _userColors.Remove(dalviRelId);
                Save();
            }

            /// <summary>
            /// The user whose settings these are; a colour change is saved with that user, here and on the server.
            /// </summary>
            [JsonIgnore]
            internal User Owner { get; set; }

            private void Save()
            {
                if (Owner != null)
                {
                    LoginManager.UpdateUser(Owner);
                }
            }

            /// <summary>
            /// Frees the colours of players no longer in the list.
            /// </summary>
            public void CheckFreeColors(IEnumerable<string> dalviRelIds)
            {
                foreach (var id in _userColors.Keys.Except(dalviRelIds).ToList())
                {
                    _userColors.Remove(id);
                }
            }
        }
    }
}
