using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraZoomTool : MonoBehaviour {
    [SerializeField] float _defaultFieldOfView = 67;
    [SerializeField] float _minFieldOfView = 15;
    [SerializeField] float _maxZoomDistance;
    [SerializeField] AnimationCurve _zoomCurve;

    Camera _camera;

    void Start() {
        _camera = GetComponent<Camera>();
        _minFieldOfView = Mathf.Clamp(_minFieldOfView, 0, _defaultFieldOfView);
    }

    public void SetTargetDistance(float distance) {
        // Distances past the maximum clamp to 1. For example, 5 against a maximum of 10 gives 0.5.
        var t = Mathf.Clamp(distance / _maxZoomDistance, 0, 1);
        t = _zoomCurve.Evaluate(t);
        // With t at 0.5, a default of 67 and a minimum of 15, this gives 67 − 52 × 0.5 = 41.
        var fieldOfView = _defaultFieldOfView - ((_defaultFieldOfView - _minFieldOfView) * t);
        _camera.fieldOfView = fieldOfView;
    }

    public void Reset() {
        _camera.fieldOfView = _defaultFieldOfView;
    }
}
