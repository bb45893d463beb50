/// <summary>
/// Shared enums, delegates, interfaces, string constants and small structs for the golf
/// application, none with logic of its own. The enums fix the integer values that other code
/// stores, compares or casts. These include club order, game types starting at 1, practice fields
/// starting at 201 and message events from 0. The interfaces set contracts for club tracking,
/// login, PDF and shot-history export, scrolling lists, preset storage and practice areas. The
/// constant classes keep SQL table definitions, stored key names and request field names in one
/// place.
/// </summary>
public enum ClubNamesOrder
{
	Undefined,
	Driver,
	/// <summary>
	/// Wood2 to Wood9 take the values 2 to 9, matching their names. Hybrid1 follows at 10, Iron1 at
	/// 19 and PW at 28, and Putter closes at 39, so inserting a member renumbers every later one.
	/// </summary>
	Wood2,
	Wood3,
	Wood4,
	Wood5,
	Wood6,
	Wood7,
	Wood8,
	Wood9,
	Hybrid1,
	Hybrid2,
	Hybrid3,
	Hybrid4,
	Hybrid5,
	Hybrid6,
	Hybrid7,
	Hybrid8,
	Hybrid9,
	Iron1,
	Iron2,
	Iron3,
	Iron4,
	Iron5,
	Iron6,
	Iron7,
	Iron8,
	Iron9,
	PW,
	GW,
	SW,
	LW,
	W50,
	W52,
	W54,
	W56,
	W58,
	W60,
	W64,
	Putter
}


public interface IClubModel
{
	ClubInfo CurrentClub { get; set; }
	System.Collections.Generic.IList<ClubInfo> UsedClubs { get; }
	System.Collections.Generic.IList<UsedClubInfo> UsedClubsColors { get; }
	event System.Action<ClubInfo> OnCurrentClubUpdated;
	int GetClubsColor(ClubInfo club);
	int GetClubsIndex(ClubInfo club);
	bool CheckClubUsed(ClubInfo club);
	void AddToUsedClubs(ClubInfo club);
	void CheckClubsAfterShotRemoval(System.Collections.Generic.List<TFlightData> shots);
	void Reset();
}


public static class DBQueries
{
	/// <summary>
	/// "if not exists" turns the statement into a no-op when the table is already present, so it
	/// can run at every start without failing or touching existing rows.
	/// </summary>
	public const string CreateVersion = "CREATE TABLE if not exists [Version] ([VersionId] NVARCHAR  NULL)";
	/// <summary>
	/// A row inserted without offlineDaysTimeout gets 1. lastOnlineDate is declared TEXT, so the
	/// date is held as a string.
	/// </summary>
	public const string CreateOfflineUse = "CREATE TABLE if not exists [OfflineUse] ([lastOnlineDate] TEXT NULL, [offlineDaysTimeout] INTEGER DEFAULT 1)";
}

/// <summary>
/// Four void delegate types named Delegate, told apart only by their zero to three type parameters.
/// Because they sit in the global namespace, a bare Delegate binds here ahead of System.Delegate
/// imported by a file-level using, so the base type must be written System.Delegate.
/// </summary>
public delegate void Delegate();
public delegate void Delegate<T>(T arg1);
public delegate void Delegate<T, U>(T arg1, U arg2);
public delegate void Delegate<T, U, V>(T arg1, U arg2, V arg3);

public enum FieldComplexity
{
	Easy,
	Medium,
	Hard
}

public enum GAME_TYPE
{
	/// <summary>
	/// Starting at 1 leaves 0 unnamed, so default(GAME_TYPE) matches no member. MULTI_PLAYER is 2
	/// and EVENT is 3.
	/// </summary>
	SINGLE_PLAYER = 1,
	MULTI_PLAYER,
	EVENT
}

public enum GameModeFlags
{
	/// <summary>
	/// Regular is 0, so an unset value reads as Regular. There is no [Flags] attribute and the
	/// values are 0, 1 and 2, so OR-ing Event and MPChallenge gives 3, which names no member.
	/// </summary>
	Regular,
	Event,
	MPChallenge
}

public interface IDraggableItem<T>
{
	T ItemData { get; set; }
	int CellNumber { get; }
	bool IsEmptyForDrop { get; }
	UnityEngine.Transform MyTransform { get; }
	/// <summary>
	/// C# takes an optional parameter's default from the declaration a call binds to. Calls through
	/// IDraggableItem&lt;T&gt; therefore pass false when fullReset is omitted, whatever default an
	/// implementing class declares.
	/// </summary>
	void ResetItem(bool fullReset = false);
}


