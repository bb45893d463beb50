/*
 * Configures a new game for the current game rules type. SetUp dispatches on
 * GameTypeModel.CurrentGameType. The improvement modes add a single player, and practice also
 * wires dispersion callbacks. The three challenge modes first run a shared ChallengeGameSetup that
 * initialises turns, players and the activity record. Each challenge mode then sets the pin
 * distance, score card, leaderboard, pill view and dial HUD. ChallengesGameController and the
 * game-type properties are assigned from outside after construction and must be set before the
 * matching setup runs.
 */
using System;
using Data;
using UnityEngine;

public class SetupController
{
    #region Init

    /// <summary>
    /// Assigned from outside. Every challenge setup reads its ChallengeOptions, its leaderboard and
    /// its mini scoreboard.
    /// </summary>
    public ChallengesGameController ChallengesGameController;
    private GameModel _gameModel;
    private GameSettings _gameSettings;
    private ActivityModel _activityModel;
    private ActivityContoller _activityContoller;
    private ClubPopUpManager _clubPopUpManager;
    private ChallengesTurnModel _challengesTurnModel;
    private GameTypeModel _gameTypeModel;
    private FlightsModel _flightDataStorage;
    private ChallengeGameModel _challengeGameModel;
    private PreAndPostShotPillView _pillView;
    private GrassModel _grassModel;
    private GameObject _uiDialsHUD;

    #endregion

    #region Properties

    public PracticeGameType PracticeGameType { get; set; }
    public ClosestToPinGameType ClosestToPinGameType { get; set; }
    public TargetPracticeGameType TargetPracticeGameType { get; set; }
    public LongDriveMarkupView MarkupView { get; set; }

    #endregion

    public SetupController(GameModel gameModel, GameSettings gameSettings, ActivityModel activityModel, ActivityContoller activityContoller, ClubPopUpManager clubPopUpManager, ChallengesTurnModel challengesTurnModel, GameTypeModel gameTypeModel, FlightsModel flightDataStorage, ChallengeGameModel challengeGameModel, PreAndPostShotPillView pillView, GrassModel grassModel, GameObject uiDialsHUD)
    {
        _gameModel = gameModel;
        _gameSettings = gameSettings;
        _activityContoller = activityContoller;
        _activityModel = activityModel;
        _clubPopUpManager = clubPopUpManager;
        _challengesTurnModel = challengesTurnModel;
        _gameTypeModel = gameTypeModel;
        _flightDataStorage = flightDataStorage;
        _challengeGameModel = challengeGameModel;
        _pillView = pillView;
        _grassModel = grassModel;
        _uiDialsHUD = uiDialsHUD;
    }

