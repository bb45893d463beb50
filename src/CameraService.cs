/*
 * Stores a camera behaviour and a ball-landing flag in the camera model, then resets the
 * ball-watch timer to suit that behaviour, except in three challenge game types.
 */
using UnityEngine;

public class CameraService
{
    private CameraModel _cameraModel;
    private TimerModel _timerModel;
    private GameTypeModel _gameTypeModel;

    public CameraService(CameraModel cameraModel, TimerModel timerModel, GameTypeModel gameTypeModel)
    {
        _cameraModel = cameraModel;
        _timerModel = timerModel;
        _gameTypeModel = gameTypeModel;
    }
    
    public void ChangeCameraMode(CGolfCamera.CAMERA_BEHAVIOR camMode, bool isIgnoreBallLand)
    {
        _cameraModel.IgnoreBallLand = isIgnoreBallLand;
        _cameraModel.CameraBehaviour = camMode;

        // Closest to pin, bullseye and long drive keep their current timer.
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin ||
            _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye ||
            _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive)
            return;
        // The 45-degree behaviour sets the wait to 1.5, and any other mode uses the model's
        // TimeWatchBall value.
        _timerModel.KtWatchBall.OverideTimerToWaitValue(camMode == CGolfCamera.CAMERA_BEHAVIOR.CAMERA_45_DEGREES ? 1.5f : _timerModel.TimeWatchBall);
    }
}
