// Stand-in of the launch-monitor vendor's SDK (not available here): the security wrapper around the device library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using EnginePlayer;
using MelriTix;
using MelriTix.DalviRelSW;
using MelriTix.Interfaces;
using UnityEngine.SceneManagement;

namespace Security
{
    /// <summary>
    /// Reports the device described by the settings LM_CONNECTED (0: no device), LM_ESN, LM_BATTERY,
    /// LM_CHARGING (1: charging) and LM_CONNECTION. There is no licence server behind it: every licence check refuses, so
    /// IsLicenseChecked stays false and the licence grants no feature.
    /// </summary>
    public class SecurityWrapperService
    {
        private const string DefaultEsn = "DEMO-ESN-0001";
        private const string ConnectionPrefix = "TELDETOR_BOX_CONNECTION_";

        private readonly List<string> _esnCache = new List<string>();
        private ILogger _logger;
        private ISWExternalInterface _externalInterface;
        private bool _started;
        /// <summary>
        /// Scene in which the licence was last checked; null until the next scene is seen.
        /// </summary>
        private string _licenseScene;

        // The device's shots come from typed lines: the player's `shot` command stands for a ball hit in front of the device.
        static SecurityWrapperService()
        {
            Player.AddCommand("shot", ReportShot, "shot NAME=VALUE ...  the launch monitor measures a hit (" + string.Join(", ", ShotValues.Select(f => f.Name)) + ")");
        }

        public SecurityWrapperService()
        {
            Instance = this;
        }

        /// <summary>
        /// Raised for each shot the device measures.
        /// </summary>
        public static event Action<DeviceShot> ShotReported;

        private static FieldInfo[] ShotValues => typeof(DeviceShot).GetFields();

