using System;
using System.Runtime.InteropServices;

namespace MelriTix 
{
    /// <summary>
    /// RIPEErrType represents library errors.
    /// </summary>
    public enum RIPEErrType
    {
        /// <summary> Operation succeed </summary>
        RIPE_ERR_SUCCESS = 0,
        /// <summary> Unable to allocate required resources. </summary>
        RIPE_ERR_RESOURCE_ERROR,
        /// <summary> An operation is in progress, command couldn't proceed. </summary>
        RIPE_ERR_BUSY,
        /// <summary> Command invalid [in the current context / for current connection type / will not generate result]. </summary>
        RIPE_ERR_PARAMETER_INVALID,
        /// <summary> Command is currently unavailable. </summary>
        RIPE_ERR_UNAVAILABLE,
        /// <summary> Failed to connect to device. </summary>
        RIPE_ERR_BOX_NOT_CONNECTED,
        /// <summary> Unknown error. </summary>
        RIPE_ERR_FAIL_UNKNOWN,

        /// <summary>
        /// This is not a real error. It is the count of the codes above it: numbering starts at 0
        /// and each member adds one, so it equals 7. The native library returns plain integers that
        /// are cast to this enum, so every value must keep matching the native numbering. Inserting
        /// a code in the middle renumbers everything after it and makes results decode as the wrong
        /// error. New codes only belong directly before this member, and then its value grows by
        /// one. A returned value at or above it has no named meaning here.
        /// </summary>
        RIPE_ERR_LAST
    };

    /// <summary>
    /// RIPEBoxConnectionType is enumeration for connection modes
    /// </summary>
    public enum RIPEBoxConnectionType
    {
        /// <summary> Unknown mode </summary>
        RIPE_BOX_CONNECTION_UNKNOWN = 0,
        /// <summary> Connected directly to DalviRel device hotspot </summary>
        RIPE_BOX_CONNECTION_DIRECT_MODE,
        /// <summary> Connected through network </summary>
        RIPE_BOX_CONNECTION_NETWORK_MODE,
        /// <summary> Connected over USB (USB Power and Data) </summary>
        RIPE_BOX_CONNECTION_USB_MODE,

        /// <summary>
        /// This is a count marker, equal to 4, and never a mode the device reports. Here unknown is
        /// 0, so a default or zeroed struct reads as an unknown connection. Direct, network and USB
        /// must keep the values 1, 2 and 3 because the native library sends these integers.
        /// </summary>
        RIPE_BOX_CONNECTION_LAST
    };

    /// <summary>
    /// RIPEEncryptionType is enumeration that represent the possible encryption methods
    /// </summary>
    public enum RIPEEncryptionType
    {
        /// <summary> Encryption: None </summary>
        RIPE_ENCRYPT_NONE = 0,
        /// <summary> Encryption: WEP Open </summary>
        RIPE_ENCRYPT_WEP_OPEN,
        /// <summary> Encryption: WEP Shared Key </summary>
        RIPE_ENCRYPT_WEP_SHARED,
        /// <summary> Encryption: WPA </summary>
        RIPE_ENCRYPT_WPA,
        /// <summary> Encryption: WPA2 </summary>
        RIPE_ENCRYPT_WPA2,
        /// <summary> Encryption: WPA_WPA2 </summary>
        RIPE_ENCRYPT_WPA_WPA2
    };

    /// <summary>
    /// RIPEOperationModeType is enumeration that provides operation modes
    /// </summary>
    public enum RIPEOperationModeType
    {
        /// <summary> Net work mode is set to default mode. </summary>
        RIPE_MODE_DEFAULT = 0,

        /// <summary>
        /// This marker equals 1, because only the default mode exists. A RIPEInitType left at its
        /// default value already selects RIPE_MODE_DEFAULT. New modes must go before this member so
        /// that the default keeps the value 0.
        /// </summary>
        RIPE_MODE_LAST
    };

    /// <summary>
    /// RIPEVersion is structure to provide library version
    /// </summary>
    public struct RIPEVersion
    {
        /// <summary> Major version number - digit before decimal point. </summary>
        public float majorVer;
        /// <summary> Minor version number - digit after decimal point. </summary>
        public float minorVer;
    };

