// Stand-in of the launch-monitor vendor's SDK (not available here): the MelriTix types its API uses that src/MelriTix/Il2CppMelriTixMetadata.cs names but does not declare.
using System;
using System.Runtime.InteropServices;

namespace MelriTix
{
    /// <summary>
    /// Network state the game's internet verifier reports to the SDK.
    /// </summary>
    public enum TELDETORNetworkStateType
    {
        TELDETOR_NETWORK_VERIFIED_ONLINE,
        TELDETOR_NETWORK_VERIFIED_OFFLINE
    }

    /// <summary>
    /// Which licence server the SDK talks to.
    /// </summary>
    public enum TELDETORServerUrlMode
    {
        TELDETOR_SERVER_URL_BETA_TESTING
    }

    /// <summary>
    /// Same shape as RIPEOperationModeType: only the default mode, then the count marker.
    /// </summary>
    public enum TELDETOROperationModeType
    {
        TELDETOR_MODE_DEFAULT = 0,
        TELDETOR_MODE_LAST
    }

    /// <summary>
    /// Same shape as RIPEPointInSpaceType: one flight point with its time.
    /// </summary>
    public struct TELDETORPointInSpaceType
    {
        public double x;
        public double y;
        public double z;
        public double time;
    }

    /// <summary>
    /// Same shape as RIPENetworkScanListParamsType: one scanned access point.
    /// </summary>
    public struct TELDETORNetworkScanListParamsType
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public String SSID;

        public float signalLevel;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String securityType;

        public byte isSupported;
    }

    /// <summary>
    /// Features a membership licence can grant.
    /// </summary>
    public enum STSWMMSFeatureFlagType
    {
        Settings_GolferOrientation,
        Settings_PracticeGreen
    }
}