public interface IEmailSender
{
	void SendMail(string toAddress, string subject, string body, string pathToAttach);
}


public interface IFileWriter
{
	void WriteToFile(string path, string text);
	void RemoveFile(string path);
}


public interface IGameExport
{
	void AddImage(int pageNumber, UnityEngine.Texture2D texture, float xInPercent, float yInPercent, float textureWidthInPercent, float textureHeightInPercent, float borderWidth = 3f);
	void ReplaceTextFieldByImage(int pageNumber, string[] txtFieldNames, UnityEngine.Texture2D[] textures, bool flattering = true);
	/// <summary>
	/// Returns an IEnumerator, so a caller must drive it, for example with Unity's StartCoroutine.
	/// If an implementation is an iterator method, none of its work runs until enumeration begins.
	/// </summary>
	System.Collections.IEnumerator AddAndFillTemplate(string templateName, System.Collections.Generic.Dictionary<string, string> values, bool flattering = true);
	void AddPdfToList(string pathToPdf);
	void DrawRectangles(System.Collections.Generic.IList<GraphBarInfo> rectangles);
	string SaveFinalDocument(string fullPath);
}


public interface ILoginProcess
{
	Data.User User { get; }
	string AuthNickName { get; }
	bool IsMaster { get; }
	bool IsSuccess { get; }
	string Token { get; }
	/// <summary>
	/// The outcome reaches the caller through authenticateCallback, not through a return value.
	/// </summary>
	void StartLoginProcess(string username, string password, bool isHashed, bool rememberUser, System.Action<AuthenticateCallback> authenticateCallback);
	void BuildUserOnline(string token, string username, System.Action<AuthenticateCallback> authenticateCallback);
	void ContinueAuthProcess(string password);
	void CancelAuthProcess();
}


public interface IPerformaceItem
{
	void FillData(PerformanceData greenPerfomanceData);
	void DestroyItem();
}


public interface IPracticeAreaController
{
	bool IsFairwaysTurnedOn { get; }
	bool IsPracticeGreensTurnedOn { get; }
	PracticeAreaFieldType FieldType { get; }
	float Distance { get; }
	bool IsTurnedOn { get; }
	event System.Action OnNewSubActivityStartedEvent;
	event System.Action OnSubActivityFinishedEvent;
	void Setup();
	void BallReadyToHit();
	void BallStartedFlight();
	void BallEndedFlight(UnityEngine.Transform ballTrans);
	void SaveShotData(Data.Shot shotdata);
	void UpdateTargetInfo(PracticeAreaFieldType fieldType, float distance);
	void OnHideSettings();
	void ApplyPracticeGreensSettings(PracticeGreenSettings settings);
	void ApplyFairwaysSettings(FairwaysSettings settings);
	System.Collections.Generic.List<PerformanceData> GetPerfomanceList();
	void ShutDown();
}


public interface IProcessWaitScreen
{
	int WaitProcessCounter { get; set; }
	void SetMessage(string message);
}


public interface IScrollableItem
{
	UnityEngine.Transform Transform { get; }
	UnityEngine.RectTransform RectTransform { get; }
	bool UpdateItemView(int index);
	float GetVerticalSize();
	float GetHorizontalSize();
}


public interface IScrollableItemData<T> : IScrollableItem
{
	T Value { get; set; }
	int Index { get; set; }
	void Initialization(IScrollRectCollection<T> itemsCollection, int index);
}


public interface IScrollRectCollection<T>
{
	int Count { get; }
	T GetElement(int index);
}


public interface ISetupPreset
{
	string PresetName { get; }
	bool IsCorrect { get; }
}


public interface ISetupPresetsCollection<T>
{
	System.Collections.Generic.IEnumerable<T> Presets { get; }
	void AddPreset(T preset);
	/// <summary>
	/// GetPreset and RemovePreset find a preset by its string name, while AddPreset and
	/// UpdatePreset take the whole T. ISetupPreset.PresetName supplies such a name.
	/// </summary>
	T GetPreset(string name);
	void UpdatePreset(T preset);
	void RemovePreset(string name);
}


