// Stand-in of the SkyPro BLE plugin (the club sensor's Bluetooth bridge, a native library not available here): a plain
// device driven by typed `sensor` lines. Once started, it reports the sensor ready or gone, and a swing at a time with
// the values it measured, which the next read answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EnginePlayer;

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
    // The sensor's characteristics that a typed swing can give, by name: club speed in m/s, angles in radians.
    private static readonly Dictionary<string, string> Characteristics = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { "clubSpeed", "79DF503E-4D36-4B26-A70B-6CDF51B50816" },
        { "attackAngle", "609A13A2-86BC-4F0D-8ED2-A152C2B73ACB" },
        { "dynamicLoft", "725E1740-FC83-11E7-8450-FEA9AA178066" },
        { "faceAngle", "019FEAD5-C5C7-45D6-BB1B-B6E009C3ADC3" },
        { "path", "E1D428D1-7BE4-4B8E-8733-A996C184B2D2" }
    };

    private static bool _started;
    private static List<BLEValue> _measured = new List<BLEValue>();

    static BLEInterface()
    {
        Player.AddCommand("sensor", Typed, "sensor ready|gone|swing TIME NAME=VALUE ...  the club sensor (once started) becomes ready, goes, or measures a swing ("
            + string.Join(", ", Characteristics.Keys) + "; m/s and radians)");
    }

    public static event Action<bool, string> OnReadyStatus;

    public static event Action<long> OnSwingDetected;

    public static void Init()
    {
        _started = true;
    }

    public static void Deinit()
    {
        _started = false;
    }

    /// <summary>
    /// Answers with the values of the last swing.
    /// </summary>
    public static void ReadValues(Action<List<BLEValue>> callback)
    {
        callback(_measured.ToList());
    }

    private static void Typed(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (!_started)
        {
            throw new InvalidOperationException("the club sensor's service is not started");
        }
        switch (words.FirstOrDefault())
        {
            case "ready":
                OnReadyStatus?.Invoke(true, "");
                break;
            case "gone":
                OnReadyStatus?.Invoke(false, "disconnected");
                break;
            case "swing" when words.Length > 1 && long.TryParse(words[1], out long time):
                _measured = words.Skip(2).Select(Measured).ToList();
                OnSwingDetected?.Invoke(time);
                break;
            default:
                throw new ArgumentException("sensor ready, sensor gone or sensor swing TIME NAME=VALUE ...");
        }
    }

    private static BLEValue Measured(string pair)
    {
        string[] parts = pair.Split('=');
        if (parts.Length != 2 || !Characteristics.TryGetValue(parts[0], out string guid)
            || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        {
            throw new ArgumentException("a swing's values are NAME=VALUE, names: " + string.Join(", ", Characteristics.Keys));
        }
        return new BLEValue { guid = guid, val = value };
    }
}
