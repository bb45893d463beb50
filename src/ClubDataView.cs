/*
 * Shows the most recent shot in two animated panels. The club panel shows loft, attack angle,
 * path, face, launch, spin and descent with optimal-range colours, plus speeds and side values;
 * the flight panel shows offline, carry, roll and total. Init wires the models and buttons. Show
 * or UpdateView then reads FlightsModel.GetMostRecentFlight, checks the selected club and which
 * halves of the data are complete, and restarts one coroutine per panel that counts each number up
 * from zero over AnimateTime. While the SkyProBLEManager service runs, its club readings are
 * written onto the latest flight and the club panel is redrawn.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Assets.Scripts;
using Data;
using devicemanager;

/// <summary>
/// The public Init must run before Show or either update method, because those read the models and
/// views it stores.
/// </summary>
public class ClubDataView : UIScreen 
{
    #region Fields

    /// <summary>
    /// Called directly with the most recent flight when the delete-shot button is clicked, so it
    /// needs a subscriber before that button can appear.
    /// </summary>
    public Action<TFlightData> DeleteFlightCallback;

    /// <summary>
    /// Its alpha is set back to 1 on every UpdateView.
    /// </summary>
    [SerializeField] private CanvasGroup _dataContent;
    /// <summary>
    /// Visible only while WaitForSkyProData polls for a read to finish.
    /// </summary>
    [SerializeField] private GameObject _spinnerObject;
    /// <summary>
    /// Shown whenever OnCurrentClubUpdated finds no selected club.
    /// </summary>
    [SerializeField] private GameObject _blockWindow;
    /// <summary>
    /// Both animation coroutines check this after their half-second delay and draw nothing if it is
    /// inactive.
    /// </summary>
    [SerializeField] private GameObject _contentObject;
    [SerializeField] private Button _deleteShotButton;
    [SerializeField] private Button _clubButton;
    /// <summary>
    /// Colour for club values that have no third-party override; the colours below mark range
    /// states: grey for reset, green inside, yellow just outside, red otherwise.
    /// </summary>
    private readonly Color32 _defaultTextColor = new Color32(50, 50, 50, 255);
    private readonly Color32 _greyColor = new Color32(169, 169, 169, 255);
    private readonly Color32 _greenColor = new Color32(130, 183, 2, 255);
    private readonly Color32 _redColor = new Color32(184, 45, 45, 255);
    private readonly Color32 _yellowColor = new Color32(220, 196, 0, 255);
    private readonly Color32 _textWithAlpha = new Color32(50, 50, 50, 153);

    [Header("Top Data")]
    [SerializeField] private Text _angleOfAttackValue;
    [SerializeField] private ArrowAnimation _angleOfAttackArrow;
    [SerializeField] private Text _dynamicLoftValue;
    [SerializeField] private Text _swingPathValue;
    [SerializeField] private Text _faceToPathValue;
    /// <summary>
    /// Direction words such as Downward or InsideOut, faded in alongside the numbers.
    /// </summary>
    [SerializeField] private Text _attackOfAngleStringValue;
    [SerializeField] private Text _swingPathStringValue;
    [SerializeField] private Text _faceToPathStringValue;
    /// <summary>
    /// Receive the animated loft/attack pair and path/face pair every frame of the club animation.
    /// </summary>
    [SerializeField] private ClubDataLeftGraphicView _leftGraphView;
    [SerializeField] private ClubDataRightGraphicView _rightGraphView;

    [Header("Launch Angle")]
    [SerializeField] private Text _launchAngle;
    /// <summary>
    /// Coloured by UpdateOptimalRanges against the club's optimal launch range.
    /// </summary>
    [SerializeField] private Image _launchAngleBg;
    [SerializeField] private Text _launchAngleOptimalRange;

    [Header("Back Spin")]
    [SerializeField] private Text _backSpin;
    [SerializeField] private Image _backSpinBg;
    [SerializeField] private Text _backSpinOptimalRange;

    [SerializeField]
    [Header("Descent Angle")]
    private Text _descentAngle;
    [SerializeField] private Image _descentAngleBg;
    [SerializeField] private Text _descentAngleOptimalRange;

    [Header("Bottom Data")]
    [SerializeField] private Text _clubSpeed;
    [SerializeField] private Text _ballSpeed;
    /// <summary>
    /// Header and units switch between spin axis and side spin according to the game settings.
    /// </summary>
    [SerializeField] private Text _sideSpinHeader;
    [SerializeField] private Text _sideSpinUnits;
    [SerializeField] private Text _sideSpin;
    [SerializeField] private ArrowAnimation _sideSpinArrow;
    [SerializeField] private Text _sideAngle;
    [SerializeField] private ArrowAnimation _sideAngleArrow;
    [SerializeField] private Text _offline;
    [SerializeField] private ArrowAnimation _offlineArrow;
    [SerializeField] private Text _carry;
    [SerializeField] private Text _roll;
    [SerializeField] private Text _total;

    [Header("GraphView")]
    [SerializeField] private ClubDataGraphView _graphView;

    [Header("Settings")]
    [SerializeField] private Dropdown _dataSourceDropdown;
    [SerializeField] private GameObject _readyStatus;
    /// <summary>
    /// Replaced by the view that ScreenController returns when the SkyPro button opens the
    /// instructions screen.
    /// </summary>
    [SerializeField] private SkyProInstructionsView _instructionsView;
    [SerializeField] private Button _skyProButton;
    [SerializeField] private Button _settingsButton;
    [SerializeField] private Text _skyProButtonText;

    private const string DataSourceKey = "ClubDataSourceKey";
    
    private const string DalviRelSource = "DALVIREL";
    private const string SkyProSource = "SKYPRO";
    private const string IgorsSource = "CLUB INSIGHTS";
    private const string RMotionSource = "R-MOTION";

    /// <summary>
    /// Seconds for each count-up loop and for the label and range cross-fades.
    /// </summary>
    public const float AnimateTime = 1.5f;

    /// <summary>
    /// Set by the private Init on the first update, so both panels are zeroed once before any data
    /// is drawn.
    /// </summary>
    private bool _inited;

    private float _lastUpdateTime;

    /// <summary>
    /// LateUpdate re-checks the delete-shot button at most once per this many seconds.
    /// </summary>
    private float _updateFrequency = 0.5f;

    /// <summary>
    /// Handle of the running animation, kept so that a new update can stop it; this way only one
    /// coroutine per panel writes the texts.
    /// </summary>
    private Coroutine _animateFlightDataCoroutine;

    private Coroutine _animateClubDataCoroutine;

    public GameObject ContentGO => _contentObject;

    public bool IsSkyProInstructionsActive => _instructionsView.gameObject.activeSelf;

    /// <summary>
    /// Reflects the service state only, independent of the dropdown selection.
    /// </summary>
    public bool IsSkyProSource => SkyProBLEManager.IsRunning;

    public bool IsBrireraSource => _dataSourceDropdown.options[_dataSourceDropdown.value].text.Equals(IgorsSource);

    /// <summary>
    /// Both update methods return without drawing unless this holds: _currentClubInfo must differ
    /// from default(ClubInfo) and from the string UNDEFINED.
    /// </summary>
    private bool IsClubSelected
    {
        get
        {
            return !_currentClubInfo.Equals(default(ClubInfo)) && !_currentClubInfo.Equals("UNDEFINED");
        }
    }

    /// <summary>
    /// Written only by OnCurrentClubUpdated.
    /// </summary>
    private ClubInfo _currentClubInfo;

    #endregion

    #region MonoBehaviour Methods

    /// <summary>
    /// Cached here because Show and Hide both drive the slide animation through it.
    /// </summary>
    private void Awake()
    {
        _showHideSlideAnimationController = GetComponent<ShowHideSlideAnimationController>();
    }

    #endregion

    #region Initialization

    private GameUIHolder _gameUiHolder;
    private FlightsModel _flightDataStorage;
    private IClubModel _clubModel;
    private GameModel _gameModel;
    private GameTypeModel _gameTypeModel;

    private ShowHideSlideAnimationController _showHideSlideAnimationController;

    /// <summary>
    /// Stores the models, clears both ClubData3pSettings flags, hooks the buttons and the
    /// instructions callback, adds the DALVIREL option and subscribes to club changes (OnDestroy
    /// unsubscribes). Each call adds the listeners and the option again.
    /// </summary>
    public void Init( GameTypeModel gameTypeModel, GameUIHolder gameUiHolder, FlightsModel flightDataStorage, IClubModel clubModel, GameModel gameModel)
    {
        _gameTypeModel = gameTypeModel;
        _gameModel = gameModel;
        _gameUiHolder = gameUiHolder;
        _flightDataStorage = flightDataStorage;
        _clubModel = clubModel;

        // Third-party sources start off; OnSkyProEnableStatusChanged turns the SkyPro flag back
        // on.
        ClubData3pSettings.IsSkyProActive = false;
        ClubData3pSettings.IsIgorsActive = false;

        _deleteShotButton.onClick.AddListener(OnDeleteShotButtonClick);
        // Hidden until LateUpdate finds a flight that can be deleted.
        ToggleDeleteShotButton(false);

        _skyProButton.onClick.AddListener(OnSkyProButtonClick);
        // Pushes the selection screen by its name rather than by type.
        _settingsButton.onClick.AddListener(() => ScreenController.Instance.ShowScreen<UIScreen>(false, ShowScreenMode.Push, "SkyProSelectionScreen"));

        // The instructions view reports enable and disable through OnSkyProEnableStatusChanged.
        _instructionsView.RegisterDalviRelEnablingCallback(OnSkyProEnableStatusChanged);
        
        _dataSourceDropdown.options.Add(new Dropdown.OptionData(DalviRelSource));

        _clubModel.OnCurrentClubUpdated += OnCurrentClubUpdated;

        // Sets the ready indicator and the button label from the current service state.
        UpdateReadyStatus();

        // Since none of big R-Motion apps are using SkyPro devises, button will be working all the time
        _skyProButton.interactable = true;
    }
    #endregion

    #region Public API

    /// <summary>
    /// Every call adds one more listener; earlier ones stay attached.
    /// </summary>
    public void SetClubButtonListener(Action action)
    {
        _clubButton.onClick.AddListener(action.Invoke);
    }
    
    #endregion
    
    #region Handlers

    private void OnCloseButtonClick()
    {
        SlideInAndOutPanel.HideAll();
    }

    /// <summary>
    /// The BLE handlers and the service are torn down only if the service is still running at
    /// destruction.
    /// </summary>
    private void OnDestroy()
    {
        _clubModel.OnCurrentClubUpdated -= OnCurrentClubUpdated;

        if(SkyProBLEManager.IsRunning)
        {
            SkyProBLEManager.OnStatusChanged -= OnSkyProStatusChanged;
            SkyProBLEManager.OnSkyProDataReady -= OnSkyProDataReady;
            SkyProBLEManager.StopService();
        }
    }

    #endregion

    #region MonoBehaviour Methods

    /// <summary>
    /// With _updateFrequency 0.5 this runs about twice a second. The button needs a valid latest
    /// flight, an available replay and IsLastFlightOk; ToggleDeleteShotButton may still force it
    /// off.
    /// </summary>
    private void LateUpdate()
    {
        if (Time.time - _lastUpdateTime > _updateFrequency)
        {
            var currentFlight = _flightDataStorage.GetMostRecentFlight();
            ToggleDeleteShotButton(currentFlight != null && currentFlight.isValid &&
                _gameModel.IsReplayAvailable && _flightDataStorage.IsLastFlightOk);
            _lastUpdateTime = Time.time;
        }
    }

    #endregion

    /// <summary>
    /// Lazy first-time reset, triggered from UpdateClubData or UpdateFlightData.
    /// </summary>
    private void Init()
    {
        ResetView();
        _inited = true;
    }

    /// <summary>
    /// The club panel is started before the flight panel; each runs its own coroutine, so the two
    /// animate in parallel.
    /// </summary>
    public void UpdateView()
    {
        _dataContent.alpha = 1.0f;
        UpdateClubData();
        UpdateFlightData();
    }

    /// <summary>
    /// Activated first because Unity cannot start the update coroutines on an inactive GameObject.
    /// </summary>
    public override void Show()
    {
        gameObject.SetActive(true);
        UpdateView();
        _showHideSlideAnimationController.SlideFromRightShow(true, 0.5f);
    }

    /// <summary>
    /// Only starts the slide-out; running animations are not stopped here.
    /// </summary>
    public override void Hide()
    {
        _showHideSlideAnimationController.SlideFromRightShow(false, 0.5f);
    }

    /// <summary>
    /// Closest-to-pin, bullseye and long-drive game types hide the button whatever isActive is.
    /// </summary>
    public void ToggleDeleteShotButton(bool isActive)
    {
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin ||
            _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye ||
            _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive)
        {
            isActive = false;
        }
        _deleteShotButton.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// No flight resets the club panel. No selected club, or incomplete club data, leaves it
    /// untouched. Missing flight data zeroes the bottom panel rather than leaving earlier values
    /// beside this shot's club data. Only then is the club animation restarted.
    /// </summary>
    public void UpdateClubData()
    {
        if (!_inited)
        {
            Init();
        }

        var gameSettings = _gameUiHolder.GameSettings;
        // Labels follow IsSpinAxisActive on every call, even when no data is drawn afterwards.
        _sideSpinHeader.SetLocalizedText(gameSettings.IsSpinAxisActive ? "ClubSelection_Axis" : "ClubSelection_Side");
        _sideSpinUnits.SetLocalizedText(gameSettings.IsSpinAxisActive ? "ClubSelection_DEG" : "ClubSelection_RPM");

        var flight = _flightDataStorage.GetMostRecentFlight();

        if (flight == null)
        {
            ResetTopData();
            return;
        }

        if (!IsClubSelected)
        {
            return;
        }

        if (!flight.IsClubDataComplete)
        {
            return;
      
        }

        if (!flight.IsFlightDataComplete)
        {
            ResetBottomData();
        }

        // Stopping the previous run means a new shot arriving mid-animation restarts the count
        // from zero, instead of two coroutines overwriting the same texts.
        if (_animateClubDataCoroutine != null)
        {
            StopCoroutine(_animateClubDataCoroutine);
            _animateClubDataCoroutine = null;
        }
        _animateClubDataCoroutine = StartCoroutine(AnimateClubData());
    }

    /// <summary>
    /// Mirrors UpdateClubData with the panels swapped: no flight zeroes the bottom panel, and
    /// incomplete club data zeroes the top.
    /// </summary>
    public void UpdateFlightData()
    {
        if (!_inited)
        {
            Init();
        }

        var flight = _flightDataStorage.GetMostRecentFlight();
        if (flight == null)
        {
            ResetBottomData();
            return;
        }

        if (!IsClubSelected)
        {
            return;
        }

        if (!flight.IsFlightDataComplete)
        {
            return;
        }

        if (!flight.IsClubDataComplete)
        {
            ResetTopData();
        }

        if (_animateFlightDataCoroutine != null)
        {
            StopCoroutine(_animateFlightDataCoroutine);
            _animateFlightDataCoroutine = null;
        }
        _animateFlightDataCoroutine = StartCoroutine(AnimateFlightData());
    }

    /// <summary>
    /// After the 0.5 s delay the latest flight is read again, so a shot recorded during the delay
    /// is the one drawn.
    /// </summary>
    private IEnumerator AnimateFlightData()
    {
        yield return new WaitForSeconds(0.5f);
        if (!_contentObject.activeSelf)
        {
            yield break;
        }
        
        var flight = _flightDataStorage.GetMostRecentFlight();
        if (flight == null)
        {
            _animateFlightDataCoroutine = null;
            yield break;
        }

        _graphView.Setup(flight);

        // Offline is shown as a whole unsigned number, while the arrow receives the signed raw
        // value. Carry and roll stay unrounded until each frame.
        var offline = Math.Abs(Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(flight.offline)));
        var carry = UnitsConverter.Instance.GetDistance(flight.carry);
        var roll = UnitsConverter.Instance.GetDistance(flight.roll);
        var arrowColor = new Color32(50, 50, 50, 255);
        _offlineArrow.AnimateArrow(flight.offline, arrowColor, 0.01f, true);
        var animateTime = 0f;
        // The do-while writes values on at least one frame, and the cap at 1 makes the last frame
        // show the final numbers; carry 152.4 at timePercent 0.5 shows 76.
        do
        {
            animateTime += Time.deltaTime;
            var timePercent = animateTime / AnimateTime;
            if (timePercent > 1)
            {
                timePercent = 1;
            }
            _offline.text = (Mathf.RoundToInt(offline * timePercent)).ToString();
            _carry.text = (Mathf.RoundToInt(carry * timePercent)).ToString();
            _roll.text = (Mathf.RoundToInt(roll * timePercent)).ToString();

            // Total adds the two rounded parts so it matches carry plus roll as displayed: carry
            // 150.6 and roll 10.6 show 151, 11 and 162, where rounding the raw 161.2 would give
            // 161.
            _total.text = (Mathf.RoundToInt(carry * timePercent) +
                        Mathf.RoundToInt(roll * timePercent)).ToString();

            // Waits one frame, so the next pass advances animateTime by that frame's
            // Time.deltaTime.
            yield return null;
        }
        while (animateTime <= AnimateTime);

        _animateFlightDataCoroutine = null;
    }

    /// <summary>
    /// Uses the same delay and re-read as AnimateFlightData. Each club value prefers its
    /// third-party field and falls back to the monitor's own, with face-to-path falling back to
    /// faceAngle. Values taken from a third party are tinted with that partner's colour.
    /// </summary>
    private IEnumerator AnimateClubData()
    {
        yield return new WaitForSeconds(0.5f);
        if (!_contentObject.activeSelf)
        {
            yield break;
        }
        
        var data = _flightDataStorage.GetMostRecentFlight();
        if (data == null)
        {
            _animateFlightDataCoroutine = null;
            yield break;
        }

        // The chosen value is the one animated, graphed and used to pick the direction word.
        float clubSpeedVal = data.clubHeadSpeed3p ?? data.clubSpeed;
        float dynamicLoft = data.dynamicLoft3p ?? data.dynamicLoft;
        float angleOfAttack = data.attackAngle3p ?? data.attackAngle;
        float swingPath = data.swingPath3p ?? data.swingPath;
        float faceToPath = data.faceToPath3p ?? data.faceAngle;
        
        var textColor = ClubData3pSettings.GetTextColorByPartnerId(data.partnerId3p);
        _clubSpeed.color = (data.clubHeadSpeed3p != null) ? textColor : _defaultTextColor;
        _dynamicLoftValue.color = (data.dynamicLoft3p != null) ? textColor : _defaultTextColor;
        _angleOfAttackValue.color = (data.attackAngle3p != null) ? textColor : _defaultTextColor;
        _swingPathValue.color = (data.swingPath3p != null) ? textColor : _defaultTextColor;
        _faceToPathValue.color = (data.faceToPath3p != null) ? textColor : _defaultTextColor;

        // Club and handedness are set before the per-frame UpdateView calls below.
        _leftGraphView.SetClub(data.ClubInfo, data.isLefty);
        _rightGraphView.SetClub(data.ClubInfo, data.isLefty);

        // A duration of 0 hides these instantly, so the fades below run from invisible to visible
        // over AnimateTime, in step with the count-up.
        _attackOfAngleStringValue.CrossFadeAlpha(0f, 0f, true);
        _swingPathStringValue.CrossFadeAlpha(0f, 0f, true);
        _faceToPathStringValue.CrossFadeAlpha(0f, 0f, true);
        _launchAngleOptimalRange.CrossFadeAlpha(0f, 0f, true);
        _backSpinOptimalRange.CrossFadeAlpha(0f, 0f, true);
        _descentAngleOptimalRange.CrossFadeAlpha(0f, 0f, true);

        // Zero reads as Upward, InsideOut and Open, because only negative values choose the other
        // word.
        _attackOfAngleStringValue.SetLocalizedText(angleOfAttack < 0 ? "ClubSelection_Downward" : "ClubSelection_Upward");
        _attackOfAngleStringValue.CrossFadeAlpha(1f, AnimateTime, true);
        _swingPathStringValue.SetLocalizedText(swingPath < 0 ? "ClubSelection_OutsideIn" : "ClubSelection_InsideOut");
        _swingPathStringValue.CrossFadeAlpha(1f, AnimateTime, true);
        _faceToPathStringValue.SetLocalizedText(faceToPath < 0 ? "ClubSelection_Closed" : "ClubSelection_Open");
        _faceToPathStringValue.CrossFadeAlpha(1f, AnimateTime, true);
        
        AppLog.Log("Start getting optimal ranges for club " + data.ClubInfo.ClubName);
        AppLog.Log("Club ID for club " + data.ClubInfo.ClubName + " - " + data.ClubInfo.ClubId);

        // If this returns null, each metric below is compared against a 0-0 range.
        var optimalRanges = Club.GetClubOptimalShotRanges(data.ClubInfo.ClubId, data.totalSpeedMPH);

        AppLog.Log($"Optimal ranges for clubID {data.ClubInfo.ClubId} and totalSpeed {data.totalSpeedMPH}:\n {optimalRanges}");

        // The last argument is the yellow margin: 2 for the two angles, 500 for backspin.
        UpdateOptimalRanges(_launchAngleOptimalRange, _launchAngleBg, data.launchAngle,
            optimalRanges != null ? optimalRanges.MinLaunch : 0,
            optimalRanges != null ? optimalRanges.MaxLaunch : 0, 2);

        UpdateOptimalRanges(_backSpinOptimalRange, _backSpinBg, data.backSpin,
            optimalRanges != null ? optimalRanges.MinBackspin : 0,
            optimalRanges != null ? optimalRanges.MaxBackspin : 0, 500);

        UpdateOptimalRanges(_descentAngleOptimalRange, _descentAngleBg, data.descentAngle,
            optimalRanges != null ? optimalRanges.MinLanding : 0,
            optimalRanges != null ? optimalRanges.MaxLanding : 0, 2);

        var arrowColor = new Color32(50, 50, 50, 255);
        // The attack-angle arrow and text are updated only while the value text is active in the
        // hierarchy.
        if (_angleOfAttackValue.gameObject.activeInHierarchy)
        {
            _angleOfAttackArrow.AnimateArrow(angleOfAttack, arrowColor, 0.01f, true);
        }
        _sideAngleArrow.AnimateArrow(data.side, arrowColor, 0.01f, true);

        var gameSettings = _gameUiHolder.GameSettings;
        // One value feeds the arrow and the text, matching the header and units chosen in
        // UpdateClubData.
        float spinValue = gameSettings.IsSpinAxisActive ? data.spinAxis : data.sideSpin;
        _sideSpinArrow.AnimateArrow(spinValue, arrowColor, 0.01f, true);

        var animateTime = 0f;
        do
        {
            animateTime += Time.deltaTime;
            var timePercent = animateTime / AnimateTime;
            if (timePercent > 1)
            {
                timePercent = 1;
            }

            _dynamicLoftValue.text = (dynamicLoft * timePercent).ToString("F1");
            if (_angleOfAttackValue.gameObject.activeInHierarchy)
            {
                // Shows the magnitude only, since the Downward/Upward word carries the sign; -3.2
                // at half time shows 1.6.
                _angleOfAttackValue.text = (Mathf.Abs(angleOfAttack) * timePercent).ToString("F1");
            }
            _swingPathValue.text = (swingPath * timePercent).ToString("F1");
            _faceToPathValue.text = (faceToPath * timePercent).ToString("F1");

            _launchAngle.text = $"{Mathf.RoundToInt(data.launchAngle * timePercent)}°";
            _backSpin.text = (Mathf.RoundToInt(data.backSpin * timePercent)).ToString();
            _descentAngle.text = $"{Mathf.RoundToInt(data.descentAngle * timePercent)}°";

            _leftGraphView.UpdateView(dynamicLoft * timePercent, angleOfAttack * timePercent, data.isLefty);
            _rightGraphView.UpdateView(swingPath * timePercent, faceToPath * timePercent, data.isLefty);

            //Power section
            _clubSpeed.text = (Mathf.RoundToInt(UnitsConverter.Instance.GetSpeed(clubSpeedVal * timePercent))).ToString();
            // Speeds are scaled first, then converted by UnitsConverter, then rounded.
            _ballSpeed.text = (Mathf.RoundToInt(UnitsConverter.Instance.GetSpeed(data.totalSpeedMPH * timePercent))).ToString();

            // Accuracy section
            _sideSpin.text = Mathf.RoundToInt(Mathf.Abs(spinValue * timePercent)).ToString();
            // Shown unsigned; the arrows above received the signed values.
            _sideAngle.text = Mathf.RoundToInt(Mathf.Abs(data.side * timePercent)).ToString();

            yield return null;
        }
        while (animateTime <= AnimateTime);

        _animateClubDataCoroutine = null;
    }

    /// <summary>
    /// Compares rounded values; the colour stays red unless a rule below applies. Example: launch
    /// 14.6 against a range of 10-12.8 becomes 15 against 10-13; 15 minus 13 is 2, within margin 2,
    /// so yellow, while 16 would be red. With both bounds 0, a value rounding to 0 is green.
    /// </summary>
    private void UpdateOptimalRanges(Text range, Image bg, float val, float minVal, float maxVal, float closeRange)
    {
        range.text = string.Format("{0}-{1}", Mathf.RoundToInt(minVal), Mathf.RoundToInt(maxVal));
        range.CrossFadeAlpha(1f, AnimateTime, true);

        Color32 bgColor = _redColor;
        var valRoundVal = Mathf.RoundToInt(val);
        var minRoundVal = Mathf.RoundToInt(minVal);
        var maxRoundVal = Mathf.RoundToInt(maxVal);
        // The yellow test only matches values outside the range, so it cannot overlap the green
        // test.
        if ((valRoundVal < minRoundVal && minRoundVal - valRoundVal <= closeRange) || 
            (valRoundVal > maxRoundVal && valRoundVal - maxRoundVal <= closeRange))
        {
            bgColor = _yellowColor;
        }
        else if (Mathf.RoundToInt(val) >= Mathf.RoundToInt(minVal) && Mathf.RoundToInt(val) <= Mathf.RoundToInt(maxVal))
        {
            bgColor = _greenColor;
        }
        bg.color = bgColor;
    }

    /// <summary>
    /// Enabling subscribes to data and status events before StartService; disabling unsubscribes
    /// and stops. In both cases the global flag and the ready display are updated afterwards.
    /// </summary>
    private void OnSkyProEnableStatusChanged(bool enabled)
    {
        if(enabled)
        {
            SkyProBLEManager.OnSkyProDataReady += OnSkyProDataReady;
            
            SkyProBLEManager.OnStatusChanged += OnSkyProStatusChanged;
            SkyProBLEManager.StartService();
        }
        else
        {
            SkyProBLEManager.OnSkyProDataReady -= OnSkyProDataReady;
            
            SkyProBLEManager.OnStatusChanged -= OnSkyProStatusChanged;
            SkyProBLEManager.StopService();
        }

        ClubData3pSettings.IsSkyProActive = enabled;

        UpdateReadyStatus();
    }

    /// <summary>
    /// Ignored during replay. While the SkyPro flag is on and a flight exists, a logged-in user's
    /// last activity shot is updated in the database. The in-memory flight then gets the same
    /// third-party fields and the club panel re-animates. The readings are logged either way.
    /// </summary>
    private void OnSkyProDataReady(SkyProClubData skyProClubData)
    {
        if(_gameModel.IsReplay) return;

        var lastFlight = _flightDataStorage.GetMostRecentFlight();
        if (ClubData3pSettings.IsSkyProActive && lastFlight != null)
        {
            if (LoginManager.IsUserLoggedIn)
            {
                Data.Shot model = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
                model.RemoteId3p = "SKYPRO_REMOTE";
                model.PartnerId3p = SkyProSource;
                model.AttackAngle3p = skyProClubData.AngleOfAttack;
                model.ClubHeadSpeed3p = skyProClubData.ClubSpeed;
                model.DynamicLoft3p = skyProClubData.DynamicLoft;

                DatabaseManager.Update(model);
            }

            lastFlight.remoteId3p = "SKYPRO_REMOTE";
            lastFlight.partnerId3p = SkyProSource;
            lastFlight.attackAngle3p = skyProClubData.AngleOfAttack;
            lastFlight.clubHeadSpeed3p = skyProClubData.ClubSpeed;
            lastFlight.dynamicLoft3p = skyProClubData.DynamicLoft;

            // This flag is what lets UpdateClubData pass its completeness check.
            lastFlight.IsClubDataComplete = true;

            UpdateClubData();
        }

        AppLog.Log("+++++++ SKYPRO CLUB DATA ++++++++");
        AppLog.Log($"Angle of Attack: {skyProClubData.AngleOfAttack:F2}");
        AppLog.Log($"Clubhead Speed: {skyProClubData.ClubSpeed:F2}");
        AppLog.Log($"Dynamic Loft: {skyProClubData.DynamicLoft:F2}");
        AppLog.Log("+++++++ END ++++++++");
    }

    /// <summary>
    /// Ready only when the service is both running and ready; the button text offers to disable
    /// while it runs.
    /// </summary>
    private void UpdateReadyStatus()
    {
        _instructionsView.SetReadyStatus(SkyProBLEManager.IsRunning && SkyProBLEManager.IsReady);
        _skyProButtonText.SetLocalizedText(SkyProBLEManager.IsRunning ? "ClubSelection_DisableSkyPro" : "ClubSelection_EnableSkyPro");
    }
    
    private void ResetView()
    {
        ResetTopData();
        ResetBottomData();
    }

    /// <summary>
    /// Zeroes the club panel, greys the range backgrounds and shows the undefined club on the
    /// graphs. It also zeroes the speed and side rows, because the club animation writes those.
    /// </summary>
    private void ResetTopData()
    {
        _dynamicLoftValue.text = _angleOfAttackValue.text = _swingPathValue.text = _faceToPathValue.text = "0.0";
        _leftGraphView.SetClub(Club.UndefinedClubInfo, false);
        _rightGraphView.SetClub(Club.UndefinedClubInfo, false);
        _leftGraphView.UpdateView(0.0f, 0.0f, false);
        _rightGraphView.UpdateView(0.0f, 0.0f, false);

        _attackOfAngleStringValue.text = _swingPathStringValue.text = _faceToPathStringValue.text = "";
        _launchAngleOptimalRange.text = string.Format("{0:F0}-{1:F0}", 0.0f, 0.0f);
        _backSpinOptimalRange.text = string.Format("{0:F0}-{1:F0}", 0.0f, 0.0f);
        _descentAngleOptimalRange.text = string.Format("{0:F0}-{1:F0}", 0.0f, 0.0f);

        _launchAngleBg.color = _greyColor;
        _backSpinBg.color = _greyColor;
        _descentAngleBg.color = _greyColor;

        _launchAngle.text = $"{0.0f:F0}°";
        _backSpin.text = $"{0}";
        _descentAngle.text = $"{0.0f:F0}°";

        //Power section
        _clubSpeed.text = _ballSpeed.text = "0";

        // Accuracy section
        _sideSpin.text = _sideAngle.text = "0";
        _sideAngleArrow.ResetArrow();
        _sideSpinArrow.ResetArrow();
        _angleOfAttackArrow.ResetArrow();
    }

    /// <summary>
    /// Passing true blanks the texts instead of zeroing them; the calls shown here use the default.
    /// </summary>
    private void ResetBottomData(bool hide = false)
    {
        _offline.text = _carry.text = _roll.text = _total.text = hide ? "" : "0";
        _graphView.ResetView();
        _offlineArrow.ResetArrow();
    }

    private void OnDeleteShotButtonClick()
    {
        var flight = _flightDataStorage.GetMostRecentFlight();

        DeleteFlightCallback(flight);
    }

    /// <summary>
    /// Shows the spinner while SkyProBLEManager reports a read in progress, polling every 0.5 s,
    /// then redraws both panels.
    /// </summary>
    private IEnumerator WaitForSkyProData(float windowDuration = 0.0f)
    {
        _spinnerObject.SetActive(true);

        while (SkyProBLEManager.IsReadInProgress)
        {
            yield return new WaitForSeconds(0.5f);
        }

        _spinnerObject.SetActive(false);

        UpdateView();
    }

    /// <summary>
    /// Before any flight exists, the graphs show the chosen club right-handed; after that, they
    /// keep the club that AnimateClubData set from the latest flight.
    /// </summary>
    private void OnCurrentClubUpdated(ClubInfo clubInfo)
    {
        _currentClubInfo = clubInfo;
        _blockWindow.SetActive(!IsClubSelected);

        if(_flightDataStorage.GetMostRecentFlight() == null)
        {
            if(!_currentClubInfo.Equals(default(ClubInfo)))
            {
                _leftGraphView.SetClub(_currentClubInfo, false);
                _rightGraphView.SetClub(_currentClubInfo, false);
            }
        }
    }

    private void OnSkyProStatusChanged(bool status)
    {
        UpdateReadyStatus();
    }

    /// <summary>
    /// When the service runs, a click disables it directly; otherwise the instructions screen is
    /// pushed and stored in _instructionsView.
    /// </summary>
    private void OnSkyProButtonClick()
    {
        if (SkyProBLEManager.IsRunning)
        {
            OnSkyProEnableStatusChanged(false);
            return;
        }

        _instructionsView = ScreenController.Instance.ShowScreen<SkyProInstructionsView>(false, ShowScreenMode.Push, "");
    }
}
