/*
 * Managed declarations for a native library: a Cdecl log callback, enums for adapters, box state,
 * connection, domain, errors and log levels, and structs for box status, shot counts, connection
 * details, flight data and initialization. With no StructLayout attribute, C# lays these structs
 * out sequentially in declared order. Fixed-size strings and arrays are embedded inline, so
 * reordering or resizing a field moves every later offset.
 */
namespace MelriTix
{
	// Namespace: MelriTix
	[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
	public delegate void LogMsgDelegate(System.IntPtr handle, MelriTix.TELDETORLogLevelType level, System.IntPtr message);

	// Namespace: MelriTix
	public enum TELDETORAdapterType
	{
		/// <summary>
		/// WIRELESS is 0, so a zero-filled TELDETORCommBoxDataParamsType reports a wireless adapter
		/// even though its boxConnectionType reads UNKNOWN, which is also 0.
		/// </summary>
		TELDETOR_INTERFACE_WIRELESS,
		TELDETOR_INTERFACE_ETHERNET,
		TELDETOR_INTERFACE_USB,
		TELDETOR_INTERFACE_UNKNOWN,
		TELDETOR_INTERFACE_LAST
	} // MelriTix.TELDETORAdapterType

	// Namespace: MelriTix
	public enum TELDETORBoxBallPositionType
	{
		TELDETOR_BALL_POSITION_OK,
		TELDETOR_BALL_POSITION_NEAR,
		TELDETOR_BALL_POSITION_FAR,
		TELDETOR_BALL_POSITION_UNKNOWN
	} // MelriTix.TELDETORBoxBallPositionType

	// Namespace: MelriTix
	public enum TELDETORBoxChargingStateType
	{
		TELDETOR_BATT_NOT_CHARGING,
		TELDETOR_BATT_CHARGING
	} // MelriTix.TELDETORBoxChargingStateType

	// Namespace: MelriTix
	public enum TELDETORBoxConnectionType
	{
		TELDETOR_BOX_CONNECTION_UNKNOWN,
		TELDETOR_BOX_CONNECTION_DIRECT_MODE,
		TELDETOR_BOX_CONNECTION_NETWORK_MODE,
		TELDETOR_BOX_CONNECTION_USB_MODE,
		TELDETOR_BOX_CONNECTION_LAST
	} // MelriTix.TELDETORBoxConnectionType

	// Namespace: MelriTix
	public enum TELDETORBoxHandednessStateType
	{
		TELDETOR_HANDEDNESS_RIGHT,
		TELDETOR_HANDEDNESS_LEFT,
		TELDETOR_HANDEDNESS_LAST
	} // MelriTix.TELDETORBoxHandednessStateType

	// Namespace: MelriTix
	public enum TELDETORBoxMmsReadModeType
	{
		TELDETOR_BOX_MMS_SOFT_READ,
		TELDETOR_BOX_MMS_FORCE_READ,
		TELDETOR_BOX_MMS_NEVER_READ
	} // MelriTix.TELDETORBoxMmsReadModeType

	// Namespace: MelriTix
	public struct TELDETORBoxParamsType
	{
		// Fields
		public MelriTix.TELDETORBoxHandednessStateType handednessState;
		public MelriTix.TELDETORBoxChargingStateType chargingState;
		public float batteryPercent;
		public float boxRoll;
		public float boxTilt;
		public int isBoxInAPMode;
		public int rssiLevel;
	} // MelriTix.TELDETORBoxParamsType

	// Namespace: MelriTix
	public struct TELDETORBoxShotsDataType
	{
		// Fields
		public int totalShotsTaken;
		/// <summary>
		/// ByValTStr embeds a 37-character buffer and keeps room for a terminating null, so at most
		/// 36 characters cross, and longer text is cut.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 37)]
		public string swUuid;
	} // MelriTix.TELDETORBoxShotsDataType

	// Namespace: MelriTix
	public struct TELDETORCommBoxDataParamsType
	{
		// Fields
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 33)]
		public string boxName;
		/// <summary>
		/// Each inline buffer holds one character fewer than its SizeConst: 15 for each IP string,
		/// 255 for adapterName and 32 for boxName.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
		public string boxIP;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
		public string adapterName;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
		public string adapterIP;
		public MelriTix.TELDETORAdapterType adapterType;
		public MelriTix.TELDETORBoxConnectionType boxConnectionType;
	} // MelriTix.TELDETORCommBoxDataParamsType

	// Namespace: MelriTix
	public enum TELDETORDomainType
	{
		/// <summary>
		/// BEGIN shares 0 with SELVIZO, and LAST shares 1 with MIBETIA. A loop from BEGIN to LAST
		/// visits 0 and 1 and skips UNKNOWN (2).
		/// </summary>
		TELDETOR_BEGIN = 0x0,
		TELDETOR_SELVIZO = 0x0,
		TELDETOR_MIBETIA = 0x1,
		TELDETOR_LAST = 0x1,
		TELDETOR_UNKNOWN = 0x2
	} // MelriTix.TELDETORDomainType

	// Namespace: MelriTix
	public enum TELDETORErrType
	{
		/// <summary>
		/// SUCCESS is 0, so an unset or default TELDETORErrType reads as success.
		/// </summary>
		TELDETOR_ERR_SUCCESS,
		/// <summary>
		/// Error codes run from 1 to 6 after SUCCESS, and LAST is 7, one past FAIL_UNKNOWN.
		/// </summary>
		TELDETOR_ERR_RESOURCE_ERROR,
		TELDETOR_ERR_BUSY,
		TELDETOR_ERR_PARAMETER_INVALID,
		TELDETOR_ERR_UNAVAILABLE,
		TELDETOR_ERR_BOX_NOT_CONNECTED,
		TELDETOR_ERR_FAIL_UNKNOWN,
		TELDETOR_ERR_LAST
	} // MelriTix.TELDETORErrType

	// Namespace: MelriTix
	public struct TELDETORFlightParamsType
	{
		// Fields
		public float carry;
		public float side;
		public float maxHeight;
		public float flightDuration;
		public int validPointCount;
		/// <summary>
		/// ByValArray embeds exactly 2010 TELDETORPointInSpaceType records, and reading the struct
		/// back yields a 2010-element array; validPointCount is a separate field.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2010, ArraySubType = System.Runtime.InteropServices.UnmanagedType.Struct)]
		public MelriTix.TELDETORPointInSpaceType[] pts;
	} // MelriTix.TELDETORFlightParamsType

	// Namespace: MelriTix
	public struct TELDETORInitType
	{
		// Fields
		public MelriTix.TELDETOROperationModeType teldetorOperationMode;
		public int generateFlightData;
		public System.IntPtr loggerData;
		public MelriTix.TELDETORNetworkStateType networkState;
		public int ripeEmulatorMode;
		/// <summary>
		/// These IntPtr fields carry only addresses, so the marshaler copies no text. Whoever
		/// allocates the strings owns that memory and must keep it valid while the native call uses
		/// it.
		/// </summary>
		public System.IntPtr boxCacheFilePath;
		public MelriTix.TELDETORServerUrlMode serverUrlMode;
		public System.IntPtr softwareVersion;
		public System.IntPtr platform;
		public System.IntPtr sdkDataFolderPath;
		public System.IntPtr fwFolderPath;
		public System.IntPtr logFolderPath;
		public System.IntPtr otaFolderPath;
		public System.IntPtr debugFolderPath;
		public int sdkDebugLevel;
	} // MelriTix.TELDETORInitType

	// Namespace: MelriTix
	public struct TELDETORAbstLoggerType
	{
		// Fields
		public System.IntPtr handle;
		/// <summary>
		/// Marshaling turns logMsgFunc into a native function pointer, but that pointer does not
		/// keep the delegate alive. A managed reference must hold the delegate for as long as
		/// native code may call it.
		/// </summary>
		public MelriTix.LogMsgDelegate logMsgFunc;
	} // MelriTix.TELDETORAbstLoggerType

	// Namespace: MelriTix
	public enum TELDETORLogLevelType
	{
		TELDETOR_LOG_LEVEL_DEBUG,
		TELDETOR_LOG_LEVEL_INFO,
		TELDETOR_LOG_LEVEL_WARNING,
		TELDETOR_LOG_LEVEL_ERROR
	} // MelriTix.TELDETORLogLevelType
}
