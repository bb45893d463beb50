/// <summary>
/// Holds the chosen camera behaviour and a flag that stops WatchController from recording a
/// landing.
/// </summary>
public class CameraModel
{
    public CGolfCamera.CAMERA_BEHAVIOR CameraBehaviour { get; set; }
    public bool IgnoreBallLand { get; set; }
}
