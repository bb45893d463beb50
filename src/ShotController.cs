/*
 * Runs the after-shot step for the current game type. PostShot dispatches by type. Practice and
 * improvement modes reset their per-shot display flags. Challenge modes refresh the leaderboard
 * (long drive and closest-to-pin only), then record who took the shot in event and multiplayer
 * games and advance the turn. Every path returns true. The leaderboard comes from
 * AddReferenceToChallengeLeaderboard, which must be called before a long-drive or closest-to-pin
 * shot.
 */
using Data;
using UnityEngine;

public class ShotController
{
    private GameTypeModel _gameTypeModel;
    private GameModel _gameModel;
    private PracticeGameModel _practiceGameModel;
    private ActivityContoller _activityContoller;
    private GameController _gameController;
    private ChallengesTurnModel _challengesTurnModel;
    private GameImprovementModel _gameImprovementModel;
    private TimerModel _timerModel;
    private FlightsModel _flightDataStorage;
    private PanelFade _panelFade;
    private PreAndPostShotPillView _pillView;
    private ChallengeLeaderboard _challengeLeaderboard;
    
    public ShotController(GameTypeModel gameTypeModel, GameModel gameModel, PracticeGameModel practiceGameModel, ActivityContoller activityContoller, GameController gameController, ChallengesTurnModel challengesTurnModel, TimerModel timerModel, FlightsModel flightDataStorage, PanelFade panelFade, PreAndPostShotPillView pillView, GameImprovementModel gameImprovementModel)
    {
        _gameTypeModel = gameTypeModel;
        _gameModel = gameModel;
        _practiceGameModel = practiceGameModel;
        _activityContoller = activityContoller;
        _gameController = gameController;
        _challengesTurnModel = challengesTurnModel;
        _timerModel = timerModel;
        _flightDataStorage = flightDataStorage;
        _panelFade = panelFade;
        _pillView = pillView;
        _gameImprovementModel = gameImprovementModel;
    }

    public void AddReferenceToChallengeLeaderboard(ChallengeLeaderboard challengeLeaderboard)
    {
        _challengeLeaderboard = challengeLeaderboard;
    }

    public bool PostShot()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.Practice:
                return PracticePostShot();
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                return GameImprovementPostShot();
            case GameTypeModel.GAME_RULES_TYPE.LongDrive:
                // The shot index counts across rounds. Example: with 3 players, round 2 and player
                // 2, the index is 3*(2-1)+2 = 5. It uses the turn before NextTurn advances it.
                _challengeLeaderboard.PopulateLeaderboard(_gameModel.Players.Count * (_challengesTurnModel.CurrentRound - 1) + _challengesTurnModel.CurrentPlayer, true,
                    CGameScoreCard.POINTS_TYPE.YARDS);
                return ChallengeGamePostShot();
            case GameTypeModel.GAME_RULES_TYPE.Bullseye:
                // Bullseye advances the turn without refreshing the leaderboard here.
                return ChallengeGamePostShot();
            case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
                _challengeLeaderboard.PopulateLeaderboard(_gameModel.Players.Count * (_challengesTurnModel.CurrentRound - 1) + _challengesTurnModel.CurrentPlayer, false,
                    CGameScoreCard.POINTS_TYPE.INCHES);
                return ChallengeGamePostShot();
            default:
                return true;
        }
    }

    /// <summary>
    /// Ends the game when the improvement model reports completion. Otherwise it only resets the
    /// replay and hit-display flags.
    /// </summary>
    private bool GameImprovementPostShot()
    {
        _gameModel.IsReplayAvailable = true;
        _gameImprovementModel.IsHitResultDisplayed = false;
        
        if (_gameImprovementModel.IsGameCompleted)
        {
            _gameController.SetGameOver();
        }

        return true;
    }

    private bool ChallengeGamePostShot()
    {
        _gameModel.IsReplayAvailable = true;
        _panelFade.FadeOut();
        _pillView.gameObject.SetActive(false);
        _timerModel.KtWatchNextUp.Reset();
        // The fade, pill hiding and timer reset run even for a replay. A replay then returns
        // before the turn advances, so it never uses up a turn.
        if (_gameModel.IsReplay)
        {
            return true;
        }

        if (_gameModel.GamePlayersType == GAME_TYPE.EVENT || _gameModel.GamePlayersType == GAME_TYPE.MULTI_PLAYER)
        {
            if (LoginManager.IsUserLoggedIn)
            {
                Shot shot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
                if (shot != null)
                {
                    // CurrentPlayer is 1-based, hence the -1. It still refers to the shooter,
                    // because NextTurn has not run yet.
                    PLAYER player = _gameModel.Players[_challengesTurnModel.CurrentPlayer - 1];
                    shot.EventPlayer = player.Name;

                    // A null event email leaves any email already on the shot unchanged.
                    if (player.EventEmail != null)
                    {
                        shot.EventPlayerEmail = player.EventEmail;
                    }

                    shot.IsDirty = true;
                    DatabaseManager.InsertOrUpdate(shot);
                }
            }
                
            // The local flight is tagged with the player name even when no user is logged in.
            _flightDataStorage.GetMostRecentFlight().eventPlayer = _gameModel.Players[_challengesTurnModel.CurrentPlayer - 1].Name;
        }
     
        _challengesTurnModel.NextTurn();
        if (_challengesTurnModel.Complete)
        {
            _gameController.SetGameOver();
            return true;
        }

        return true;
    }

    /// <summary>
    /// Resets the per-shot display flags and marks activities and shots ready to synchronize.
    /// </summary>
    private bool PracticePostShot()
    {
        _gameModel.IsReplayAvailable = true;
        _practiceGameModel.IsHitResultDisplayed = false;
        _practiceGameModel.IsDispersionEllipseDrawed = false;
        _activityContoller.SetActivitiesAndShotsReadyToBeSynchronized();

        return true;
    }
}
