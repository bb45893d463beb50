/// <summary>
/// Holds scene-wide objects in static fields. Init builds the ApplicationDataManager only once and
/// re-initialises that same instance on later calls, while the other three fields are overwritten
/// every time, nulls included.
/// </summary>
public class Controllers
{
	public static ApplicationDataManager ApplicationDataManager;

	public static CGameManager CGameManager;

	public static GameTypeModel GameTypeModel;

	public static GameUIHolder GameUIHolder;

	public static void Init(CGameManager cGameManager, GameTypeModel gameTypeModel, ClubService clubService, GameUIHolder gameUiHolder)
	{
		if (ApplicationDataManager == null)
		{
			ApplicationDataManager = new ApplicationDataManager(cGameManager, clubService);
		}
		else
		{
			ApplicationDataManager.Init(cGameManager, clubService);
		}
		CGameManager = cGameManager;
		GameTypeModel = gameTypeModel;
		GameUIHolder = gameUiHolder;
	}
}
