/*
 * Resets the scene between shots. For practice, the three improvement modes and the three
 * challenge modes, it archives the current ball if there is one, switches to the static
 * user-perspective camera, and resets the simulation. The challenge modes also keep one best-shot
 * marker per player in multiplayer games. Any other type does nothing, and every path returns
 * true.
 */
using System;
using UnityEngine;

public class TurnController
{
    private GameTypeModel _gameTypeModel;
    private GameModel _gameModel;
    private ChallengeGameModel _challengeGameModel;
    private ChallengesTurnModel _challengesTurnModel;
    private BallModel _ballModel;
    private BallService _ballService;
    private CGolfCamera _golfCameraManager;
    private CSimulationManager _simulationManager;

    public TurnController(GameTypeModel gameTypeModel, GameModel gameModel, ChallengeGameModel challengeGameModel, ChallengesTurnModel challengesTurnModel, BallModel ballModel,
        BallService ballService, CGolfCamera golfCamera, CSimulationManager simulationManager)
    {
        _gameTypeModel = gameTypeModel;
        _gameModel = gameModel;
        _challengeGameModel = challengeGameModel;
        _challengesTurnModel = challengesTurnModel;
        _ballModel = ballModel;
        _ballService = ballService;
        _golfCameraManager = golfCamera;
        _simulationManager = simulationManager;
    }

    /// <summary>
    /// The practice and improvement branches do the same work. Only the challenge branch below adds
    /// markers.
    /// </summary>
    public bool SetNextTurn()
    {
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Practice)
        {
            if (_ballModel.CurrentBall != null)
            {
                _ballService.AddCurrentBallToPrevBalls();
            }

            _golfCameraManager.SetCameraBehavior(CGolfCamera.CAMERA_BEHAVIOR.CAMERA_STATIC_USER_PERSPECTIVE);
            _simulationManager.ResetScene();
            return true;
        }

        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.SkillsAssessment ||
            _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.WedgeMatrix ||
            _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.BagMapping)
        {
            if (_ballModel.CurrentBall != null)
            {
                _ballService.AddCurrentBallToPrevBalls();
            }

            _golfCameraManager.SetCameraBehavior(CGolfCamera.CAMERA_BEHAVIOR.CAMERA_STATIC_USER_PERSPECTIVE);
            _simulationManager.ResetScene();
            return true;
        }
        
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive ||
            _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye)
        {
            if (_ballModel.CurrentBall != null)
            {
                _ballService.AddCurrentBallToPrevBalls();
                // A marker is considered only when a ball was just archived.
                ShowBallMarker();
            }

            _golfCameraManager.SetCameraBehavior(CGolfCamera.CAMERA_BEHAVIOR.CAMERA_STATIC_USER_PERSPECTIVE);
            _simulationManager.ResetScene();
            return true;
        }

        return true;
    }

    /// <summary>
    /// Runs only in multiplayer games. It keeps BestShotsScore holding each player's best score and
    /// ball, with the marker shown on that ball only.
    /// </summary>
    private void ShowBallMarker()
    {
        if (_gameModel.GamePlayersType == GAME_TYPE.MULTI_PLAYER)
        {
            // PrevPlayer is 1-based, as the -1 in the Players index shows.
            var currentPlayer = _challengesTurnModel.PrevPlayer;
            PLAYER triggeredBy = _gameModel.Players[currentPlayer - 1];

            if (_challengeGameModel.BestShotsScore.ContainsKey(currentPlayer))
            {
                float bestScore = _challengeGameModel.BestShotsScore[currentPlayer].Item1;

                // Long drive counts a higher score as better, and the other modes count a lower
                // one as better. Ties never replace the best shot. Example: with a best of 120 and
                // a last shot of 130, long drive replaces it, while closest-to-pin keeps 120.
                bool isBetter = _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive
                    ? _challengeGameModel.LastShotScore > bestScore
                    : _challengeGameModel.LastShotScore < bestScore;

                if (isBetter)
                {
                    // The old best ball's marker is hidden before the new ball takes its place, so
                    // each player shows one marker.
                    _challengeGameModel.BestShotsScore[currentPlayer].Item2.HideMarker();
                    _challengeGameModel.BestShotsScore[currentPlayer] = new Tuple<float,CBall>(_challengeGameModel.LastShotScore, _ballModel.CurrentBall);
                    _ballModel.CurrentBall.SetupMarker(triggeredBy.Name, currentPlayer.ToString(), triggeredBy.PlayerColor, triggeredBy.IsGuest);
                    _ballModel.CurrentBall.ShowMarker();
                }
            }
            else
            {
                // A player's first shot is always recorded and marked.
                _challengeGameModel.BestShotsScore[currentPlayer] = new Tuple<float, CBall>(_challengeGameModel.LastShotScore, _ballModel.CurrentBall);
                _ballModel.CurrentBall.SetupMarker(triggeredBy.Name, currentPlayer.ToString(), triggeredBy.PlayerColor, triggeredBy.IsGuest);
                _ballModel.CurrentBall.ShowMarker();
            }
        }
    }
}
