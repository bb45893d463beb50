/*
 * Runs the closest-to-pin challenge: each shot is scored by the ball's final distance from the
 * pin, in yards, and the scoreboards show it in inches. The constructor copies in its
 * collaborators and points the watch controller's shot delegate at WatchShot. It also overrides
 * the two timers, shows the pin and green, and registers this instance with the game, tee and
 * setup controllers. PrepareTee is called before each shot: it hides tracers, puts the distance
 * line on the ball, and fills the mini scoreboard and rounds panel. TakeShot hides the distance
 * line once a shot is taken, and WatchShot records the score when watching ends. ShutDownCleanUp
 * restores the field and ground settings that this mode changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClosestToPinGameType
{
    /// <summary>
    /// Taken from the UI holder in the constructor; its rough field is turned on there and turned
    /// off again in ShutDownCleanUp.
    /// </summary>
    private readonly GolfFieldFairwaysView _golfFieldFairways;
    private BallModel _ballModel;
    private TimerModel _timerModel;
    private WatchController _watchController;
    private ChallengeGameModel _challengeGameModel;
    private ChallengesTurnModel _challengesTurnModel;
    private GameController _gameController;
    private GameModel _gameModel;
    private CSimulationManager _simulationManager;
    private TracerManager _tracerManager;
    private GameUIHolder _gameUiHolder;
    private PinView _pinView;
    private ChallengesGameController _challengesGameController;
    private RoundsAndTurnsView _roundsAndTurnsView;
    private DistanceLineManager _distanceLineManager;
    private SetupController _setupController;
    private CGameManager _cGameManager;

    public ClosestToPinGameType(float watchBallTimeSeconds,
                                float winnerScreenTimeSeconds,
                                BallModel ballModel,
                                GameModel gameModel,
                                GameController gameController,
                                TimerModel timerModel,
                                WatchController watchController,
                                ChallengeGameModel challengeGameModel,
                                ChallengesTurnModel challengesTurnModel,
                                CSimulationManager simulationManager,
                                TracerManager tracerManager,
                                TeeController teeController,
                                SetupController setupController,
                                GameUIHolder gameUiHolder,
                                PinView pinView,
                                ChallengesGameController challengesGameController,
                                DistanceLineManager distanceLineManager,
                                CGameManager cGameManager)
    {
        _ballModel = ballModel;
        _timerModel = timerModel;
        _challengeGameModel = challengeGameModel;
        _watchController = watchController;
        // From here the watch controller's delegate leads to this instance's WatchShot, which
        // calls _watchController.WatchShot itself and adds scoring on top of it.
        _watchController.WatchShotDelegate = WatchShot;
        _challengesTurnModel = challengesTurnModel;
        _gameController = gameController;
        _gameModel = gameModel;
        _simulationManager = simulationManager;
        _tracerManager = tracerManager;
        _gameUiHolder = gameUiHolder;
        _pinView = pinView;
        _challengesGameController = challengesGameController;
        _setupController = setupController;
        _cGameManager = cGameManager;

        // Applies the caller's durations, in seconds, to the watch-ball and winner-screen timers
        // of the TimerModel passed in.
        _timerModel.KtWatchBall.OverideTimerToWaitValue(watchBallTimeSeconds);
        _timerModel.KtWatchWinnerScreen.OverideTimerToWaitValue(winnerScreenTimeSeconds);

        // Only this pin setup checks for null; WatchShot reads the pin's position, so scoring
        // needs a pin view.
        if (_pinView != null)
        {
            PinView pin = _pinView;
            pin.targetRings.SetActive(false);
            pin.yardMarkers.SetActive(false);
            pin.pinAndFlag.SetActive(true);
            pin.theGreen.SetActive(true);
            
            pin.SetToggleToMarkers();
        }
        _distanceLineManager = distanceLineManager;
        _distanceLineManager = distanceLineManager;
        // The line starts inactive so that the first PrepareTee, which presents it only while it
        // is inactive in the hierarchy, attaches it to the ball.
        _distanceLineManager.gameObject.SetActive(false);
        _distanceLineManager.SetUp();
        _golfFieldFairways = _gameUiHolder.FairwaysFieldView;
        _golfFieldFairways.ShowRoughGameField(true);

        _challengesGameController.ChallengeOptions.gameObject.SetActive(true);
        // Registers this instance with the game, tee and setup controllers so they can call back
        // into this mode.
        _gameController.AddReferenceToClosestToPinGameType(this);
        teeController.ClosestToPinGameType = this;
        _setupController.ClosestToPinGameType = this;

        _roundsAndTurnsView = _gameUiHolder.RoundsAndTurnsView;
    }

    /// <summary>
    /// Always returns true.
    /// </summary>
    public bool PrepareTee()
    {
        _tracerManager.ChangeTracerDisplay(TracerManager.TRACER_AMOUNT.NONE);
        // Attaches and presents the line only while its object is inactive, so a line that is
        // already showing is not attached again.
        if (!_distanceLineManager.gameObject.activeInHierarchy)
        {
            _distanceLineManager.SoftAttach(_ballModel.CurrentBall.gameObject, Vector3.zero);
            _distanceLineManager.Present();
        }

        // The mini scoreboard has three rows. With 5 players, 3 rows are filled. With 2 players,
        // only rows 0 and 1 are written, and row 2 keeps whatever it held before.
        if (_gameModel.GamePlayersType == GAME_TYPE.MULTI_PLAYER)
        {
            int playersAmountToLoad = _gameModel.Players.Count;
            if (_gameModel.Players.Count > 3)
            {
                playersAmountToLoad = 3;
            }
            // Row i reads rankedPlayers[i], so the ranked list must hold at least
            // playersAmountToLoad entries, in the same order as the 1-based ranks used for the
            // name.
            IList<PLAYER> rankedPlayers = _challengeGameModel.ScoreCard.RankedPlayers;

            for (int i = 0; i < playersAmountToLoad; i++)
            {
                var name = _challengeGameModel.ScoreCard.GetPlayerNameByWinningRank(i + 1); //ranking places starts with 1, not 0
                
                float score = _challengeGameModel.ScoreCard.GetHighestScoreByPlayer(rankedPlayers[i].Index, _challengesGameController.ChallengeOptions.GetScoringMode());

                // A best score of exactly 0 also counts as empty, so such a player's row is
                // blanked rather than showing 0.
                if (score <= 0f) //EMPTY_FIELD
                {
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 1, "");
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 2, "");
                }
                else
                {
                    // The score is a distance in yards, formatted with the INCHES points type for
                    // display.
                    var scoreWithUnits = CGameScoreCard.GetFormattedScoreWithUnits(score, CGameScoreCard.POINTS_TYPE.INCHES);
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 1, name);
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 2, scoreWithUnits);
                }
            }
        }
        else
        {
            // Single player fills leaderboard places 1 to 3. The "InvalidEntry" sentinel marks an
            // unused place and blanks both columns; otherwise column 1 holds the date and column 2
            // the score.
            for (int i = 0; i < 3; i++)
            {
                var date = _challengeGameModel.ScoreCard.GetDateAtLeaderboardPlace(i + 1);
                if (date == "InvalidEntry")
                {
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 1, "");
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 2, "");
                    continue;
                }
                else
                {
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 1, date);
                }
                var scoreWithUnits = CGameScoreCard.GetFormattedScoreWithUnits(_challengeGameModel.ScoreCard.GetPlayerScoreAtLeaderboardPlace(i + 1), CGameScoreCard.POINTS_TYPE.INCHES);
                _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 2, scoreWithUnits);
            }
        }

        // The check reads the controller's panel, but the object activated is the panel taken from
        // the UI holder.
        if (!_challengesGameController.RoundsAndTurnsView.IsActive())
        {
            _roundsAndTurnsView.gameObject.SetActive(true);
            // CurrentPlayer is 1-based, so player 1 reads track sheet 0. The scores are copied
            // into a new list before they are handed to the view.
            IList<float> scoresTrackSheet = new List<float>(_challengeGameModel.ScoreCard.GetTrackSheetScores(_challengesTurnModel.CurrentPlayer - 1));
            // Without this guard, an empty player list would make the Players index throw.
            if (_gameModel.Players.Count > 0)
            {
                _challengesGameController.RoundsAndTurnsView.SetRoundsAndScores(_gameModel.Players[_challengesTurnModel.CurrentPlayer-1].Name,
                                                                                scoresTrackSheet,
                                                                                _challengesTurnModel.RoundsCount,
                                                                                CGameScoreCard.POINTS_TYPE.INCHES,
                                                                                (uint)_challengesTurnModel.CurrentRound);
            }
        }

        _challengesGameController.DoPillPreShot();

        // During the pre-shot phase the dials are hidden and club selection is shown; WatchShot
        // turns the dials back on after the flight.
        _gameUiHolder.UiDialsParent.SetActive(false);
        _gameUiHolder.UiClubSelect.SetActive(true);
        return true;
    }

    /// <summary>
    /// Returns true only when the challenges controller reports a shot taken, and only then hides
    /// the distance line; otherwise returns false and changes nothing.
    /// </summary>
    public bool TakeShot()
    {
        if (_challengesGameController.TakeShot())
        {
            _distanceLineManager.Hide();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true once the watch controller reports watching done, after scoring the shot.
    /// Replays are watched but not scored.
    /// </summary>
    public bool WatchShot()
    {
        if (_watchController.WatchShot())
        {
            if (!_gameModel.IsReplay)
            {
                // The pin-to-ball distance in yards becomes the shot's score. Round and player are
                // both 1-based, so round 2, player 1 is stored at track sheet slot (1, 0).
                float distanceYards = _simulationManager.CalculateDistanceYards(_pinView.transform.position,
                                                                                _ballModel.CurrentBall.transform.position);
                _challengeGameModel.LastShotScore = distanceYards;
                _challengeGameModel.ScoreCard.AddTrackSheetScore(_challengesTurnModel.CurrentRound - 1, _challengesTurnModel.CurrentPlayer - 1, distanceYards);
                _challengesGameController.UpdateChallengeScore(distanceYards);
            }

            return true;
        }
        // This branch runs on every call where watching is still going on after the simulation has
        // finished, so the pill and dials are set again on each such call.
        if (_simulationManager.isSimulationComplete)
        {
            _gameUiHolder.PrePostPill.Display(false,  _simulationManager.CalculateDistanceYards(_pinView.transform.position,
                                                                   _ballModel.CurrentBall.transform.position));
            _gameUiHolder.UiDialsParent.SetActive(true);
        }

        return false;
    }

    /// <summary>
    /// Reverses the constructor's rough-field switch and puts back the saved ground condition.
    /// </summary>
    public void ShutDownCleanUp()
    {
        _golfFieldFairways.ShowRoughGameField(false);
        _gameUiHolder.GameSettings.SetGroundConditionSuperSoft(false, _challengeGameModel.SavedGroundConditionSetting);
    }

    /// <summary>
    /// Leaves restarting entirely to the challenges controller; this instance keeps no per-game
    /// state of its own.
    /// </summary>
    public void NewGame()
    {
        _challengesGameController.StartNewGame();
    }
}