public interface IShotHistoryExport
{
	/// <summary>
	/// Like AddAndFillTemplate, this returns an IEnumerator that a caller must drive.
	/// </summary>
	System.Collections.IEnumerator CreateDocument(string pathToDocument, string activityType, string activityDate, string username, UnityEngine.Texture2D headerImage);
	void CloseDocument();
	void CreateTable(System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>> sectionHeaderValues, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> headerValues, System.Collections.Generic.List<int> separatorsPosIdx);
	void CloseCurrentTable();
	void AddClubHeader(string clubString, string dispersionString);
	/// <summary>
	/// Colors are iTextSharp BaseColor values, and fontStyle is an int like iTextSharp's own font
	/// style constants, which can be combined bitwise.
	/// </summary>
	void AddRow(System.Collections.Generic.IEnumerable<string> elements, iTextSharp.text.BaseColor textColor, int fontStyle, iTextSharp.text.BaseColor bgColor, System.Collections.Generic.List<int> separatorsPosIdx);
	void AddNotes(string notes);
	void SetOffsetStartPage(int offset);
}


public interface IShotHistoryGraphView
{
	void OnShotSelected(bool isSelected, ShotHistoryRowView rowView);
}


public interface IShotHistoryTableView
{
	void OnShotSelected(bool isSelected, ShotHistoryRowView rowView);
	void OnShotDeleted(TFlightData flightData);
}


public interface IShowable
{
	void Hide();
	void Show();
}


public interface ITargetHitResultReceiver
{
	void SetBallHitResult(bool result);
}


public interface IUpdatable
{
	void Update();
}

public static class KeyConstants
{
	/// <summary>
	/// Several values differ from their constant names. For example, KeyCurrentSessionId is
	/// "CurrentSessionID" and KeyUserBag is "user_bag", so stored data should be reached through
	/// these constants rather than retyped names.
	/// </summary>
	public const string KeyOfflineMode = "OfflineMode";
	public const string KeySessionEnded = "SessionEnded";
	public const string KeyDatabaseFullyCreated = "DatabaseFullyCreated";
	public const string KeyOfflineModeIsLefty = "OfflineModeIsLefty";
	public const string KeyCurrentSessionId = "CurrentSessionID";
	public const string KeyDalviRelAccountCreated = "DalviRelAccountCreated";
	public const string KeyDataSyncedFromServer = "DataSyncedFromServer";
	public const string KeySessionEsnActivityId = "Session_esnActivityId";
	public const string KeyUserBag = "user_bag";
	public const string KeyCurentLoggedPlayerSessionId = "CurentLoggedPlayerSessionID";
	public const string KeyDatabaseRestoredE = "DatabaseRestored_E";
	public const string KeyNetworkName = "NetworkName";
	public const string KeySecurity = "Security";
	public const string KeyPassword = "Password";
}

[System.Serializable]
public struct LocalizetRectTransformSettings
{
	public bool IsCorrect;
	public UnityEngine.Vector2 AnchorMin;
	public UnityEngine.Vector2 AnchorMax;
	public LocalizationManager.Localization Localization;
}


public enum MESSAGE_EVENTS
{
	/// <summary>
	/// Members count up from 0 to UNREGISTER_DALVIREL at 42. Inserting one shifts every later
	/// value, which matters wherever the numbers are stored or compared.
	/// </summary>
	SESSION_START = 0,
	SESSION_END,
	SHOT_COMPLETE,
	RETURNED_FROM_APICALL,
	CREATE_LOCAL_GUEST,
	GET_GUEST_LIST,
	GET_USER_FRIEND,
	GET_USER_INFO_SIMPLE,
	GET_CUSTOMER_ID,
	UPDATE_USER,
	UPDATE_USER_GUEST,
	GET_SESSION_GUI,
	SESSIONGUID_ACQUIRED,
	CREATE_ACCOUNT,
	RESET_PASSWORD,
	ADD_SESSION,
	ADD_SHOT,
	GET_ACTIVITY_USERS_LIST,
	GET_ACTIVITIES_LIST,
	GET_ACTIVITY,
	GET_ACTIVITY_SHOTS_LIST,
	GET_SESSION,
	GET_SESSIONS_LIST,
	GET_SESSION_SHOTS_LIST,
	GET_SHOT,
	GET_UPSELL_INFO,
	GET_AGGREGATED_DATA,
	UPDATE_ACTIVITY,
	UPDATE_ACTIVIT_USERS,
	UPDATE_SESSION,
	GET_WEATHER,
	GET_BAG_CONTENTS,
	GET_CLUB_TYPES,
	GET_BAGS,
	GET_USER_BAGS,
	GET_EQUIPMENT,
	GET_KEY,
	GET_USER_CLUBS,
	UPDATE_BAG_CONTENTS,
	UPDATE_BAGS,
	UPDATE_USER_CLUB,
	REGISTER_DALVIREL,
	UNREGISTER_DALVIREL
}


