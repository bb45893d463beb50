/*
 * Runs the fairways practice mode. Setup pulls the views from the UI holder. ApplySettings turns
 * the mode on and pushes target width, distance and angle to the 3D field and the offline panel.
 * BallEndedFlight scores each landed shot while the mode is on, and ShutDown turns the mode off.
 * _isFairwayTurnedOn is the shared switch that gates shot scoring, and _savedCenterlineSetting
 * carries the centerline state from the first ApplySettings to ShutDown. Setup has to run before
 * the other methods, since they use the views and main controller it stores.
 */
using Data;
using UnityEngine;

/// <summary>
/// Practice Fairways game mode controller
/// </summary>
public class FairwaysController
{
    public const string GameModeName = "Practice_Fairways";

    private const float YardToMeter = 0.9144f;

    public PracticeAreaFieldType FieldType => _settings.FieldType;
    public float Distance => _settings.Distance;
    
    private FairwaysSettingsView _settingsView;
    private FairwaysOfflineView _offlinePanelTargetView;
    private HitMissView _hitMissView;
    private GolfFieldFairwaysView _golfFieldFairways;
    private GreensDetectService _detectService;
    private bool _isFairwayTurnedOn;
    private FairwaysSettings _settings;
    /// <summary>
    /// Captured only on the first ApplySettings after the mode was off; reapplying settings while
    /// on keeps it, so ShutDown restores the state from before the mode started.
    /// </summary>
    private bool _savedCenterlineSetting;

    private IPracticeAreaController _mainController;
    private CGameManager _cGameManager;
    private GameModel _gameModel;
    private GameUIHolder _gameUiHolder;
    
    public FairwaysController(CGameManager cGameManager, GameModel gameModel, GameUIHolder gameUiHolder)
    {
        _cGameManager = cGameManager;
        _gameModel = gameModel;
        _gameUiHolder = gameUiHolder;
    }
    
    public void Setup(IPracticeAreaController mainController)
    {
        _mainController = mainController;
        _offlinePanelTargetView = _gameUiHolder.FairwaysOfflineView;
        _hitMissView = _gameUiHolder.HitMissView;
        _golfFieldFairways = _gameUiHolder.FairwaysFieldView;
        _settingsView = _gameUiHolder.FairwaysSettingsView; 
        _settingsView.Setup(mainController);
        _isFairwayTurnedOn = false;
    }
    
    #region Shot Tracking
    
    /// <summary>
    /// Detects hit or miss if fairways mode is turned on after shot
    /// </summary>
    public void BallEndedFlight(Transform ballTrans)
    {
        if (_isFairwayTurnedOn == false)
            return;
        
        // The detect service is looked up in the scene once and cached. If none is found, the shot
        // is not scored and the lookup is retried on the next shot.
        if(_detectService == null)
            _detectService = UnityEngine.Object.FindObjectOfType(typeof(GreensDetectService)) as GreensDetectService;

        if (_detectService != null)
        {
            var isHit = _detectService.CheckIsHit(ballTrans.position);
            
            if (isHit)
                _hitMissView.ShowHit();
            else
                _hitMissView.ShowMiss();

            // Replayed shots only show hit or miss. Live shots also store the result on the
            // activity's last shot (1 for a hit, 0 for a miss), mark it dirty, and save it through
            // both the main controller and the database.
            if (_gameModel.IsReplay == false)
            {
                Shot previousShot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
                previousShot.ChallengeScoreDetail = isHit ? 1 : 0;
                previousShot.IsDirty = true;
                _mainController.SaveShotData(previousShot);
                DatabaseManager.Update(previousShot);
            }
        }
        
    }
    
    #endregion

    #region Handle Settings
    
    public bool IsTurnedOn => _isFairwayTurnedOn;

    /// <summary>
    /// Turn off the mode: show regular course, hide target panel,
    /// restore centerline setting
    /// </summary>
    public void ShutDown()
    {
        _isFairwayTurnedOn = false;
        _golfFieldFairways.ShowFairways(false);
        _offlinePanelTargetView.Show(false);
        _gameUiHolder.GameSettings.EnableCenterline(true, _savedCenterlineSetting);
    }

    /// <summary>
    /// Sets target, distance, etc. 
    /// </summary>
    public bool ApplySettings(FairwaysSettings settings)
    {
        AppLog.Log("Fairway, applied settings, field: " + settings.FieldType.ToString() 
            + " distance: " + settings.Distance.ToString());
        
        // Reapplying the same settings instance while the mode is on is a no-op and returns false,
        // so the saved centerline state is not overwritten with the already-disabled value.
        if (_isFairwayTurnedOn && _settings == settings)
            return false;

        // Captured before the flag is set so the centerline block below can tell a first
        // activation from a settings change while already on.
        bool wasTurnedOn = _isFairwayTurnedOn;
        _isFairwayTurnedOn = true;
        _settings = settings;
        _hitMissView.HideAll();
            
        _mainController.UpdateTargetInfo(_settings.FieldType, _settings.Distance);
        
        // Settings hold yards, so the 3D field gets meters: width 20 and distance 200 become
        // 18.288 and 182.88. The offline panel instead gets values in the user's display units
        // from UnitsConverter.
        _golfFieldFairways.SetDogTargetParams(settings.Width * YardToMeter, settings.Distance * YardToMeter, _settings.Angle);
        _offlinePanelTargetView.SetDogTargetParams(
            UnitsConverter.Instance.GetDistance(settings.Width),
            UnitsConverter.Instance.GetDistance(settings.Distance), _settings.Angle);
            
        // The flag column is shown only for the 1 and 3 variants of each complexity, the same
        // fields for which the settings view shows the distance slider.
        var showFlag = _settings.FieldType == PracticeAreaFieldType.Easy1 ||
                       _settings.FieldType == PracticeAreaFieldType.Easy3 ||
                       _settings.FieldType == PracticeAreaFieldType.Med1 ||
                       _settings.FieldType == PracticeAreaFieldType.Med3 ||
                       _settings.FieldType == PracticeAreaFieldType.Hard1 ||
                       _settings.FieldType == PracticeAreaFieldType.Hard3;
            
        // Runs after SetDogTargetParams, which sets the column from the angle, so showFlag decides
        // the column's final visibility.
        _golfFieldFairways.ShowFairways(true, showFlag);
        _offlinePanelTargetView.Show(true);

        // saving centerline state and disabling it for the dog's leg
        if (!wasTurnedOn)
            _savedCenterlineSetting = _gameUiHolder.GameSettings.IsCenterlineEnabled;
        // Disabled on every apply, including setting changes while already on, while the saved
        // value above is kept from the first activation.
        _gameUiHolder.GameSettings.EnableCenterline(false);
        
        return true;
    }
    
    #endregion
}
