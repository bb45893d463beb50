/*
 * Runs the long-drive challenge: a shot scores its rounded carry plus roll, but only if the ball
 * stops within a field width centred on the pin's x position; otherwise it scores 0, which the
 * scoreboards show as "OB". The constructor hides every pin visual, creates the bigboards and
 * markup views, and registers with the game and tee controllers. PrepareTee clears the
 * once-per-shot flag and fills the rounds panel and the three-row mini scoreboard. WatchShot then
 * scores the shot once after the simulation completes. ShutDownCleanUp destroys the two views the
 * constructor created.
 */
using UnityEngine;
using System.Collections.Generic;

public class LongDriveGameType
{
    /// <summary>
    /// Each value equals the yard figure of the markup that LongDriveMarkupView.SetMarkup turns on
    /// for it: EASY 100, MEDIUM 75, HARD 50.
    /// </summary>
    public enum LONGDRIVE_DIFFICULTY {
        EASY    = 100, //100y
        MEDIUM  = 75, 
        HARD    = 50
    }

    /// <summary>
    /// Both views are created in the constructor and destroyed only in ShutDownCleanUp.
    /// </summary>
    private readonly LongDriveMarkupView _markupView;
    private readonly LongDriveBigboardsView _bigboardsView;
    private BallModel _ballModel;
    private TimerModel _timerModel;
    private WatchController _watchController;
    private ChallengeGameModel _challengeGameModel;
    private ChallengesTurnModel _challengesTurnModel;
    private GameController _gameController;
    private GameModel _gameModel;
    private CSimulationManager _simulationManager;
    /// <summary>
    /// Source of the most recent flight's carry and roll, which WatchShot sums to get the score.
    /// </summary>
    private FlightsModel _flightDataStorage;
    private TracerManager _tracerManager;
    private GameUIHolder _gameUiHolder;
    private PinView _pinView;
    private ChallengesGameController _challengesGameController;
    private RoundsAndTurnsView _roundsAndTurnsView;
    private SetupController _setupController;
    private CGameManager _cGameManager;

    public LongDriveGameType(float watchBallTimeSeconds,
                              float winnerScreenTimeSeconds,
                              BallModel ballModel,
                              GameModel gameModel,
                              GameController gameController,
                              TimerModel timerModel,
                              WatchController watchController,
                              ChallengeGameModel challengeGameModel,
                              ChallengesTurnModel challengesTurnModel,
                              CSimulationManager simulationManager,
                              FlightsModel flightDataStorage,
                              TracerManager tracerManager,
                              TeeController teeController,
                              SetupController setupController,
                              GameUIHolder gameUiHolder,
                              PinView pinView,
                              ChallengesGameController challengesGameController,
                              CGameManager cGameManager)
    {
        _ballModel = ballModel;
        _timerModel = timerModel;
        _watchController = watchController;
        _challengeGameModel = challengeGameModel;
        _watchController.WatchShotDelegate = WatchShot;

        _challengesTurnModel = challengesTurnModel;
        _gameController = gameController;
        _gameModel = gameModel;
        _flightDataStorage = flightDataStorage;
        _tracerManager = tracerManager;
        _simulationManager = simulationManager;
        _gameUiHolder = gameUiHolder;
        _pinView = pinView;
        _challengesGameController = challengesGameController;
        _setupController = setupController;
        _cGameManager = cGameManager;

        _timerModel.KtWatchBall.OverideTimerToWaitValue(watchBallTimeSeconds);
        _timerModel.KtWatchWinnerScreen.OverideTimerToWaitValue(winnerScreenTimeSeconds);

        // The pin is hidden, but its transform is still used in WatchShot as the centre of the
        // in-bounds strip.
        if (_pinView != null)
        {
            PinView p = _pinView;

            p.pinAndFlag.SetActive(false);
            p.theGreen.SetActive(false);
            p.targetRings.SetActive(false);
            p.yardMarkers.SetActive(false);
            p.SetToggleToMarkers();
        }

        // Each construction spawns two new scene objects; ShutDownCleanUp must be called to remove
        // them.
        _bigboardsView = LongDriveBigboardsView.Create();
        _markupView = LongDriveMarkupView.Create();

        _challengesGameController.ChallengeOptions.gameObject.SetActive(true);
        _gameController.AddReferenceToLongDriveGameType(this);

        teeController.LongDriveGameType = this;
        // The setup controller is given the markup view rather than this instance.
        setupController.MarkupView = _markupView;

        _roundsAndTurnsView = _gameUiHolder.RoundsAndTurnsView;
    }