        /// <summary>
        /// Reads "name=value" pairs (names as in DeviceShot, any case; values left out are 0) and reports the shot.
        /// </summary>
        private static void ReportShot(string line)
        {
            var shot = new DeviceShot();
            foreach (string pair in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=');
                FieldInfo field = ShotValues.FirstOrDefault(f => string.Equals(f.Name, parts[0], StringComparison.OrdinalIgnoreCase));
                if (field == null || parts.Length != 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                {
                    throw new ArgumentException("shot takes NAME=VALUE pairs, names: " + string.Join(", ", ShotValues.Select(f => f.Name)));
                }
                field.SetValue(shot, value);
            }
            if (ShotReported == null)
            {
                throw new InvalidOperationException("no game scene is waiting for a shot");
            }
            ShotReported(shot);
        }

        public static SecurityWrapperService Instance { get; private set; }

        public bool IsConnected { get; private set; }

        public string ESN { get; private set; } = "";

        public string CachedEsn
        {
            get { return _esnCache.Count > 0 ? _esnCache[_esnCache.Count - 1] : ""; }
        }

        public bool IsLicenseChecked { get; private set; }

        public float BoxBatteryPercent { get; private set; }

        public bool BatteryIsCharging { get; private set; }

        public TELDETORBoxConnectionType ConnectionType { get; private set; }

        /// <summary>
        /// Features the licence grants, read by the game after SetMMSData: none.
        /// </summary>
        public IReadOnlyCollection<STSWMMSFeatureFlagType> MMSFeatures
        {
            get { return Array.Empty<STSWMMSFeatureFlagType>(); }
        }

        public void Init(ILogger logger, ILogger externalLogger, IInternetVerifier internetVerifier, ISWExternalInterface externalInterface)
        {
            _logger = logger;
            _externalInterface = externalInterface;
            _logger.Info("Security wrapper initialized");
        }

        public void OnEnable()
        {
            if (_started)
            {
                Connect();
            }
        }

        public void Start()
        {
            _started = true;
            Connect();
        }

        /// <summary>
        /// Checks the licence once each time a connected device enters a scene the game allows MMS
        /// updates in.
        /// </summary>
        public void Update()
        {
            if (!IsConnected || _externalInterface == null)
            {
                return;
            }

            Scene scene = SceneManager.GetActiveScene();
            if (scene.name == _licenseScene)
            {
                return;
            }
            _licenseScene = scene.name;

            if (_externalInterface.IsCorrectSceneForUpdateMMS(scene))
            {
                CheckLicense();
            }
        }

        public void OnDisable()
        {
            IsConnected = false;
            ESN = "";
            _licenseScene = null;
        }

        public void OnApplicationPause(bool pauseStatus)
        {
        }

        public void SetHandedness(bool isLefty)
        {
            _logger?.Info("Box handedness set to " + (isLefty ? "left" : "right"));
        }

        public void AddEsnToCache(string esn)
        {
            if (!string.IsNullOrEmpty(esn) && !_esnCache.Contains(esn))
            {
                _esnCache.Add(esn);
            }
        }

        public void DisarmBox()
        {
            _logger?.Info("Box disarmed");
        }

        private void Connect()
        {
            if (Environment.GetEnvironmentVariable("LM_CONNECTED") == "0")
            {
                _logger?.Info("No device found");
                return;
            }

            ESN = Setting("LM_ESN", DefaultEsn);
            BoxBatteryPercent = float.TryParse(Setting("LM_BATTERY", "100"), NumberStyles.Float, CultureInfo.InvariantCulture, out float battery) ? battery : 100f;
            BatteryIsCharging = Setting("LM_CHARGING", "0") == "1";
            ConnectionType = ReadConnectionType();
            IsConnected = true;
            AddEsnToCache(ESN);
            _logger?.Info("Device " + ESN + " connected, " + ConnectionType);
        }

        /// <summary>
        /// The state behind a passed licence check, which no check here reaches: the licence is checked and the device
        /// reports its battery. Only tests and tries begin there (tests/GameRunner's `licensed` line), until the next check.
        /// </summary>
        internal void BeginBehindLicenseCheck()
        {
            IsLicenseChecked = true;
            _externalInterface.SetBatteryChecking(true);
        }

        /// <summary>
        /// LM_CONNECTION takes a member name with or without its prefix, e.g. USB_MODE; anything
        /// else gives direct mode.
        /// </summary>
        private static TELDETORBoxConnectionType ReadConnectionType()
        {
            string name = Setting("LM_CONNECTION", "").Trim().ToUpperInvariant();
            if (!name.StartsWith(ConnectionPrefix))
            {
                name = ConnectionPrefix + name;
            }
            return Enum.TryParse(name, out TELDETORBoxConnectionType type) && Enum.IsDefined(typeof(TELDETORBoxConnectionType), type)
                ? type
                : TELDETORBoxConnectionType.TELDETOR_BOX_CONNECTION_DIRECT_MODE;
        }

        private static string Setting(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }

        /// <summary>
        /// No licence server answers here, so the check refuses: the game is told to read the
        /// licence (which grants nothing) and is shown the unregistered-device notice.
        /// </summary>
        private void CheckLicense()
        {
            IsLicenseChecked = false;
            _logger?.Warning("License check refused for device " + ESN);
            _externalInterface.SetMMSData();
            _externalInterface.ShowEvaluationPeriodMessage(new MMSLicense
            {
                Header = "DEVICE NOT REGISTERED",
                Body = "This device has no valid license. Register the device to your account to use it.",
                ValidationResult = STSWMMSValidationResultType.TELDETOR_VALIDATION_DEVICE_NOT_REGISTERED_BLOCK
            });
        }
    }

    /// <summary>
    /// A measured shot: ball speed and club speed in mph, angles in degrees (side angle: right of the
    /// target line is positive), spins in rpm, carry, offline and height in yards, flight time in seconds.
    /// </summary>
    public class DeviceShot
    {
        public float ballSpeed;
        public float launchAngle;
        public float sideAngle;
        public float backSpin;
        public float sideSpin;
        public float carry;
        public float offline;
        public float height;
        public float flightTime;
        public float clubSpeed;
        public float attackAngle;
        public float dynamicLoft;
        public float faceAngle;
        public float swingPath;
    }
}
