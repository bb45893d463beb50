/*
 * Exposes the player whose turn it is, read from the shared game, game-type and turn models.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameService
{
    private GameModel _gameModel;
    private GameTypeModel _gameTypeModel;
    private ChallengesTurnModel _challengesTurnModel;

    public PLAYER CurrentChallengePlayer
    {
        get
        {
            // In the three challenge modes the turn number is 1-based, so turn 1 selects
            // Players[0]; other modes return the first player, or null when there are none.
            if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye ||
                _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin ||
                _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive)
                return _gameModel.Players[_challengesTurnModel.CurrentPlayer - 1];
            else
                return _gameModel.Players.Count > 0 ? _gameModel.Players[0] : null;
        }
    }
    
    public GameService(GameModel gameModel, GameTypeModel gameTypeModel, ChallengesTurnModel challengesTurnModel)
    {
        _gameModel = gameModel;
        _gameTypeModel = gameTypeModel;
        _challengesTurnModel = challengesTurnModel;
    }
}
