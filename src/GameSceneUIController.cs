/*
 * Wires the game scene's HUD, pause menu and club buttons to open their screens through
 * ScreenController. This happens in Awake at execution order -100, ahead of default-order scripts.
 */
using UnityEngine;

[DefaultExecutionOrder(-100)]
public class GameSceneUIController : MonoBehaviour
{
    [SerializeField]
    private HUDView _hudView;

    [SerializeField]
    private PracticeAreaHudView _practiceAreaHudView;

    [SerializeField]
    private PauseMenu _pauseMenu;

    [SerializeField]
    private ClubPopUpManager _clubPopUpManager;

    [SerializeField]
    private NumericDisplayStatic _numericDisplayStatic;

    [SerializeField]
    private ClubDataView _clubDataView;
    
    private void Awake()
    {
        _hudView.SetPauseButtonListener(() =>
        {
            // Shown with ShowScreenMode.ClearHistory, as is the practice settings screen below.
            ScreenController.Instance.ShowScreen<PauseMenu>(true, mode: ShowScreenMode.ClearHistory);
        });
        
        // The practice settings button checks two gates in order: membership access to the
        // practice-green settings feature, then login. Failing either shows the upgrade-required
        // window anchored on that button, with practice-specific text keys in the login case, and
        // no settings screen opens.
        _practiceAreaHudView.SetSettingsButtonListener(() =>
        {
            if (!MembershipManager.GetAccess(MelriTix.STSWMMSFeatureFlagType.Settings_PracticeGreen))
            {
                MonoSingleton<UIData>.Singleton.UpgradeRequiredWindowData.Show(_practiceAreaHudView.SettingsButton.gameObject);
                return;
            }
            if (!LoginManager.IsUserLoggedIn)
            {
                MonoSingleton<UIData>.Singleton.UpgradeRequiredWindowData.Show(_practiceAreaHudView.SettingsButton.gameObject, warningTextKey:"Practice_Warning", textKey:"Practice_MustLogIn");
                return;
            }

            ScreenController.Instance.ShowScreen<PracticeAreaSettingsView>(false, mode: ShowScreenMode.ClearHistory);
        });
        
        _pauseMenu.SetSettingsButtonListener(() =>
        {
            ScreenController.Instance.ShowScreen<GameSettings>();
        });
        
        _pauseMenu.SetHistoryButtonListener(() =>
        {
            ScreenController.Instance.ShowScreen<ShotHistoryView>();
        });
        
        _pauseMenu.SetNumericButtonListener(() =>
        {
            ScreenController.Instance.ShowScreen<NumericDisplayStatic>();
        });
        
        _pauseMenu.SetShotOptimizerButtonListener(() =>
        {
            ScreenController.Instance.ShowScreen<ClubDataView>();
        });
        
        // The pop-up, the static numeric display and the club data view each open the same club
        // selection popup; only the club data view also positions it through
        // InitClubPopupPosition.
        _clubPopUpManager.SetClubButtonListener(() =>
        {
            ScreenController.Instance.ShowScreen<ClubSelectionPopup>();
        });
        
        _numericDisplayStatic.SetClubButtonListener(() =>
        {
            ScreenController.Instance.ShowScreen<ClubSelectionPopup>();
        });
        
        _clubDataView.SetClubButtonListener(() =>
        {
            ScreenController.Instance.ShowScreen<ClubSelectionPopup>()
                .InitClubPopupPosition();
        });
    }
}
