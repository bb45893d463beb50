using MelriTix;
using UnityEngine;

/// <summary>
/// Developer settings for running the device library in emulation; both are set in the inspector.
/// </summary>
public class DeviceEmulatorInspector : MonoBehaviour
{
    public bool UseDeviceEmulation;
    public TELDETORBoxChargingStateType ChargingType;
}