public interface PdfCreatorService
{
	void CreateNewDocument(string title, string author);
	string SaveDocument(string path, string docName);
	/// <summary>
	/// An omitted width and height become 612 and 792. Like every optional default, these values
	/// are fixed into each call site at compile time.
	/// </summary>
	void AddPage(int width = 612, int height = 792);
	void AddImage(string imagePath, float xInPercent, float yInPercent, float textureWidth, float textureHeight);
	void AddHeader(string header, string userName, int size);
	void CreateTable(string date, string clubName, System.Collections.Generic.List<string> headers = null);
	void AddTableToCurrentPage();
	void AddRow(System.Collections.Generic.List<string> data);
	bool IsTableCanFitOnCurrentPage();
	bool IsRowCanFitOnCurrentPage();
}


public enum PracticeAreaFieldType
{
	/// <summary>
	/// The nine fields run from 201 to 209, with Med1 at 204 and Hard1 at 207. The default value 0
	/// names no field.
	/// </summary>
	Easy1 = 201,
	Easy2,
	Easy3,
	Med1,
	Med2,
	Med3,
	Hard1,
	Hard2,
	Hard3
}

public enum PracticeAreaGameType
{
	PracticeGreens,
	Fairways
}

internal static class RequestFields
{
	public const string Session = "session";
	public const string DevKey = "dev";
	public const string Esn = "esn";
	public const string Data = "data";
	public const string UserName = "username";
	public const string Email = "email";
	/// <summary>
	/// HashedPassword and HashedPasswordNew are distinct keys, "hashedpw" and "hashPassword", so a
	/// request carries whichever one the caller writes.
	/// </summary>
	public const string HashedPassword = "hashedpw";
	public const string HashedPasswordNew = "hashPassword";
	public const string DalvirelId = "dalvirel-id";
	public const string Status = "status";
	public const string FirmwareVersion = "firmwareversion";
	public const string SoftwareVersion = "v";
	public const string FriendSessionId = "friendsessionid";
	public const string Device = "device";
	public const string DeviceDalviRel = "dalvirel";
	public const string NewNickName = "new_nickname";
	public const string Platform = "platform";
	public const string LogData = "log";
	public const string Note = "note";
	public const string LogFile = "logzip";
	public const string ShowClubs = "showclubs";
	public const string ForceJsonObjects = "forceJSONObjects";
	public const string HashedEsn = "hashedEsn";
	public const string ReadTermsOfUse = "readTermOfUse";
}

public enum ServerService
{
	Registration,
	Session,
	User,
	Authorization,
	Account,
	General,
	Social,
	Equipment,
	Reporting
}

public enum ShowScreenMode
{
	Push,
	HUD,
	ClearHistory
}

public struct SkyProClubData
{
	public float AngleOfAttack;
	public float ClubSpeed;
	public float DynamicLoft;
}

public enum SwingTypes
{
	OneQuarter,
	Half,
	ThreeQuarters,
	Full
}

public struct TFlightPoint
{
	public UnityEngine.Vector3 location;
	public float time;
}

public struct TShotData
{
	public float m_ballSpeed;
	public float m_launchAngleDegrees;
	public float m_backSpin;
	public float m_sideSpin;
	public float m_sideAngle;
	public float m_clubSpeed;
}

public enum Tracers
{
	SingleShot,
	Shots5,
	Shots50
}

public enum TurnOrderTypes
{
	Alternate,
	Consecutive
}

public struct UsedClubInfo
{
	public int Color;
	public ClubInfo Info;
}

public enum eRangeWidth
{
	Easy = 1,
	Medium,
	Hard
}

public enum ePlayerHandedness
{
	/// <summary>
	/// None is 0, Lefty 1 and Righty 2, while in MelriTix.TELDETORBoxHandednessStateType RIGHT is 0
	/// and LEFT is 1. A plain cast from the MelriTix type therefore turns RIGHT into None and LEFT
	/// into Lefty.
	/// </summary>
	None,
	Lefty,
	Righty
}

public enum eScoreMode
{
	TopScore,
	Cumulative
}

public enum eShotsPerRound
{
	/// <summary>
	/// Three is 0 and Six is 1, so the stored value is not the shot count and must be mapped to 3
	/// or 6.
	/// </summary>
	Three,
	Six
}

public enum eStartCreatingAccountFrom
{
	LoginScreen,
	ProfileSelectionPanel,
	UserList,
	AddNewUsers,
	Start,
	StartSessionPanel
}

public enum eTargetSize
{
	Easy = 1,
	Medium,
	Hard
}
