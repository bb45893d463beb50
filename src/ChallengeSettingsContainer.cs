/*
 * Holds the chosen options for one challenge setup screen and keeps them in step with the
 * per-challenge settings objects taken from LoginManager.TemporarySettings. Awake picks up those
 * objects and Init supplies the game models. Each OnEnable pushes stored values into the switches,
 * slider and difficulty toggles, then caches what the controls show. Later control changes arrive
 * through the event handlers, which update the cached fields and write the value back to the
 * settings object for the current game type. Callers read the results through the getter methods.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Controllers;

public class ChallengeSettingsContainer : MonoBehaviour
{
  [SerializeField] CustomSwitch _roundsNumberSwitch;
  [SerializeField] CustomSwitch _playerHandednessSwitch;
  [SerializeField] CustomSwitch _shotOrderSwitch;
  [SerializeField] CustomSwitch _scoringModeSwitch;
  [SerializeField] DistanceSlider _distanceSlider;
  [SerializeField] CustomDifficultyToggle[] _difficultyTogglesArray;
  [SerializeField] ShotOrderSelectionView _shotOrderSelectionView;

  /// <summary>
  /// Switch values below 0.5 map to DefRoundsNumber and the rest to MaxRoundsNumber, so only these
  /// two round counts are possible.
  /// </summary>
  const int DefRoundsNumber = 3;
  const int MaxRoundsNumber = 6;
  int _difficulty;
  int _roundsNumber;
  bool _isConsecutiveShotOrder;
  bool _isTopScoreMode;
  int _distance;
  bool _isLefty;

  ToggleGroup _difficultyTogglesGroup;
  GameTypeModel _gameTypeModel;
  GameModel _gameModel;

  /// <summary>
  /// Filled in Awake; the Assign methods read from them and the Update methods write into them,
  /// choosing one by the current game type.
  /// </summary>
  ClosestToPinChallengeSettings _closestToPinChallengeSettings;
  TargetPracticeChallengeSettings _targetPracticeChallengeSettings;
  LongestDriveChallengeSettings _longestDriveChallengeSettings;


  void Awake ()
  {
    _closestToPinChallengeSettings = LoginManager.TemporarySettings.ClosestToPinChallengeSettings;
    _targetPracticeChallengeSettings = LoginManager.TemporarySettings.TargetPracticeChallengeSettings;
    _longestDriveChallengeSettings = LoginManager.TemporarySettings.LongestDriveChallengeSettings;
  }

  /// <summary>
  /// OnEnable reads both models, and only the rounds lookup checks _gameTypeModel for null, so Init
  /// has to come before the component is enabled with any settings control assigned.
  /// </summary>
  public void Init (GameTypeModel gameTypeModel, GameModel gameModel)
  {
    _gameTypeModel = gameTypeModel;
    _gameModel = gameModel;
  }

  void OnEnable ()
  {
    // Reset on every enable. It is not stored per challenge, so it changes when the switch fires
    // its listener or is re-read from the switch after assignment below.
    _roundsNumber = DefRoundsNumber;
    if (_distanceSlider != null)
    {
      AssignDistanceFromSettings();
      // The slider is loaded from the stored distance first and then read back, so _distance
      // matches what the slider reports rather than the raw stored value.
      _distance = _distanceSlider.CurrentDistance;
      _distanceSlider.OnDistanceChangedEvent += OnDistanceChangedEventHandler;
    }
    if (_roundsNumberSwitch != null)
    {
      // Each listener is attached before the stored value is pushed into its switch, and the field
      // is then read back from the switch itself, so the cached value matches the control whether
      // or not setting value raises onValueChanged.
      _roundsNumberSwitch.onValueChanged.AddListener(OnRoundsNumberChangedEventHandler);
      AssignShotsPerRoundsNumberFromSettings();
      // Example: a switch value of 1 gives 6 rounds; 0 gives 3.
      _roundsNumber = _roundsNumberSwitch.value < 0.5f ? DefRoundsNumber : MaxRoundsNumber;
    }
      
    if (_playerHandednessSwitch != null)
    {
      _playerHandednessSwitch.onValueChanged.AddListener(OnPlayerHandednessChangedEventHandler);
      AssignPlayerHandednessSettings();
      _isLefty = _playerHandednessSwitch.value < 0.5f;
    }

    if (_shotOrderSwitch != null)
    {
      _shotOrderSwitch.onValueChanged.AddListener(OnShotOrderChangedEventHandler);
      // Shot order is not restored from settings: event games force 0 (consecutive) and lock the
      // selection view, while any other player type gets 1.
      var gameType = _gameModel.GamePlayersType;
      _shotOrderSwitch.value = gameType == GAME_TYPE.EVENT ? 0f : 1f;
      _shotOrderSelectionView?.SetInteractable(gameType != GAME_TYPE.EVENT);
    }
    
    if (_scoringModeSwitch != null)
    {
      _scoringModeSwitch.onValueChanged.AddListener(OnScoringModeChangedEventHandler);
      // Bullseye always starts at 1, which the read-back below turns into _isTopScoreMode false;
      // for other types the stored mode is applied.
      if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye)
        _scoringModeSwitch.value = 1.0f;
      else
        AssignScoreModeFromSettings();
    }
      
    // The first toggle's group is taken as the group for all of them, and the change handler finds
    // the selected toggle through it.
    if (_difficultyTogglesArray.Length > 0) {
      _difficultyTogglesGroup = _difficultyTogglesArray[0].group;
      InitializeToggles();
    }

    if (_scoringModeSwitch != null)
    {
      // Read after the settings are applied so both flags match the final switch positions; a
      // value of 0 means top score mode and consecutive order.
      _isTopScoreMode = _scoringModeSwitch.value <= 0.5f;
    }
    if (_shotOrderSwitch != null)
      _isConsecutiveShotOrder = _shotOrderSwitch.value <= 0.5f;
  }

  void OnDistanceChangedEventHandler(int newDistance)
  {
    _distance = newDistance;
    UpdateDistanceSetting();
  }

  void OnRoundsNumberChangedEventHandler(float val)
  {
    // Example: val 0.3 gives 3 rounds; the raw switch value, not the round count, is what gets
    // stored.
    _roundsNumber = val < 0.5f ? DefRoundsNumber : MaxRoundsNumber;
    UpdateShotsPerRoundsNumberSettings(val);
  }

  void OnPlayerHandednessChangedEventHandler (float val)
  {
    // Below 0.5 means left-handed, the same mapping AssignPlayerHandednessSettings uses when it
    // writes 0 for a lefty.
    _isLefty = (val < 0.5f);
    UpdatePlayerHandednessSettings(val);
  }

  void OnShotOrderChangedEventHandler (float val)
  {
    // Unlike the other handlers, this only updates the field; shot order is never written to a
    // settings object.
    _isConsecutiveShotOrder = (val < 0.5f);
  }

  void OnScoringModeChangedEventHandler (float val)
  {
    _isTopScoreMode = (val < 0.5f);
    UpdateScoreModeSettings(val);
  }

  void InitializeToggles ()
  {
    // Numbers the toggles 1, 2, 3 and so on by array position and switches on the one whose number
    // equals the stored difficulty. When GetDifficultyFromSettings gives 0, no toggle matches and
    // _difficulty keeps its previous value.
    for (var i = 0; i < _difficultyTogglesArray.Length; i++)
    {
      var toggle = _difficultyTogglesArray[i];
      toggle.Difficulty = (i + 1);
      if (GetDifficultyFromSettings () == toggle.Difficulty)
      {
        toggle.isOn = true;
        _difficulty = toggle.Difficulty;
      }
      toggle.OnToggleValueChangedEvent += OnDifficultyToggleValueChangedEventHandler;
    }
  }

  void OnDifficultyToggleValueChangedEventHandler ()
  {
    if (_difficultyTogglesGroup == null)
    {
      Debug.LogError("DifficultyToggleGroup is null");
      return;
    }
    // The selection is read from the group rather than from the toggle that fired. With no active
    // toggle nothing is saved, and an active toggle that is not a CustomDifficultyToggle saves the
    // previous _difficulty.
    var activeToggle = _difficultyTogglesGroup.ActiveToggles().FirstOrDefault();
    if (activeToggle != null)
    {
      var dificultyToggle = activeToggle as CustomDifficultyToggle;
      if (dificultyToggle != null)
      {
        _difficulty = dificultyToggle.Difficulty;
      }
      UpdateDifficultySetting();
    }
  }

  #region Access denied functions

  /// <summary>
  /// Each getter returns the value cached by OnEnable or the handlers and does not re-read the
  /// controls.
  /// </summary>
  public int GetDistance ()
  {
    return _distance;
  }

  public int GetDifficulty ()
  {
    return _difficulty;
  }

  public int GetRoundsNumber()
  {
    return _roundsNumber;
  }

  public bool IsPlayerLefty ()
  {
    return _isLefty;
  }

  public bool IsShotOrderConsecutive()
  {
    return _isConsecutiveShotOrder;
  }

  public bool IsScoringModeTopScore()
  {
    return _isTopScoreMode;
  }

  #endregion

  #region SettingsManipulationFunctions

  void AssignShotsPerRoundsNumberFromSettings ()
  {
    // Only this lookup tolerates a missing game model; the switch then keeps its current value.
    if (_gameTypeModel == null)
      return;

    // Game types without a case leave the switch unchanged, and the other Assign and Update
    // methods below follow the same pattern.
    switch (_gameTypeModel.CurrentGameType)
    {
      case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
        _roundsNumberSwitch.value = _closestToPinChallengeSettings.GetShotsPerRoundSwitchValue();
        break;
      case GameTypeModel.GAME_RULES_TYPE.Bullseye:
        _roundsNumberSwitch.value = _targetPracticeChallengeSettings.GetShotsPerRoundSwitchValue();
        break;
      case GameTypeModel.GAME_RULES_TYPE.LongDrive:
        _roundsNumberSwitch.value = _longestDriveChallengeSettings.GetShotsPerRoundSwitchValue();
        break;
    }
  }

  void UpdateShotsPerRoundsNumberSettings (float value)
  {
    switch (_gameTypeModel.CurrentGameType)
    {
      case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
        _closestToPinChallengeSettings.AssignShotsPerRound(value);
        break;
      case GameTypeModel.GAME_RULES_TYPE.Bullseye:
        _targetPracticeChallengeSettings.AssignShotsPerRound(value);
        break;
      case GameTypeModel.GAME_RULES_TYPE.LongDrive:
        _longestDriveChallengeSettings.AssignShotsPerRound(value);
        break;
    }
  }

  void AssignPlayerHandednessSettings()
  {
    // -1 marks that no stored value was found. Game types outside the three cases, or a settings
    // object returning a negative value, fall back to the application-wide handedness.
    float val = -1.0f;
    switch (_gameTypeModel.CurrentGameType)
    {
      case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
        val = _closestToPinChallengeSettings.GetPlayerHandednessSwitchValue();
        break;
      case GameTypeModel.GAME_RULES_TYPE.Bullseye:
        val = _targetPracticeChallengeSettings.GetPlayerHandednessSwitchValue();
        break;
      case GameTypeModel.GAME_RULES_TYPE.LongDrive:
        val = _longestDriveChallengeSettings.GetPlayerHandednessSwitchValue();
        break;
    }

    if (val < 0.0f)
    {
      _isLefty = Controllers.ApplicationDataManager.GetPlayerHandednessIsLefty ();
      // Lefty maps to 0 and right-handed to 1, matching the below-0.5 rule used when the switch is
      // read back.
      _playerHandednessSwitch.value = (_isLefty ? 0 : 1);
    }
    else
    {
      _playerHandednessSwitch.value = val;
    }
  }

  void UpdatePlayerHandednessSettings (float value)
  {
    switch (_gameTypeModel.CurrentGameType)
    {
      case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
        _closestToPinChallengeSettings.AssignPlayerHandedness(value);
        break;
      case GameTypeModel.GAME_RULES_TYPE.Bullseye:
        _targetPracticeChallengeSettings.AssignPlayerHandedness(value);
        break;
      case GameTypeModel.GAME_RULES_TYPE.LongDrive:
        _longestDriveChallengeSettings.AssignPlayerHandedness(value);
        break;
    }
  }

  /// <summary>
  /// Only Long Drive and Closest to Pin store a scoring mode; Bullseye is forced in OnEnable
  /// instead.
  /// </summary>
  void AssignScoreModeFromSettings ()
  {
    switch (_gameTypeModel.CurrentGameType)
    {
      case GameTypeModel.GAME_RULES_TYPE.LongDrive:
        _scoringModeSwitch.value = _longestDriveChallengeSettings.GetScoreModeSwitchValue();
        break;
      case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
        _scoringModeSwitch.value = _closestToPinChallengeSettings.GetScoreModeSwitchValue();
        break;
    }
  }

  void UpdateScoreModeSettings (float value)
  {
    switch (_gameTypeModel.CurrentGameType)
    {
      case GameTypeModel.GAME_RULES_TYPE.LongDrive:
        _longestDriveChallengeSettings.AssignScoreMode(value);
        break;
      case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
        _closestToPinChallengeSettings.AssignScoreMode(value);
        break;
    }
  }

  /// <summary>
  /// Distance exists only for Closest to Pin and Bullseye; for other types the slider keeps its
  /// current value.
  /// </summary>
  void AssignDistanceFromSettings()
  {
    switch (_gameTypeModel.CurrentGameType)
    {
      case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
        _distanceSlider.AssignDistanceSliderValue(_closestToPinChallengeSettings.DistanceToPin);
        break;
      case GameTypeModel.GAME_RULES_TYPE.Bullseye:
        _distanceSlider.AssignDistanceSliderValue(_targetPracticeChallengeSettings.DistanceToBullseyeCenter);
        break;
    }
  }

  void UpdateDistanceSetting()
  {
    switch (_gameTypeModel.CurrentGameType)
    {
      case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
        _closestToPinChallengeSettings.DistanceToPin = _distance;
        break;
      case GameTypeModel.GAME_RULES_TYPE.Bullseye:
        _targetPracticeChallengeSettings.DistanceToBullseyeCenter = _distance;
        break;
    }
  }

  /// <summary>
  /// Turns the stored enum into a toggle number, so the enum values have to line up with toggle
  /// positions starting at 1. It returns 0 for game types without a difficulty, which matches no
  /// toggle.
  /// </summary>
  int GetDifficultyFromSettings ()
  {
    switch (_gameTypeModel.CurrentGameType)
    {
      case GameTypeModel.GAME_RULES_TYPE.LongDrive:
        return (int)_longestDriveChallengeSettings.RangeWidth;
      case GameTypeModel.GAME_RULES_TYPE.Bullseye:
        return (int) _targetPracticeChallengeSettings.TargetSize;
    }
    return 0;
  }

  void UpdateDifficultySetting ()
  {
    switch (_gameTypeModel.CurrentGameType)
    {
      case GameTypeModel.GAME_RULES_TYPE.LongDrive:
        // Casts the toggle number straight to the enum, so toggle 2 stores the member whose value
        // is 2.
        _longestDriveChallengeSettings.RangeWidth = (eRangeWidth) _difficulty;
        break;
      case GameTypeModel.GAME_RULES_TYPE.Bullseye:
        _targetPracticeChallengeSettings.TargetSize = (eTargetSize) _difficulty;
        break;
    }
  }
  #endregion
}
