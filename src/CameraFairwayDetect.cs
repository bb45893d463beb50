using System;
using UnityEngine;

/// <summary>
/// Tells whether a spot on the range lies on the range's ground (the driving range environment)
/// by looking straight down on it from above.
/// </summary>
public class CameraFairwayDetect : MonoBehaviour
{
    private const float LookDownHeight = 50f;

    public void Detect(Vector3 position, Action<bool> callback)
    {
        var ray = new Ray(new Vector3(position.x, LookDownHeight, position.z), Vector3.down);
        callback(Physics.Raycast(ray, out _, LookDownHeight * 2f, LayerMask.GetMask("Driving Range Environment")));
    }
}