    /// <summary>
    /// Game types not listed here leave the game unconfigured.
    /// </summary>
    public void SetUp()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                BaseSetUp();
                break;
            case GameTypeModel.GAME_RULES_TYPE.LongDrive:
                LongDriveGameSetUp();
                break;
            case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
                ClosestTypeSetUp();
                break;
            case GameTypeModel.GAME_RULES_TYPE.Bullseye:
                TargetPracticeGameSetUp();
                break;
            case GameTypeModel.GAME_RULES_TYPE.Practice:
                PracticeGameSetUp();
                break;
        }
    }

    /// <summary>
    /// Always sets single-player mode and adds one player at index 0 with short name "1". A
    /// logged-in user's nickname is upper-cased, and a blank or whitespace-only one falls back to
    /// the localized player label plus "1". Only logged-in users get an activity started here, and
    /// only when none exists.
    /// </summary>
    private void BaseSetUp()
    {
        _gameModel.GamePlayersType = GAME_TYPE.SINGLE_PLAYER;

        if (LoginManager.IsUserLoggedIn)
        {
            string playerName = LoginManager.CurrentUserData.NickName;
            if (string.IsNullOrEmpty(playerName) || playerName.Trim() == "")
            {
                playerName = LocalizationManager.GetLocalizedString("ChallengesMisc_Player") + "1";
            }
            else
            {
                playerName = playerName.ToUpper();
            }

            _gameModel.AddPlayerToGame(0, playerName, "1", _gameSettings.IsHandnessLefty, true, LoginManager.CurrentUserData);
            if (_activityModel.Activity == null)
            {
                _activityContoller.StartActivity();
            }
        }
        else
        {
            _gameModel.AddPlayerToGame(0, LocalizationManager.GetLocalizedString("ChallengesMisc_Player") + "1", "1", _gameSettings.IsHandnessLefty, true);
        }
    }

    /// <summary>
    /// Expects GamePlayersType to be set already, because it is read here, not assigned. The steps
    /// run in this order: club reset, turn model init, activity start, then players and activity
    /// flags by player type.
    /// </summary>
    private void ChallengeGameSetup()
    {
        _clubPopUpManager.SetClub(Club.UndefinedClubInfo);

        TurnOrderTypes turnOrderTypes = ChallengesGameController.ChallengeOptions.GetTurnOrderType();
        _challengesTurnModel.Init(turnOrderTypes, ChallengesGameController.ChallengeOptions.Players.Count, ChallengesGameController.ChallengeOptions.GetNumberOfRounds());

        _activityContoller.StartActivity();

        switch (_gameModel.GamePlayersType)
        {
            case GAME_TYPE.SINGLE_PLAYER:
                BaseSetUp();
                break;
            case GAME_TYPE.MULTI_PLAYER:
                // Option player i goes into game slot i. A player with no PlayerUser is added as a
                // guest.
                for (var i = 0; i < ChallengesGameController.ChallengeOptions.Players.Count; i++)
                {
                    ChallengePlayer player = ChallengesGameController.ChallengeOptions.Players[i];
                    _gameModel.AddPlayerToGame(i, player.PlayerName, player.ShortName, player.IsLefty, player.PlayerUser == null, player.PlayerUser, player.PlayerColor);
                }

                if (_activityModel.Activity != null)
                {
                    // Multiplayer marks the activity with flag 2 and events with flag 1, while
                    // single player leaves the flag unchanged. The event branch adds no players
                    // here.
                    _activityModel.Activity.GameModeFlag = 2;
                }

                break;
            case GAME_TYPE.EVENT:
                if (_activityModel.Activity != null)
                {
                    _activityModel.Activity.GameModeFlag = 1;
                    _activityModel.Activity.EventName = ChallengesGameController.ChallengeOptions.GetEventName();
                }

                break;
        }
        
        if (_activityModel.Activity != null)
        {
            JSONObject json = new JSONObject();
            json.AddField("ScoringMode", ChallengesGameController.ChallengeOptions.GetScoringMode().ToString());
            json.AddField("GameModeFlag", _activityModel.Activity.GameModeFlag);
            // Quotes are backslash-escaped before storing, so {"GameModeFlag":2} is saved as
            // {\"GameModeFlag\":2}. The activity is then marked dirty and written to the database.
            _activityModel.Activity.AdditionalData = json.ToString().Replace("\"", "\\\"");
            _activityModel.Activity.IsDirty = true;
            DatabaseManager.InsertOrUpdate(_activityModel.Activity);
        }

        ChallengesGameController.UiMiniScoreBoard.SetUp(_gameModel.GamePlayersType == GAME_TYPE.SINGLE_PLAYER);
    }

    /// <summary>
    /// The number of rounds comes from the options, and scores are kept in inches against the pin
    /// distance. SetUpLeaderboard reads the score card's DistanceToPin, so the score card must be
    /// set up before it is called.
    /// </summary>
    public void ClosestTypeSetUp()
    {
        ChallengeGameSetup();
        var yardsToPin = ChallengesGameController.ChallengeOptions.GetYardsToPin();
        ChallengesGameController.MovePinToDistance(yardsToPin);
        _challengeGameModel.ScoreCard.SetUp(ChallengesGameController.ChallengeOptions.GetNumberOfRounds(),
            _gameModel.Players, CGameScoreCard.POINTS_TYPE.INCHES, yardsToPin);
        SetUpLeaderboard();
        _pillView.Setup(GameTypeModel.GAME_RULES_TYPE.ClosestToPin);
        // The current grass type is stored in the model before the ground is forced to super-soft
        // green.
        _challengeGameModel.SavedGroundConditionSetting = _grassModel.CurrentGrassType;
        _gameSettings.SetGroundConditionSuperSoft(true, GrassModel.GrassType.GRASS_TYPE_GREEN);
        _uiDialsHUD.SetActive(false);
    }

    /// <summary>
    /// Always configures the leaderboard as ClosestToPin, using the round count from the options
    /// and the distance already on the score card.
    /// </summary>
    public void SetUpLeaderboard()
    {
        ChallengesGameController.ChallengeLeaderboard.SetUp(ChallengesGameController.ChallengeOptions.Players.Count,
            ChallengesGameController.ChallengeOptions.GetNumberOfRounds(), _challengeGameModel.ScoreCard.DistanceToPin,
            GameTypeModel.GAME_RULES_TYPE.ClosestToPin, _challengeGameModel.ScoreCard,
            ChallengesGameController.ChallengeOptions.GetScoringMode(), _gameModel.GamePlayersType,
            ChallengesGameController.ChallengeOptions.GetEventName(),
            ChallengesGameController.ChallengeOptions.IsEventEmailRequired());
    }

    public void LongDriveGameSetUp()
    {
        ChallengeGameSetup();
        // The long-drive difficulty value is cast to int to give the field width in yards. The
        // same difficulty value sets the on-field markup.
        _challengeGameModel.FieldWidthYards =
            (int) ChallengesGameController.ChallengeOptions.GetDifficultyLongDrive();
        MarkupView.SetMarkup(ChallengesGameController.ChallengeOptions.GetDifficultyLongDrive());
        // RoundsCount comes from the turn model that ChallengeGameSetup has just initialised.
        // Scores are in yards, with a pin distance of 0.
        _challengeGameModel.ScoreCard.SetUp(_challengesTurnModel.RoundsCount, _gameModel.Players,
            CGameScoreCard.POINTS_TYPE.YARDS, 0);
        ChallengesGameController.ChallengeLeaderboard.SetUp(ChallengesGameController.ChallengeOptions.Players.Count,
            _challengesTurnModel.RoundsCount, _challengeGameModel.ScoreCard.DistanceToPin,
            GameTypeModel.GAME_RULES_TYPE.LongDrive, _challengeGameModel.ScoreCard,
            ChallengesGameController.ChallengeOptions.GetScoringMode(), _gameModel.GamePlayersType,
            ChallengesGameController.ChallengeOptions.GetEventName(),
            ChallengesGameController.ChallengeOptions.IsEventEmailRequired());
        _pillView.Setup(GameTypeModel.GAME_RULES_TYPE.LongDrive);
        _uiDialsHUD.SetActive(false);
    }

    public void TargetPracticeGameSetUp()
    {
        ChallengeGameSetup();
        // The radius in yards is 30, 15 or 7.5 for easy, medium or hard.
        float radius = ReturnDifficultyRadius(ChallengesGameController.ChallengeOptions.GetDifficultyTarget());
        var yardsToPin = ChallengesGameController.ChallengeOptions.GetYardsToPin();
        ChallengesGameController.MovePinToDistance(yardsToPin);
        _challengeGameModel.ScoreCard.SetUp(_challengesTurnModel.RoundsCount, _gameModel.Players,
            CGameScoreCard.POINTS_TYPE.POINTS, yardsToPin);
        ChallengesGameController.ChallengeLeaderboard.SetUp(ChallengesGameController.ChallengeOptions.Players.Count,
            _challengesTurnModel.RoundsCount, _challengeGameModel.ScoreCard.DistanceToPin,
            GameTypeModel.GAME_RULES_TYPE.Bullseye, _challengeGameModel.ScoreCard,
            ChallengesGameController.ChallengeOptions.GetScoringMode(), _gameModel.GamePlayersType,
            ChallengesGameController.ChallengeOptions.GetEventName(),
            ChallengesGameController.ChallengeOptions.IsEventEmailRequired());
        // Converts yards to metres at 0.9144 per yard for the ring scale. For example, an easy
        // radius of 30 gives a diameter of 60 yards, which becomes 54.864.
        var diameter = (radius * 2f) * 0.9144f;
        TargetPracticeGameType.TargetRings.transform.localScale = new Vector3(diameter, diameter, diameter);
        TargetPracticeGameType.ResetTargetRings();
        // The ring radii are fixed fractions of the outer radius. For a medium radius of 15 they
        // are about 5.06, 10.03 and 15 yards.
        _challengeGameModel.BullseyeRadiusYards = radius * 0.337524f;
        _challengeGameModel.Ring01_RadiusYards = radius * 0.668431f;
        _challengeGameModel.Ring02_RadiusYards = radius;
        _pillView.Setup(GameTypeModel.GAME_RULES_TYPE.Bullseye);
        _uiDialsHUD.SetActive(false);
    }

    /// <summary>
    /// Practice skips ChallengeGameSetup and sets its own club reset and player.
    /// </summary>
    public void PracticeGameSetUp()
    {
        _clubPopUpManager.SetClub(Club.UndefinedClubInfo);
        BaseSetUp();

        if (_gameSettings != null)
        {
            // The dispersion callback is assigned, replacing any earlier one, and then invoked
            // once so the current setting takes effect immediately. The club and flight handlers
            // below are added with +=.
            _gameSettings.OnDispersionDistanceSettingChanged = PracticeGameType.OnDispersionDistanceSettingChanged;
            PracticeGameType.OnDispersionDistanceSettingChanged();
        }

        _clubPopUpManager.OnClubWasChanged += PracticeGameType.UpdateDispersionValue;
        _flightDataStorage.OnFlightWasDeleted += PracticeGameType.OnShotWasDeleted;
    }

    /// <summary>
    /// Any difficulty not listed falls back to the easy radius of 30.
    /// </summary>
    private float ReturnDifficultyRadius(TargetPracticeGameType.TARGET_DIFFICULTY difficulty)
    {
        switch (difficulty)
        {
            case TargetPracticeGameType.TARGET_DIFFICULTY.EASY:
                return 30f;
            case TargetPracticeGameType.TARGET_DIFFICULTY.MEDIUM:
                return 15f;
            case TargetPracticeGameType.TARGET_DIFFICULTY.HARD:
                return 7.5f;
        }

        return 30f;
    }
}
