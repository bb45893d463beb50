/*
 * Runs a step-by-step setup wizard for a challenge game and stores the chosen options for other
 * code to read through its getters. InitialSetUp stores the models, prepares every settings
 * container, shows the header for the current rule type and builds three ordered panel lists:
 * single player, multiplayer and event. A mode button sets _gameType, and from then on NextPage
 * and PreviousPage walk the matching list with the one shared _panelListIterator. The start button
 * reads the settings container for that mode, copies its values into fields, hides the wizard and
 * invokes OnGameStartedCallback(true). InitialSetUp must run before NewGame or any page change,
 * because the panel lists are created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Controllers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is used to set up the filters and get the game settings from the pannels
/// </summary>
public class ChallengeOptions : UIScreen
{
    private const string PathToPrefab = "Prefabs/Challenge/ChallengeSettings";
	private const int MaxPlayersNumber = 6;

	/// <summary>
	/// Defaults that the getters return until a SetUp method overwrites them. SetUpLongDrive never
	/// writes _yardsToPin, so it keeps whatever value it already held.
	/// </summary>
	private int _yardsToPin = 150;
	private int _numberOfRounds = 3;

	/// <summary>
	/// Has no initializer, so it holds the enum's zero value until SetUpTargetPractice maps a
	/// difficulty of 1 to 3.
	/// </summary>
	private TargetPracticeGameType.TARGET_DIFFICULTY _targetDifficulty;

	private LongDriveGameType.LONGDRIVE_DIFFICULTY _longDriveDifficulty = LongDriveGameType.LONGDRIVE_DIFFICULTY.EASY;
	/// <summary>
	/// Decides which panel list NextPage and PreviousPage walk, and which settings container
	/// SetUpGame reads.
	/// </summary>
	private GAME_TYPE _gameType;

	/// <summary>
	/// Ordered wizard steps built by SetUpPanelList, with the player-select panel at index 0 in
	/// each list. _panelListIterator is the index of the visible panel in whichever list matches
	/// _gameType.
	/// </summary>
	private List<GameObject> _panelListSP;
	private List<GameObject> _panelListMP;
	private List<GameObject> _panelListEvent;
	private int _panelListIterator;

	/// <summary>
	/// Null until DoSPGameOptions builds one player, DoEventGameOptions builds an empty list, or
	/// the multiplayer flow reads the dropdowns when leaving the number-of-players panel.
	/// </summary>
	private List<ChallengePlayer> _challengePlayers;
	private GameUIHolder _gameUiHolder;
	private GameTypeModel _gameTypeModel;
	private GameModel _gameModel;
	
	private bool _isShotOrderConsecutive;
	private bool _isScoringModeTopScore;

	[SerializeField] private GameObject _playerSelectPanel;
	[SerializeField] private GameObject _numPlayersPanel;
	[SerializeField] private GameObject _handnessPanel;
	[SerializeField] private GameObject _eventNamePanel;

	[SerializeField] private ChallengeSettingsContainer _closestToPinSetting;
	[SerializeField] private ChallengeSettingsContainer _longDriveSettings;
	[SerializeField] private ChallengeSettingsContainer _targetPracticeSettings;

	/// <summary>
	/// These multi containers serve both multiplayer and event mode, as SetUpPanelList and
	/// SetUpGame show.
	/// </summary>
	[SerializeField] private ChallengeSettingsContainer _closestToPinSettingMulti;
	[SerializeField] private ChallengeSettingsContainer _longDriveSettingsMulti;
	[SerializeField] private ChallengeSettingsContainer _targetPracticeSettingsMulti;

	[SerializeField] private InputField _inputFieldEventName;
	[SerializeField] private Toggle _toggleEventEmail;

	[SerializeField] private GameObject _closestToPinHeader;
	[SerializeField] private GameObject _longDriveHeader;
	[SerializeField] private GameObject _targetPracticeHeader;

	/// <summary>
	/// Parallel arrays indexed by player position. They must be at least as long as the multiplayer
	/// player list, because NextPanelSpecialHandlingMP and UpdatePlayerHandedness index them by
	/// player.
	/// </summary>
	[SerializeField] private Text[] _handednessPlayerNames;
	[SerializeField] private CustomSwitch[] _customHandednessSwitches;

	[SerializeField] private CommonChallengeButtonsState _commonBtnsState;
	[SerializeField] private GameObject _anchors;

	[SerializeField] private ChallengePlayersSelectionView _playerSelection;

    /// <summary>
    /// Wires the event-name validation and the four shared buttons: back, exit, next and start.
    /// </summary>
    private void Start()
    {
	    _inputFieldEventName.onValueChanged.AddListener(OnChangedInputField);

	    _commonBtnsState.SetButtons(PreviousPage, ExitSession, NextPage, OnStartGameBtnClick);
    }

	public void InitialSetUp(GameUIHolder gameUiHolder, GameTypeModel gameTypeModel, GameModel gameModel)
	{
		_gameUiHolder = gameUiHolder;
		_gameTypeModel = gameTypeModel;
		_gameModel = gameModel;

		//Headers
		_targetPracticeHeader.gameObject.SetActive(false);
		_closestToPinHeader.gameObject.SetActive(false);
		_longDriveHeader.gameObject.SetActive(false);

		//Settings
		_closestToPinSetting.Init(gameTypeModel, _gameModel);
		_longDriveSettings.Init(gameTypeModel, _gameModel);
		_targetPracticeSettings.Init(gameTypeModel, _gameModel);

		_closestToPinSettingMulti.Init(gameTypeModel, _gameModel);
		_longDriveSettingsMulti.Init(gameTypeModel, _gameModel);
		_targetPracticeSettingsMulti.Init(gameTypeModel, _gameModel);

		_playerSelection.Setup(_gameModel);

		// At most one header becomes visible. A rule type other than these three leaves all of
		// them hidden.
		switch (_gameTypeModel.CurrentGameType)
		{
			case GameTypeModel.GAME_RULES_TYPE.Bullseye:
				_targetPracticeHeader.gameObject.SetActive(true);
				break;
			case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
				_closestToPinHeader.gameObject.SetActive(true);
				break;
			case GameTypeModel.GAME_RULES_TYPE.LongDrive:
				_longDriveHeader.gameObject.SetActive(true);
				break;
		}

		SetUpPanelList();
	}

    /// <summary>
    /// Invoked from Wait without a null check, so it has to be assigned before the start button is
    /// used.
    /// </summary>
    public System.Action<bool> OnGameStartedCallback { get; set; }

    /// <summary>
    /// Returns the wizard to its first step: only the player-select panel is shown and the index is
    /// 0, so the next NextPage moves to index 1.
    /// </summary>
    public void NewGame()
	{
		_anchors.SetActive(true);
		_panelListIterator = 0;
		_playerSelectPanel.gameObject.SetActive(true);
		_numPlayersPanel.gameObject.SetActive(false);
		_handnessPanel.gameObject.SetActive (false);
		_eventNamePanel.gameObject.SetActive(false);

		_closestToPinSetting.gameObject.SetActive(false);
		_longDriveSettings.gameObject.SetActive(false);
		_targetPracticeSettings.gameObject.SetActive(false);
		_closestToPinSettingMulti.gameObject.SetActive(false);
		_targetPracticeSettingsMulti.gameObject.SetActive(false);
		_longDriveSettingsMulti.gameObject.SetActive(false);
	}
	public List<ChallengePlayer> Players => _challengePlayers;
	
	
	public LongDriveGameType.LONGDRIVE_DIFFICULTY GetDifficultyLongDrive() { return _longDriveDifficulty; }
	public TargetPracticeGameType.TARGET_DIFFICULTY GetDifficultyTarget() { return _targetDifficulty; }
	public int GetYardsToPin() { return _yardsToPin; }
	public int GetNumberOfRounds() { return _numberOfRounds; }
	public TurnOrderTypes GetTurnOrderType() { return _isShotOrderConsecutive ? TurnOrderTypes.Consecutive : TurnOrderTypes.Alternate; }
	public ChallengeScoringModes GetScoringMode() { return _isScoringModeTopScore ? ChallengeScoringModes.TopScore : ChallengeScoringModes.Cumulative;}
	public string GetEventName() { return _inputFieldEventName.text; }
	public bool IsEventEmailRequired() { return _toggleEventEmail.isOn; }

	/// <summary>
	/// Reads back the switch values set in NextPanelSpecialHandlingMP: a switch at its minimum
	/// marks the player at the same index as left-handed.
	/// </summary>
	private void UpdatePlayerHandedness()
	{
		for (var i = 0; i < _challengePlayers.Count; i++)
		{
			_challengePlayers[i].IsLefty = _customHandednessSwitches[i].value == _customHandednessSwitches[i].minValue;
		}
	}

	/// <summary>
	/// Only raises the shutdown flag on the game model. Reset does exactly the same.
	/// </summary>
	public void ExitSession()
	{
		_gameModel.IsShutDown = true;
	}

	/// <summary>
	/// A difficulty of 1, 2 or 3 maps to EASY, MEDIUM or HARD. Any other value keeps the previous
	/// _targetDifficulty.
	/// </summary>
	private void SetUpTargetPractice(int numRounds, int difficulty, int ydsToPin, bool isShotOrderConsecutive, bool isScoringModeTopScore)
	{
		_numberOfRounds = numRounds;
		_yardsToPin = ydsToPin;
		
		_isShotOrderConsecutive = isShotOrderConsecutive;
		_isScoringModeTopScore = isScoringModeTopScore;

		switch (difficulty)
		{
			case 1:
				_targetDifficulty = TargetPracticeGameType.TARGET_DIFFICULTY.EASY;
				break;
			case 2:
				_targetDifficulty = TargetPracticeGameType.TARGET_DIFFICULTY.MEDIUM;
				break;
			case 3:
				_targetDifficulty = TargetPracticeGameType.TARGET_DIFFICULTY.HARD;
				break;
		}
		// The wizard anchors are hidden first, then Wait announces that the game has started.
		_anchors.SetActive(false);
		StartCoroutine(Wait());
	}

	/// <summary>
	/// Uses the same 1-to-3 difficulty mapping as SetUpTargetPractice and leaves _yardsToPin
	/// untouched.
	/// </summary>
	private void SetUpLongDrive(int numRounds, int difficulty, bool isShotOrderConsecutive, bool isScoringModeTopScore)
	{
		_numberOfRounds = numRounds;
		
		_isShotOrderConsecutive = isShotOrderConsecutive;
		_isScoringModeTopScore = isScoringModeTopScore;

		switch (difficulty)
		{
			case 1:
				_longDriveDifficulty = LongDriveGameType.LONGDRIVE_DIFFICULTY.EASY;
				break;
			case 2:
				_longDriveDifficulty = LongDriveGameType.LONGDRIVE_DIFFICULTY.MEDIUM;
				break;
			case 3:
				_longDriveDifficulty = LongDriveGameType.LONGDRIVE_DIFFICULTY.HARD;
				break;
		}
		_anchors.SetActive(false);
		StartCoroutine(Wait());
	}

	private void SetUpClosestToPin(int numRounds, int ydsToPin, bool isShotOrderConsecutive, bool isScoringModeTopScore)
	{
		_numberOfRounds = numRounds;
		_yardsToPin = ydsToPin;
		
		_isShotOrderConsecutive = isShotOrderConsecutive;
		_isScoringModeTopScore = isScoringModeTopScore;

		_anchors.SetActive(false);
		StartCoroutine(Wait());
	}

	/// <summary>
	/// Shows the handedness panel and hides all three multi settings containers.
	/// </summary>
	public void SettingsToToggles()
	{
		_handnessPanel.SetActive(true);
		_closestToPinSettingMulti.gameObject.SetActive(false);
		_targetPracticeSettingsMulti.gameObject.SetActive(false);
		_longDriveSettingsMulti.gameObject.SetActive(false);
	}

	/// <summary>
	/// A coroutine runs up to its first yield inside StartCoroutine, so the callback fires at once.
	/// The zero-second wait after it does nothing more.
	/// </summary>
	private IEnumerator Wait()
	{
		OnGameStartedCallback(true);
		yield return new WaitForSeconds(0);
	}

	/// <summary>
	/// Single player builds its one player right here. The name is a localized default, or the
	/// nickname when a user is logged in, with an empty string if that nickname is null. NextPage
	/// then moves from index 0 to the settings panel, which is the last panel in the single-player
	/// list.
	/// </summary>
	public void DoSPGameOptions()
	{
		_gameType = GAME_TYPE.SINGLE_PLAYER;
		_gameModel.GamePlayersType = _gameType;
		
		var username = LocalizationManager.GetLocalizedString("ChallengeCTP_Player1");
		var playerLefty = Controllers.ApplicationDataManager.GetPlayerHandednessIsLefty();
		if (LoginManager.IsUserLoggedIn)
		{
			username = LoginManager.CurrentUserData.NickName ?? "";
		}
		
		_challengePlayers = new List<ChallengePlayer>()
		{
			new ChallengePlayer { PlayerName = username, IsLefty = playerLefty, PlayerUser = LoginManager.CurrentUserData},
		};
		
		NextPage();
	}

	/// <summary>
	/// The multiplayer player list is built later, when NextPanelSpecialHandlingMP leaves the
	/// number-of-players panel.
	/// </summary>
	public void DoMPGameOptions()
	{
		_gameType = GAME_TYPE.MULTI_PLAYER;
		_gameModel.GamePlayersType = _gameType;
		NextPage();
	}

	public void DoEventGameOptions()
	{
		_gameType = GAME_TYPE.EVENT;
		_gameModel.GamePlayersType = _gameType;
		
		_challengePlayers = new List<ChallengePlayer>();
		NextPage();
	}

	/// <summary>
	/// SetState gets the new index and whether it is the last panel of the active list. Multiplayer
	/// advances only when NextPanelSpecialHandlingMP allows it. In event mode, landing on the
	/// event-name panel with an invalid name disables Next, and OnChangedInputField turns it back
	/// on as the user types.
	/// </summary>
	public void NextPage()
	{
		switch (_gameType)
		{
			case GAME_TYPE.SINGLE_PLAYER:
				MoveToNextPanel(_panelListSP);
				_commonBtnsState.SetState(_panelListIterator, _panelListIterator == _panelListSP.Count - 1);
				break;
			case GAME_TYPE.MULTI_PLAYER:
				if (NextPanelSpecialHandlingMP())
				{
					MoveToNextPanel(_panelListMP);
					_commonBtnsState.SetState(_panelListIterator, _panelListIterator == _panelListMP.Count - 1);
					_commonBtnsState.SetCaption(_panelListIterator);
				}
				break;
			case GAME_TYPE.EVENT:
				MoveToNextPanel(_panelListEvent);
				_commonBtnsState.SetState(_panelListIterator, _panelListIterator == _panelListEvent.Count - 1);
				// Panels are matched by GameObject name, not by reference.
				if (_panelListEvent[_panelListIterator].name == _eventNamePanel.name &&
				    !Validator.IsNameValid(_inputFieldEventName.text))
				{
					_commonBtnsState.EnableNextButton(false);
				}
				break;
		}
	}

	private void OnChangedInputField(string value)
	{
		_commonBtnsState.EnableNextButton(Validator.IsNameValid(value));
	}
	
	/// <summary>
	/// Going back runs no validation. Multiplayer also refreshes the button caption for the new
	/// index.
	/// </summary>
	public void PreviousPage()
	{
		switch (_gameType)
		{
			case GAME_TYPE.SINGLE_PLAYER:
				MoveToPreviousPanel(_panelListSP);
				_commonBtnsState.SetState(_panelListIterator, _panelListIterator == _panelListSP.Count - 1);
				break;
			case GAME_TYPE.MULTI_PLAYER:
				MoveToPreviousPanel(_panelListMP);
				_commonBtnsState.SetState(_panelListIterator, _panelListIterator == _panelListMP.Count - 1);
				_commonBtnsState.SetCaption(_panelListIterator);
				break;
			case GAME_TYPE.EVENT:
				MoveToPreviousPanel(_panelListEvent);
				_commonBtnsState.SetState(_panelListIterator, _panelListIterator == _panelListEvent.Count - 1);
				break;
		}
	}

	/// <summary>
	/// Clamps at the last panel. For example, with four panels and the index at 3, the index goes
	/// to 4, is clamped back to 3, and the same panel is hidden and shown again.
	/// </summary>
	private void MoveToNextPanel(IList<GameObject> list)
	{
		list[_panelListIterator].SetActive(false);
		_panelListIterator++;
		if (_panelListIterator >= list.Count)
		{
			_panelListIterator = list.Count - 1;
		}
		list[_panelListIterator].SetActive(true);
	}
	
	/// <summary>
	/// Mirrors MoveToNextPanel and clamps at 0, so at the first panel it leaves the player-select
	/// panel visible.
	/// </summary>
	private void MoveToPreviousPanel(IList<GameObject> list)
	{
		list[_panelListIterator].SetActive(false);
		_panelListIterator--;
		if (_panelListIterator < 0)
		{
			_panelListIterator = 0;
		}
		list[_panelListIterator].SetActive(true);
	}

	/// <summary>
	/// Checks the panel that is shown before the move. Returning false keeps the wizard where it
	/// is.
	/// </summary>
	private bool NextPanelSpecialHandlingMP()
	{
		//check that 2 or more players was selected 
		if (_panelListMP[_panelListIterator].name == _numPlayersPanel.name)
		{
			// Fewer than two chosen players blocks the move forward. With enough players, all
			// handedness rows are hidden first, then one row is shown per player. The switch
			// starts at 0 only for a registered user whose settings say lefty; guests and everyone
			// else start at 1.
			_challengePlayers = _playerSelection.GetPlayerList();
			if (_challengePlayers.Count >= 2)
			{
				foreach (var i in _customHandednessSwitches)
					i.transform.parent.gameObject.SetActive(false);
				for (int i = 0; i < _challengePlayers.Count; i++)
				{
					_handednessPlayerNames[i].text = _challengePlayers[i].PlayerName;
					_customHandednessSwitches[i].transform.parent.gameObject.SetActive(true);
					_customHandednessSwitches[i].value = _challengePlayers[i].PlayerUser != null && _challengePlayers[i].PlayerUser.Settings.IsLefty ? 0f : 1f;
				}
				return true;
			}

			return false;
		}

		//update hand settings when moving forward from "handedness" panel
		if (_panelListMP[_panelListIterator].name == _handnessPanel.name)
		{
			UpdatePlayerHandedness();
			return true;
		}

		return true;
	}

	private void ClearPanelList()
	{
		 _panelListSP?.Clear();
		 _panelListMP?.Clear();
		 _panelListEvent?.Clear();
		_panelListIterator = 0;
	}

	/// <summary>
	/// The ??= lines create each list only once; the steps are then added in order. The resulting
	/// lists are: single player = [player select, settings], multiplayer = [player select, number
	/// of players, handedness, settings], event = [player select, event name, settings]. A rule
	/// type outside the three cases gets no settings panel.
	/// </summary>
	private void SetUpPanelList()
	{
		_panelListSP ??= new List<GameObject>();
		_panelListMP ??= new List<GameObject>();
		_panelListEvent ??= new List<GameObject>();

		//List of panels that should be shown for SP
		//Game settings are added depending on which game was selected
		_panelListSP.Add(_playerSelectPanel);

		//List of panels that should be shown for MP
		//Game settings are added depending on which game was selected
		_panelListMP.Add(_playerSelectPanel);

		//number of players selected is based on number of user names writen on screen
		_panelListMP.Add(_numPlayersPanel);
		_panelListMP.Add(_handnessPanel);

		//List of panels that should be shown for Event
		_panelListEvent.Add(_playerSelectPanel);
		_panelListEvent.Add(_eventNamePanel);

		switch (_gameTypeModel.CurrentGameType)
		{
			
			case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
				_panelListSP.Add(_closestToPinSetting.gameObject);
				_panelListMP.Add(_closestToPinSettingMulti.gameObject);
				_panelListEvent.Add(_closestToPinSettingMulti.gameObject);
				break;
			case GameTypeModel.GAME_RULES_TYPE.LongDrive:
				_panelListSP.Add(_longDriveSettings.gameObject);
				_panelListMP.Add(_longDriveSettingsMulti.gameObject);
				_panelListEvent.Add(_longDriveSettingsMulti.gameObject);
				break;
			case GameTypeModel.GAME_RULES_TYPE.Bullseye:
				_panelListSP.Add(_targetPracticeSettings.gameObject);
				_panelListMP.Add(_targetPracticeSettingsMulti.gameObject);
				_panelListEvent.Add(_targetPracticeSettingsMulti.gameObject);
				break;
		}
	}
	
	public void Reset()
	{
		_gameModel.IsShutDown = true;
	}

	public void OnStartGameBtnClick()
	{
		SetUpGame(_gameType);
	}

	/// <summary>
	/// Picks the rule type from CGameSelectManager.GameSelected rather than from _gameTypeModel.
	/// Only single player uses the single-player containers; multiplayer and event share the multi
	/// ones.
	/// </summary>
	private void SetUpGame(GAME_TYPE gameType)
	{
		ChallengeSettingsContainer settings = null;
		var multiPlayer = gameType == GAME_TYPE.MULTI_PLAYER;
		var isEvent = gameType == GAME_TYPE.EVENT;
		switch (CGameSelectManager.GameSelected)
		{
			case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
				settings = !multiPlayer && !isEvent ? _closestToPinSetting : _closestToPinSettingMulti;
				SetUpClosestToPin(settings.GetRoundsNumber(), GetYardsToPin(settings), 
					settings.IsShotOrderConsecutive(), settings.IsScoringModeTopScore());
				break;
			case GameTypeModel.GAME_RULES_TYPE.LongDrive:
				settings = !multiPlayer && !isEvent ? _longDriveSettings : _longDriveSettingsMulti;
				SetUpLongDrive(settings.GetRoundsNumber(), settings.GetDifficulty(), 
					settings.IsShotOrderConsecutive(), settings.IsScoringModeTopScore());
				break;
			case GameTypeModel.GAME_RULES_TYPE.Bullseye:
				settings = !multiPlayer && !isEvent ? _targetPracticeSettings : _targetPracticeSettingsMulti;
				SetUpTargetPractice(settings.GetRoundsNumber(), settings.GetDifficulty(), 
					GetYardsToPin(settings), settings.IsShotOrderConsecutive(), settings.IsScoringModeTopScore());
				break;
		}

		// Only single player pushes the container's handedness to the game settings. The other
		// modes carry IsLefty on each ChallengePlayer.
		if (!multiPlayer && !isEvent)
		{
			_gameUiHolder.GameSettings.UpdateHandnessValue(settings.IsPlayerLefty());
		}
	}

	/// <summary>
	/// Rounds the distance up to whole yards: 149.2 gives 150, and 149.0 stays 149.
	/// </summary>
	private int GetYardsToPin(ChallengeSettingsContainer settings)
	{
		return Mathf.CeilToInt((float)settings.GetDistance());
	}
}
