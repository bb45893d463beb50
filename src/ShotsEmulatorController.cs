using UnityEngine;

/// <summary>
/// Developer aid: in the game scene the space key hits a shot as if the launch monitor had
/// reported it (a mid-iron: 120 mph ball speed, 16 degrees launch, 7000 rpm, 160 yards carry).
/// </summary>
public static class ShotsEmulatorController
{
    private static CSimulationManager _simulationManager;

    public static void Init(CSimulationManager simulationManager)
    {
        _simulationManager = simulationManager;
        simulationManager.gameObject.AddComponent<KeyListener>();
    }

    private static TFlightData CreateShot()
    {
        return new TFlightData
        {
            totalSpeedMPH = 120f,
            clubSpeed = 87f,
            launchAngle = 16f,
            horizontalAngle = 1f,
            side = 1f,
            backSpin = 7000f,
            sideSpin = 300f,
            carry = 160f,
            offline = 4f,
            maxHeight = 30f,
            travelTime = 6f,
            descentAngle = 45f,
            attackAngle = -4f,
            dynamicLoft = 24f,
            faceAngle = 1f,
            swingPath = 0.5f,
            clubSpeedConfidence = 1f
        };
    }

    private class KeyListener : MonoBehaviour
    {
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                _simulationManager.TakeShot(CreateShot());
            }
        }
    }
}
