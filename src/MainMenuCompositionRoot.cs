/*
 * Wires the main menu scene in Awake. Controllers.Init with all nulls still yields an
 * ApplicationDataManager, which the pushed login screen and the profile and registration views
 * then share. A local grass model and service let the ball flight manager run without a game
 * scene.
 */
using UnityEngine;

public class MainMenuCompositionRoot : MonoBehaviour
{
	[SerializeField]
	private PlayerProfileView _playerProfileView;

	[SerializeField]
	private RegistrationView _registrationView;

	[SerializeField]
	private CBallFlightManager _cBallFlightManager;

	[SerializeField]
	private ShotHistoryView _shotHistoryView;

	private GenerateTrajectoryService _generateTrajectoryService;

	private GrassService _grassService;

	private GrassModel _grassModel;

	private void Awake()
	{
		Controllers.Init(null, null, null, null);
		ScreenController.Instance.ShowScreen<LoginScreenView>(hidePrevScreen: true, ShowScreenMode.Push).Init(Controllers.ApplicationDataManager);
		_grassModel = new GrassModel();
		// No greens detector exists in the menu, so GrassService gets null for it.
		_grassService = new GrassService(null, _grassModel);
		_cBallFlightManager.Init(_grassModel, _grassService);
		_generateTrajectoryService = new GenerateTrajectoryService(_cBallFlightManager);
		_playerProfileView.Init(Controllers.ApplicationDataManager);
		_registrationView.Init(Controllers.ApplicationDataManager);
		_shotHistoryView.InitMainMenuHistory();
	}
}
