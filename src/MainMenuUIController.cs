/*
 * Wires the main menu's profile, session history and device buttons to screens opened through
 * ScreenController, in an Awake that runs at execution order -100, ahead of default-order scripts.
 * Several profile entries open only for a logged-in user and otherwise do nothing. The session
 * history entries return the screen they open to the view that invoked them.
 */
using DalviRel.NewDesign;
using UnityEngine;
using UnityEngine.UI;

[DefaultExecutionOrder(-100)]
public class MainMenuUIController : MonoBehaviour
{
    [SerializeField]
    private Button _profileButton;
    
    [SerializeField]
    private PlayerProfileView _playerProfileView;

    [SerializeField]
    private SessionHistoryView _sessionHistoryView;
    
    [SerializeField]
    private DeviceConnectionView _deviceConnectionView;

    private void Awake()
    {
        _profileButton.onClick.AddListener(() =>
        {
            ScreenController.Instance.ShowScreen<PlayerProfileView>();
        });
        
        // History, club management, profile selection and the user list all share this login
        // check; the About screen opens regardless.
        _playerProfileView.SetHistoryButtonListener(() =>
        {
            if (LoginManager.IsUserLoggedIn)
            {
                ScreenController.Instance.ShowScreen<SessionHistoryView>();
            }
        });
        
        _playerProfileView.SetBagMappingButtonListener(() =>
        {
            if (LoginManager.IsUserLoggedIn)
            {
                ScreenController.Instance.ShowScreen<ClubManagementView>();
            }
        });
        
        _playerProfileView.SetAboutScreenButtonListener(() =>
        {
            ScreenController.Instance.ShowScreen<AboutScreenView>();
        });

        _playerProfileView.SetProfileSelectionButtonListener(() =>
        {
            if (LoginManager.IsUserLoggedIn)
            {
                ScreenController.Instance.ShowScreen<ProfileSelectionView>();
            }
        });
        
        _playerProfileView.SetOnManageUserButtonListener(() =>
        {
            if (LoginManager.IsUserLoggedIn)
            {
                ScreenController.Instance.ShowScreen<UserListView>();
            }
        });
        
        // Log-out and log-in take the same path: every screen is force-hidden, and once the blur
        // finishes the login screen opens with its history cleared and LogOut is called on it.
        _playerProfileView.SetLogOutButtonListener(() =>
        {
            ScreenController.Instance.ForceHideAll();
            BlurManager.AddActionOnFinishBlur(() =>
            {
                ScreenController.Instance.ShowScreen<LoginScreenView>(true, mode: ShowScreenMode.ClearHistory)
                    .LogOut();
            });
        });
        
        _playerProfileView.SetLogInButtonListener(() =>
        {
            ScreenController.Instance.ForceHideAll();
            BlurManager.AddActionOnFinishBlur(() =>
            {
                ScreenController.Instance.ShowScreen<LoginScreenView>(true, mode: ShowScreenMode.ClearHistory)
                    .LogOut();
            });
        });

        // These listeners return the shown results screen to the session history view.
        _sessionHistoryView.SetBMButtonListener(()=>
        {
            return ScreenController.Instance.ShowScreen<BagMappingResultsView>();
        });
        
        _sessionHistoryView.SetSAButtonListener(()=>
        {
            return ScreenController.Instance.ShowScreen<SkillAssessmentPerformanceView>();
        });
        
        _sessionHistoryView.SetWMButtonListener(()=>
        {
            return ScreenController.Instance.ShowScreen<WedgeMatrixResultsView>();
        });
        
        // The clicked activity's data is passed to the shot history screen after it opens.
        _sessionHistoryView.SetActivityItemClickCallback(data =>
        {
            var history = ScreenController.Instance.ShowScreen<ShotHistoryView>();
            history.ShowHistory(data);
        });
        
        // The device connection view's own button opens the device connection screen.
        _deviceConnectionView.SetDeviceButtonListener(() =>
        {
            ScreenController.Instance.ShowScreen<DeviceConnectionView>();
        });
    }
}
