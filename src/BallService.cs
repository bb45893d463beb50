/*
 * Keeps the model's list of previous balls and maps a 3D ball position to a scaled 2D point.
 */
using UnityEngine;

public class BallService
{
    private BallModel _ballModel;
    private GameModel _gameModel;

    public BallService(BallModel ballModel, GameModel gameModel)
    {
        _ballModel = ballModel;
        _gameModel = gameModel;
    }

    public void AddCurrentBallToPrevBalls()
    {
        // Replays leave the list unchanged, and the Contains check stops a ball from being added
        // twice.
        if (_gameModel.IsReplay) return;
        if (_ballModel.CurrentBall != null && !_ballModel.PreviousBalls.Contains(_ballModel.CurrentBall))
            _ballModel.PreviousBalls.Add(_ballModel.CurrentBall);
    }
    
    public void RemovePrevBall(CBall ball)
    {
        if (ball == null) return;
        if (_ballModel.PreviousBalls.Contains(ball)) _ballModel.PreviousBalls.Remove(ball);
    }

    public Vector2 GetRelativeBallPos(Vector3 ballPos)
    {
        // The x and z values become x and y, each multiplied by 1.09361.
        float x = ballPos.x * 1.09361f;
        float y = ballPos.z * 1.09361f;
        return new Vector2(x, y);
    }
}
