// Stand-in of the SkyPro BLE plugin (the club sensor's Bluetooth bridge, a native library not available here): it never finds a sensor, so it reports no ready status and no swing.
using System;
using System.Collections.Generic;

/// <summary>
/// One characteristic read from the sensor: its GUID and value.
/// </summary>
public class BLEValue
{
    public string guid;
    public float val;
}

public static class BLEInterface
{
    /// <summary>
    /// Never raised: there is no sensor to become ready.
    /// </summary>
    public static event Action<bool, string> OnReadyStatus
    {
        add { }
        remove { }
    }

    /// <summary>
    /// Never raised: there is no sensor to detect a swing.
    /// </summary>
    public static event Action<long> OnSwingDetected
    {
        add { }
        remove { }
    }

    public static void Init()
    {
    }

    public static void Deinit()
    {
    }

    /// <summary>
    /// Without a sensor there is nothing to read, so the callback gets an empty list.
    /// </summary>
    public static void ReadValues(Action<List<BLEValue>> callback)
    {
        callback(new List<BLEValue>());
    }
}
