/*
 * Runs target practice: the pin shows its flag and target rings, and each shot scores by its flat
 * distance from the pin. That distance earns 100, 50, 25 or 0 points, the matching ring material
 * glows, and the score is recorded. WatchShot returns true once the watch-ball timer, which starts
 * after the simulation completes, finishes; the rings are reset at that point. The constructor
 * loads four ring materials, registers this instance, and gives the challenge model a new pre-shot
 * timer. PrepareTee fills the panels and resets that timer, and TakeShot advances it while no shot
 * has been taken. isTargetRingsGlowing doubles as the flag that scores each shot once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TargetPracticeGameType
{
    public enum TARGET_DIFFICULTY
    {
        EASY,
        MEDIUM,
        HARD
    }

    /// <summary>
    /// TargetRingGlow maps each value to a material; OB_NOGLOW serves both for a miss and for
    /// resetting.
    /// </summary>
    private enum TARGET_RINGS
    {
        BULLSEYE,
        RING1,
        RING2,
        OB_NOGLOW
    }

    /// <summary>
    /// Points for the three rings, from the innermost outwards; a shot outside all rings earns 0.
    /// </summary>
    private const int pointsBullseye = 100;
    private const int pointsRing1 = 50;
    private const int pointsRing2 = 25;

    /// <summary>
    /// Loaded from Resources in the constructor; the "as Material" cast leaves the field null if
    /// the asset is not a Material.
    /// </summary>
    private readonly Material ringsNoGlow;
    private readonly Material ringsBullseyeGlow;
    private readonly Material ringsRing1Glow;
    private readonly Material ringsRing2Glow;
    /// <summary>
    /// Taken straight from the pin view in the constructor, outside the null-checked block, so
    /// construction needs a pin view.
    /// </summary>
    public readonly GameObject TargetRings;

    private BallModel _ballModel;
    private TimerModel _timerModel;
    private WatchController _watchController;
    private ChallengeGameModel _challengeGameModel;
    private ChallengesTurnModel _challengesTurnModel;
    private GameModel _gameModel;
    private CSimulationManager _simulationManager;
    private TracerManager _tracerManager;
    private GameUIHolder _gameUiHolder;
    private PinView _pinView;
    private ChallengesGameController _challengesGameController;
    private RoundsAndTurnsView _roundsAndTurnsView;
    private SetupController _setupController;
    private GameController _gameController;
    private CGameManager _cGameManager;
    /// <summary>
    /// Set when a shot is scored and cleared by ResetTargetRings, so WatchShot scores each shot
    /// once.
    /// </summary>
    private bool isTargetRingsGlowing;
    /// <summary>
    /// Duration, in seconds, of the pre-shot timer created in the constructor.
    /// </summary>
    private float preShotTimeSeconds = 5f;

    public TargetPracticeGameType(float watchBallTimeSeconds,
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
                                CGameManager cGameManager)
    {
        _ballModel = ballModel;
        _timerModel = timerModel;
        _challengeGameModel = challengeGameModel;
        _watchController = watchController;
        _watchController.WatchShotDelegate = WatchShot;

        _challengesTurnModel = challengesTurnModel;
        _gameModel = gameModel;
        _tracerManager = tracerManager;
        _simulationManager = simulationManager;
        _gameUiHolder = gameUiHolder;
        _pinView = pinView;
        _challengesGameController = challengesGameController;
        _gameController = gameController;
        _setupController = setupController;
        _cGameManager = cGameManager;

        // Registers with the game, tee and setup controllers so they can call back into this mode.
        _gameController.AddReferenceToTargetPracticeGameType(this);

        teeController.TargetPracticeGameType = this;
        setupController.TargetPracticeGameType = this;

        if (_pinView != null)
        {
            PinView p = _pinView;
            p.theGreen.SetActive(false);
            p.yardMarkers.SetActive(false);
            p.pinAndFlag.SetActive(true);
            p.targetRings.SetActive(true);
            p.SetToggleToMarkers();
        }

        ringsNoGlow = Resources.Load("Targets/TargetEmpty", typeof(Material)) as Material;
        ringsBullseyeGlow = Resources.Load("Targets/TargetBullseye", typeof(Material)) as Material;
        ringsRing1Glow = Resources.Load("Targets/TargetRing01", typeof(Material)) as Material;
        ringsRing2Glow = Resources.Load("Targets/TargetRing02", typeof(Material)) as Material;
        TargetRings = _pinView.targetRings;
        
        _timerModel.KtWatchBall.OverideTimerToWaitValue(watchBallTimeSeconds);
        _timerModel.KtWatchWinnerScreen.OverideTimerToWaitValue(winnerScreenTimeSeconds);

        // Replaces the challenge model's pre-shot timer with a new 5-second timer on each
        // construction.
        _challengeGameModel.KtPreShotTimer = new CKitchenTimer(preShotTimeSeconds);

        _challengesGameController.ChallengeOptions.gameObject.SetActive(true);
        _roundsAndTurnsView = _gameUiHolder.RoundsAndTurnsView;
    }

    public bool PrepareTee()
    {
        _tracerManager.ChangeTracerDisplay(TracerManager.TRACER_AMOUNT.NONE);
        if (!_challengesGameController.RoundsAndTurnsView.IsActive())
        {
            _roundsAndTurnsView.gameObject.SetActive(true);
            // CurrentPlayer is 1-based, so player 1 maps to track sheet 0.
            IList<float> scoresTrackSheet = _challengeGameModel.ScoreCard.GetTrackSheetScores(_challengesTurnModel.CurrentPlayer - 1);
            if (_gameModel.Players.Count > 0)
            {
                _challengesGameController.RoundsAndTurnsView.SetRoundsAndScores(_gameModel.Players[_challengesTurnModel.CurrentPlayer-1].Name,
                                                                                scoresTrackSheet,
                                                                                _challengesTurnModel.RoundsCount,
                                                                                 CGameScoreCard.POINTS_TYPE.POINTS,
                                                                                 (uint)_challengesTurnModel.CurrentRound);
            }
        }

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
                
                // Multiplayer always uses cumulative scoring here, whatever mode the options hold.
                float score = _challengeGameModel.ScoreCard.GetHighestScoreByPlayer(rankedPlayers[i].Index, ChallengeScoringModes.Cumulative);
                var scoreWithUnits = score.ToString() + " " + LocalizationManager.GetLocalizedString("ChallengesMisc_Pts");
                // A row is filled only when the name is non-empty and the score is not negative,
                // so a score of 0 shows as "0" plus the localized points label.
                if (!(string.IsNullOrEmpty(name) || (score < 0f)))
                {
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 1, name);
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 2, scoreWithUnits);
                }
                else
                {
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 1, "");
                    _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 2, "");
                }
            }
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                var date = _challengeGameModel.ScoreCard.GetDateAtLeaderboardPlace(i + 1);
                // "InvalidEntry" marks an unused leaderboard place; both columns are blanked for
                // it.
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
                var scoreWithUnits = _challengeGameModel.ScoreCard.GetPlayerScoreAtLeaderboardPlace(i + 1).ToString() + " " + LocalizationManager.GetLocalizedString("ChallengesMisc_Pts");
                _challengesGameController.UiMiniScoreBoard.UpdateDataRow(i, 2, scoreWithUnits);
            }
        }

        _challengesGameController.DoPillPreShot();

        // The pre-shot timer restarts at each tee; TakeShot then advances it.
        _challengeGameModel.KtPreShotTimer.Reset();

        _gameUiHolder.UiDialsParent.SetActive(false);
        _gameUiHolder.UiClubSelect.gameObject.SetActive(true);
        return true;
    }

    /// <summary>
    /// Returns true once the challenges controller reports a shot. Until then the pre-shot timer
    /// advances by one delta on each call.
    /// </summary>
    public bool TakeShot()
    {
        if (_challengesGameController.TakeShot())
        {
            return true;
        }

        _challengeGameModel.KtPreShotTimer.UpdateDeltaTime();
        return false;
    }

    /// <summary>
    /// The watch controller's result is ignored; this method ends watching through its own
    /// watch-ball timer.
    /// </summary>
    public bool WatchShot()
    {
        _watchController.WatchShot();

        // Only x and z are used, so the ball's height does not affect the distance.
        Vector2 yardsBallPin = new Vector2(_pinView.transform.position.x, _pinView.transform.position.z) -
                                    new Vector2(_ballModel.CurrentBall.transform.position.x, _ballModel.CurrentBall.transform.position.z);
        
        // Multiplies by yards per metre, so world units are treated as metres. An offset of (3, 4)
        // gives 5 × 1.09361 = 5.468.
        float carryYards = yardsBallPin.magnitude * 1.09361f;

        if (_simulationManager.isSimulationComplete)
        {
            // Runs once per shot: it shows the pill, dials and fade, then scores, which also sets
            // the ring glow.
            if (!isTargetRingsGlowing)
            {
                // The pill shows the simulation manager's pin-to-ball distance, while the score
                // comes from carryYards.
                _gameUiHolder.PrePostPill.Display(false,  _simulationManager.CalculateDistanceYards(_pinView.transform.position,
                                                                   _ballModel.CurrentBall.transform.position));
                _gameUiHolder.UiDialsParent.SetActive(true);
                isTargetRingsGlowing = true;
                _challengesGameController.LeaderboardMenuView.SetDistancePanelsActive(true);
                _gameUiHolder.PanelFade.FadeIn();

                int glowingRingScore = CalculateShotScore(carryYards);

                if (!_gameModel.IsReplay)
                {
                    _challengeGameModel.LastShotScore = carryYards;
                    _challengeGameModel.ScoreCard.AddTrackSheetScore(_challengesTurnModel.CurrentRound - 1, _challengesTurnModel.CurrentPlayer - 1, glowingRingScore);
                    _challengesGameController.UpdateChallengeScore(glowingRingScore);
                    // The first argument counts turns in play order up to this one: with 3
                    // players, round 2 and player 2 it is 3 × 1 + 2 = 5.
                    _challengesGameController.ChallengeLeaderboard.PopulateLeaderboard(_gameModel.Players.Count * (_challengesTurnModel.CurrentRound - 1) + _challengesTurnModel.CurrentPlayer, true, CGameScoreCard.POINTS_TYPE.POINTS);
                }
            }

            // The watch timer advances only after the simulation completes, so the glow stays
            // visible for the whole timer.
            _timerModel.KtWatchBall.UpdateDeltaTime();

            // When the timer finishes, the rings go dark, scoring is re-armed for the next shot,
            // and the timer is reset before returning true.
            if (_timerModel.KtWatchBall.isDone)
            {
                ResetTargetRings();
                _timerModel.KtWatchBall.Reset();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks radii from the inside out with strict less-than, and sets the glow as it goes. With
    /// radii of 2, 5 and 10, a distance of 4.9 earns 50, exactly 5 earns 25, and 10 or more earns
    /// 0.
    /// </summary>
    private int CalculateShotScore(float distanceYards)
    {
        if (distanceYards < _challengeGameModel.BullseyeRadiusYards)
        {
            TargetRingGlow(TARGET_RINGS.BULLSEYE);
            return pointsBullseye;
        }
        if (distanceYards < _challengeGameModel.Ring01_RadiusYards)
        {
            TargetRingGlow(TARGET_RINGS.RING1);
            return pointsRing1;
        }
        if (distanceYards < _challengeGameModel.Ring02_RadiusYards)
        {
            TargetRingGlow(TARGET_RINGS.RING2);
            return pointsRing2;
        }
        TargetRingGlow(TARGET_RINGS.OB_NOGLOW);
        return 0;
    }

    /// <summary>
    /// Besides turning the glow off, clearing the flag lets WatchShot score the next shot.
    /// </summary>
    public void ResetTargetRings()
    {
        TargetRingGlow(TARGET_RINGS.OB_NOGLOW);
        isTargetRingsGlowing = false;
    }

    /// <summary>
    /// Each case swaps the material on the rings' MeshRenderer; the renderer is looked up on every
    /// call.
    /// </summary>
    private void TargetRingGlow(TARGET_RINGS whichRing)
    {
        switch (whichRing)
        {
            case TARGET_RINGS.OB_NOGLOW:
                TargetRings.GetComponent<MeshRenderer>().material = ringsNoGlow;
                break;

            case TARGET_RINGS.BULLSEYE:
                TargetRings.GetComponent<MeshRenderer>().material = ringsBullseyeGlow;
                break;

            case TARGET_RINGS.RING1:
                TargetRings.GetComponent<MeshRenderer>().material = ringsRing1Glow;
                break;

            case TARGET_RINGS.RING2:
                TargetRings.GetComponent<MeshRenderer>().material = ringsRing2Glow;
                break;
        }
    }

    /// <summary>
    /// Leaves restarting to the challenges controller; the ring glow and flag are reset only by
    /// ResetTargetRings.
    /// </summary>
    public void NewGame()
    {
        _challengesGameController.StartNewGame();
    }
}
