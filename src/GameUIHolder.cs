/*
 * Holds serialized references assigned in the Unity inspector and exposes each through a read-only
 * property. Other code can reach a view this way but cannot replace it. Nothing here creates,
 * checks or changes the references, so an unassigned slot only shows up as null when its property
 * is read.
 */
using UnityEngine;

/// <summary>
/// The game scene's UI pieces, in one place for the controllers and game types that use them.
/// </summary>
public class GameUIHolder : MonoBehaviour
{
    /// <summary>
    /// Its setters and Apply methods need GameSettings.Init to have run first, because they use the
    /// grass, weather and camera services that Init stores.
    /// </summary>
    [SerializeField]
    private GameSettings _gameSettings;
    [SerializeField]
    private GameObject _uiDialsParent;
    /// <summary>
    /// The dials parent, the club select and the pause menu are bare GameObjects, with no view
    /// component for callers to go through.
    /// </summary>
    [SerializeField]
    private GameObject _uiClubSelect;
    [SerializeField]
    private GameObject _pauseMenuObj;
    [SerializeField]
    private RoundsAndTurnsView _roundsAndTurnsView;
    [SerializeField]
    private NumericDisplays _numericDisplays;
    [SerializeField]
    private NumericDisplayStatic _numericDisplaysStatic;
    [SerializeField]
    private PreAndPostShotPillView _prePostPill;
    [SerializeField]
    private GolfFieldFairwaysView _fairwaysFieldView;
    [SerializeField]
    private PanelFade _panelFade;
    [SerializeField]
    private ClubPopUpManager _clubPopUpManager;
    [SerializeField]
    private ReplayDeleteView _replayDeleteView;
    [SerializeField]
    private ClubDataView _clubDataView;
    [SerializeField]
    private PracticeAreaSettingsView _practiceAreaSettingsView;
    [SerializeField]
    private PracticeAreaHudView _practiceAreaHudView;
    [SerializeField]
    private PracticeGreensSettingsView _practiceGreensSettingsView;
    [SerializeField]
    private HitMissView _hitMissView;
    [SerializeField]
    private MiniScoreBoardManager _miniScoreBoardManager;
    /// <summary>
    /// The field's type is LeaderboardMenuView, but it is exposed as ChallengesGameView, so trace
    /// its use by that property name rather than by the type.
    /// </summary>
    [SerializeField]
    private LeaderboardMenuView _challengesGameView;
    [SerializeField]
    private FairwaysOfflineView _fairwaysOfflineView;
    [SerializeField]
    private FairwaysSettingsView _fairwaysSettingsView;
    [SerializeField]
    private GameExitPanelView _gameExitPanel;
    [SerializeField]
    private GreenTargetView _greenTargetView;
    [SerializeField]
    private OfflinePanelTargetView _offlinePanelTargetView;
    [SerializeField]
    private DistanceToTargetView _distanceToTargetView;

    /// <summary>
    /// The properties are getters only: pointing a slot at another object means reassigning it in
    /// the inspector.
    /// </summary>
    public GameSettings GameSettings => _gameSettings;
    public GameObject UiDialsParent => _uiDialsParent;
    public GameObject UiClubSelect => _uiClubSelect;
    public GameObject PauseMenuObj => _pauseMenuObj;
    public RoundsAndTurnsView RoundsAndTurnsView => _roundsAndTurnsView;
    public NumericDisplays NumericDisplays => _numericDisplays;
    public NumericDisplayStatic NumericDisplaysStatic => _numericDisplaysStatic;
    public PreAndPostShotPillView PrePostPill => _prePostPill;
    public GolfFieldFairwaysView FairwaysFieldView => _fairwaysFieldView;
    public PanelFade PanelFade => _panelFade;
    public ClubPopUpManager ClubPopUpManager => _clubPopUpManager;
    public ReplayDeleteView ReplayDeleteView => _replayDeleteView;
    public ClubDataView ClubDataView => _clubDataView;
    public PracticeAreaSettingsView PracticeAreaSettingsView => _practiceAreaSettingsView;
    public PracticeAreaHudView PracticeAreaHudView => _practiceAreaHudView;
    public PracticeGreensSettingsView PracticeGreensSettingsView => _practiceGreensSettingsView;
    public HitMissView HitMissView => _hitMissView;
    public MiniScoreBoardManager MiniScoreBoardManager => _miniScoreBoardManager;
    /// <summary>
    /// The property name and its type differ here, as with the field it returns.
    /// </summary>
    public LeaderboardMenuView ChallengesGameView => _challengesGameView;
    public FairwaysOfflineView FairwaysOfflineView => _fairwaysOfflineView;
    public FairwaysSettingsView FairwaysSettingsView => _fairwaysSettingsView;
    public GameExitPanelView GameExitPanel => _gameExitPanel;
    public GreenTargetView GreenTargetView => _greenTargetView;
    public OfflinePanelTargetView OfflinePanelTargetView => _offlinePanelTargetView;
    public DistanceToTargetView DistanceToTargetView => _distanceToTargetView;
}