    /// <summary>
    /// RIPEPointInSpaceType is structure to provide flight data point with 4 values </summary>
    public struct RIPEPointInSpaceType
    {
        /// <summary> X coordinate value </summary>
        public double x;
        /// <summary> Y coordinate value </summary>
        public double y;
        /// <summary> Z coordinate value </summary>
        public double z;
        /// <summary> Time coordinate value </summary>
        public double time;
    };

    /// <summary>
    /// RIPEFlightParamsType is structure to provide flight parameters of the device
    /// </summary>
    public struct RIPEFlightParamsType
    {
        /// <summary> Carry distance </summary>
        public float carry;
        /// <summary> side distance</summary>
        public float side;
        /// <summary> attain Maximum height of each swing shot</summary>
        public float maxHeight;
        /// <summary> attain Flight time of each swing shot</summary>
        public float flightDuration;
        /// <summary> Valid point count </summary>
        public Int32 validPointCount;

        /// <summary> pts holds flight data points </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2010, ArraySubType = UnmanagedType.Struct)]
        public RIPEPointInSpaceType[] pts;

    };

    /// <summary>
    /// RIPESpinParamsType is structure to provide 3D spin values of the device
    /// </summary>
    public struct RIPESpinParamsType
    {
        /// <summary> Mesured total 3D spin </summary>
        public float totalSpin;
        /// <summary> Back spin value</summary>
        public float backSpin;
        /// <summary> Side Spin value</summary>
        public float sideSpin;
        /// <summary> Spin axis value</summary>
        public float spinAxis;
        /// <summary> total 3D spin confidence  </summary>
        public float measurementConfidence;
    };

    /// <summary>
    /// RIPEBoxBallPositionType is enumeration to provide ball position on box
    /// </summary>
    public enum RIPEBoxBallPositionType
    {
        /// <summary> Ball position is on point </summary>
        RIPE_BALL_POSITION_OK = 0,
        /// <summary> Ball position is near </summary>
        RIPE_BALL_POSITION_NEAR,
        /// <summary> Ball position is far </summary>
        RIPE_BALL_POSITION_FAR,
        /// <summary> Ball position is unknown </summary>
        RIPE_BALL_POSITION_UNKNOWN,
    };

    /// <summary>
    /// RIPESpeedParamsType is structure to hold speed and angle values of device
    /// </summary>
    public struct RIPESpeedParamsType
    {
        /// <summary> Ball total speed </summary>
        public float totalSpeed;
        /// <summary> Ball speed confidence value </summary>
        public float totalSpeedConfidence;
        /// <summary> launch angle value of ball </summary>
        public float launchAngle;
        /// <summary> launch angle confidence value </summary>
        public float launchAngleConfidence;
        /// <summary> Horizontal angle value of golf ball </summary>
        public float horizontalAngle;
        /// <summary> Horizontal angle confidence value </summary>
        public float horizontalAngleConfidence;
        /// <summary> gives the position of golf ball </summary>
        public RIPEBoxBallPositionType startBallPositionStatus;

    };

    /// <summary>
    /// RIPEAdapterType provides adapter type
    /// </summary>
    public enum RIPEAdapterType
    {
        /// <summary> Wireless adapter</summary>
        RIPE_INTERFACE_WIRELESS = 0,
        /// <summary> Ethernet adapter</summary>
        RIPE_INTERFACE_ETHERNET,
        /// <summary> USB adapter</summary>
        RIPE_INTERFACE_USB,
        /// <summary> Unknown adapter</summary>
        RIPE_INTERFACE_UNKNOWN,

        /// <summary>
        /// This is a count marker, not an adapter kind. With implicit numbering from 0 it equals 4.
        /// Note that RIPE_INTERFACE_UNKNOWN sits at 3, after the real adapters rather than at 0. A
        /// zero-initialised RIPECommBoxDataParamsType therefore reads as a wireless adapter, not as
        /// unknown. Keep the existing members in this order so their values stay aligned with the
        /// native side.
        /// </summary>
        RIPE_INTERFACE_LAST
    }

    /// <summary>
    /// CommBoxDataParamsType is structure to provide comm box data parameters from the device
    /// </summary>
    public struct RIPECommBoxDataParamsType
    {
        /// <summary> Network Name</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public String boxName;

        /// <summary> IP address </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String boxIP;