    public bool PrepareTee()
    {
        // Clearing the flag lets WatchShot score the next shot; WatchShot sets it again after
        // scoring.
        _challengeGameModel.IsPillPanelWasShowing = false;
        _tracerManager.ChangeTracerDisplay(TracerManager.TRACER_AMOUNT.NONE);
        if (!_challengesGameController.RoundsAndTurnsView.IsActive())
        {
            _roundsAndTurnsView.gameObject.SetActive(true);
            IList<float> scoresTrackSheet = _challengeGameModel.ScoreCard.GetTrackSheetScores(_challengesTurnModel.CurrentPlayer - 1);
            if (_gameModel.Players.Count > 0)
            {
                // The rounds count comes from the challenge options, where the other modes read it
                // from the turn model.
                _challengesGameController.RoundsAndTurnsView.SetRoundsAndScores(_gameModel.Players[_challengesTurnModel.CurrentPlayer-1].Name,
                                                                                scoresTrackSheet,
                                                                                _challengesGameController.ChallengeOptions.GetNumberOfRounds(),
                                                                                CGameScoreCard.POINTS_TYPE.YARDS,
                                                                                (uint)_challengesTurnModel.CurrentRound);
            }
        }
        // Lists at most three ranked players; rows beyond the player count are left as they were.
        if (_gameModel.GamePlayersType == GAME_TYPE.MULTI_PLAYER)
        {
            int playersAmountToLoad = _gameModel.Players.Count;
            if (_gameModel.Players.Count > 3)
            {
                playersAmountToLoad = 3;
            }
            IList<PLAYER> rankedPlayers = _challengeGameModel.ScoreCard.RankedPlayers;

            for (int i = 0; i < playersAmountToLoad; i++)
            {
                var name = _challengeGameModel.ScoreCard.GetPlayerNameByWinningRank(i + 1); //ranking places starts with 1, not 0
                
                float points = _challengeGameModel.ScoreCard.GetHighestScoreByPlayer(rankedPlayers[i].Index, _challengesGameController.ChallengeOptions.GetScoringMode());

                // A row is blanked if the best score is negative or the player has no valid scores
                // yet.
                var scoreValid = _challengeGameModel.ScoreCard.GetPlayerValidScoresAmount(rankedPlayers[i].Index);
                if (points < 0f || scoreValid <= 0)
                {
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 1, "");
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 2, "");
                }
                else
                {
                    // A score near zero, as tested by NearEquals with argument 4, is an
                    // out-of-bounds shot and shows as "OB". Otherwise the row shows, for example,
                    // 253 followed by the current short unit.
                    var score = points.NearEquals(0f, 4) ? "OB" : string.Format("{0} {1}", points, UnitsConverter.CurrentDistanceUnitsShort);

                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 1, name);
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 2, score);
                }
            }
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                var date = _challengeGameModel.ScoreCard.GetDateAtLeaderboardPlace(i + 1);
                if (date == "InvalidEntry")
                {
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 1, "");
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 2, "");
                }
                else
                {
                    // Column 1 carries the place number, so place 2 with date D reads "2. D".
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 1, (i+1).ToString() + ". " + date);
                    
                    var points = _challengeGameModel.ScoreCard.GetPlayerScoreAtLeaderboardPlace(i + 1);
                    var score = points.NearEquals(0f, 4) ? "OB" : string.Format("{0} {1}", points, UnitsConverter.CurrentDistanceUnitsShort);
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 2, score);
                }
            }
        }

        _gameUiHolder.UiDialsParent.SetActive(false);
        _gameUiHolder.UiClubSelect.SetActive(true);
        return true;
    }

    /// <summary>
    /// Returns true only when the watch controller does. Scoring happens on a later call that
    /// returns false: after the simulation completes, and only once per shot.
    /// </summary>
    public bool WatchShot()
    {
        if (_watchController.WatchShot())
            return true;

        if (_simulationManager.isSimulationComplete && !_challengeGameModel.IsPillPanelWasShowing)
        {
            TFlightData recentFlight = _flightDataStorage.GetMostRecentFlight();
            float carryYards = UnitsConverter.Instance.GetDistance(recentFlight.carry);
            float rollYards = UnitsConverter.Instance.GetDistance(recentFlight.roll);
            // Carry and roll are rounded separately before adding. For example, 200.6 and 14.6
            // give 201 + 15 = 216, while their exact sum of 215.2 would round to 215.
            float distanceYards = Mathf.RoundToInt(carryYards) + Mathf.RoundToInt(rollYards);

            // In bounds means the ball's x lies strictly within pin.x ± half the field width. When
            // metrics are off, the width is scaled by 0.9144, the metres in a yard.
            // FieldWidthYards 40 gives ±18.288 with metrics off and ±20 with them on.
            if (_ballModel.CurrentBall.gameObject.transform.position.x < _pinView.transform.position.x + (_challengeGameModel.FieldWidthYards * (UnitsConverter.Instance.IsMetricsEnabled ? 1f : 0.9144f) * 0.5f)
                && _ballModel.CurrentBall.gameObject.transform.position.x > _pinView.transform.position.x - (_challengeGameModel.FieldWidthYards * (UnitsConverter.Instance.IsMetricsEnabled ? 1f : 0.9144f) * 0.5f))
            {
                if (!_gameModel.IsReplay)
                {
                    _challengeGameModel.ScoreCard.AddTrackSheetScore(_challengesTurnModel.CurrentRound - 1, _challengesTurnModel.CurrentPlayer - 1, distanceYards);
                }
                // The pill shows the same rounded sum that is recorded.
                _gameUiHolder.PrePostPill.Display(false, Mathf.RoundToInt(carryYards) + Mathf.RoundToInt(rollYards));
            }
            else
            {
                if (!_gameModel.IsReplay)
                {
                    // Zeroing the distance makes LastShotScore and the challenge score record 0,
                    // which PrepareTee displays as "OB".
                    distanceYards = 0f;
                    _challengeGameModel.ScoreCard.AddTrackSheetScore(_challengesTurnModel.CurrentRound - 1, _challengesTurnModel.CurrentPlayer - 1, 0f);
                }
                _gameUiHolder.PrePostPill.Display(false, 0f);
            }

            // In a replay nothing is recorded, so the unzeroed distance left by the out-of-bounds
            // branch is never used.
            if (!_gameModel.IsReplay)
            {
                _challengeGameModel.LastShotScore = distanceYards;
                _challengesGameController.UpdateChallengeScore(distanceYards);
            }

            _gameUiHolder.UiDialsParent.SetActive(true);

            // Stops later calls for this shot, while watching continues, from scoring it again;
            // PrepareTee clears the flag.
            _challengeGameModel.IsPillPanelWasShowing = true;
        }

        return false;
    }

    public void ShutDownCleanUp()
    {
        // Checked with Unity's null comparison, so a view that has already been destroyed is
        // skipped.
        if (_bigboardsView != null)
        {
            _bigboardsView.DestroyView();
        }

        if (_markupView != null)
        {
            _markupView.DestroyView();
        }
    }

    /// <summary>
    /// Leaves restarting to the challenges controller; the views created in the constructor stay in
    /// place.
    /// </summary>
    public void NewGame()
    {
        _challengesGameController.StartNewGame();
    }
}