        /// <summary> Adapter name</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String adapterName;

        /// <summary> IP address </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String adapterIP;
        /// <summary>adapterType provide adapter type</summary>
        public RIPEAdapterType adapterType;
        /// <summary>BoxConnectionType provide connection mode type</summary>
        public RIPEBoxConnectionType boxConnectionType;
    }

    /// <summary>
    /// ConfigNetwork is structure to provide network access points
    /// </summary>
    public struct RIPENetworkConfigType
    {
        /// <summary>
        /// This field has no documentation, so its meaning is not stated here. Its position as the
        /// first member still matters. C# structs default to sequential layout, and the marshaller
        /// copies fields in declaration order. Moving, removing or retyping this Int32 shifts the
        /// offsets of SSID, password and every later field relative to what the native side
        /// expects. Keep it 4 bytes wide and first, whatever value the caller puts in it.
        /// </summary>
        public Int32 nodeToConfig;

        /// <summary> SSID (Service Set Identifier) is a unique identifier for a network. </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public String SSID;

        /// <summary> Password. </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public String password;

        /// <summary> Security type of networking </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String securityType;

        /// <summary> Flag to check for valid networking channel number config </summary>
        public Int32 isChannelNumConfigValid;

        /// <summary> Channel number</summary>
        public Int32 channelNum;
    };


    /// <summary>
    /// NetworkScanListParams is structure to provide scanned network access points
    /// </summary>
    public struct RIPENetworkScanListParamsType
    {
        /// <summary> SSID (Service Set Identifier) is a unique identifier for a network. </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public String SSID;

        /// <summary> Signal level </summary>
        public float signalLevel;

        /// <summary> Security type of networking </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String securityType;

        /// <summary> Flag to check if network is supported </summary>
        public byte isSupported;
    };


    /// <summary>
    /// RIPEBoxChargingStateType returns box charging state on the device
    /// </summary>
    public enum RIPEBoxChargingStateType
    {
        /// <summary> Battery not charging </summary>
        RIPE_BATT_NOT_CHARGING = 0,
        /// <summary> Battery charging </summary>
        RIPE_BATT_CHARGING
    };

    /// <summary>
    /// RIPEBoxHandednessStateType return box handedness state on the device
    /// </summary>
    public enum RIPEBoxHandednessStateType
    {
        /// <summary> Box Handedness type right</summary>
        RIPE_HANDEDNESS_RIGHT = 0,
        /// <summary> Box Handedness type left</summary>
        RIPE_HANDEDNESS_LEFT,

        /// <summary>
        /// This is a count marker equal to 2, not a third handedness. Right is 0, so a zeroed
        /// RIPEBoxParamsType reports right-handed rather than an unset state. Any value read from
        /// the device that is 2 or higher falls outside the named members.
        /// </summary>
        RIPE_HANDEDNESS_LAST
    };

    /// <summary>
    /// BoxParamsType is structure to provide box parameters from the device
    /// </summary>
    public struct RIPEBoxParamsType
    {
        /// <summary> Box related params </summary>
        public RIPEBoxHandednessStateType handednessState;
        /// <summary> Box related params </summary>
        public RIPEBoxChargingStateType chargingState;
        /// <summary> Box related params </summary>
        public float batteryPercent;
        /// <summary> Box related params </summary>
        public float boxRoll;
        /// <summary> Box related params </summary>
        public float boxTilt;
        /// <summary> To Check if box is in Access Point Mode </summary>
        public Int32 isBoxInAPMode;
        /// <summary> Rssi Level in dbm </summary>
        public Int32 rssiLevel;
    };

    /// <summary>
    /// RIPEInitType. structure to initialize DalviRel Lib
    /// </summary>
    public struct RIPEInitType
    {
        /// <summary> Library instance is valid </summary>
        public IntPtr handle;

        /// <summary> User input pointer.Should not be used in Unity wrapper </summary>
        public IntPtr AnonymousMember1;

        /// <summary> Operation Mode </summary>
        public RIPEOperationModeType operationMode;

        /// <summary> To generate intelligent data files </summary>
        public Int32 generateFlightData;

        /// <summary> Data files folder path, string should be UTF-8 encoded. </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public String dataFolderPath;

        /// <summary> To get debug messages </summary>
        public Int32 debugLevel;
    };

}
