/*
 * Static bridge between BLEInterface and the game for the sensor's swing data. StartService
 * initializes BLEInterface and subscribes to its ready and swing callbacks. A swing with a newer
 * time starts a read of all values, and BleValuesReadHandler logs them and maps some into a
 * SkyProClubData. The status flags are static and shared, and every event to listeners is queued
 * through UnityMainThreadDispatcher so the handlers run on the main thread.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkyProBLEManager
{
    /// <summary>
    /// Each read value's guid is upper-cased before the switch, so these identifiers must stay
    /// upper-case to match.
    /// </summary>
    private const string ClubheadSpeed = "79DF503E-4D36-4B26-A70B-6CDF51B50816";
    private const string HandSpeed = "218F9D45-0750-4FD4-84AD-1E0AB728F374";
    private const string SwingTempo = "E6FCE1AE-6EF3-40E6-B397-0FB654A8E7ED";
    private const string TimeToImpact = "88942203-949E-41EA-BE8B-483B1BF2FFE4";
    private const string ShaftLeanAddress = "9D3A3EE1-5846-4F23-B659-BD641D9D23B0";
    private const string ShaftLeanImpact = "8D65C1B0-9FD1-4937-A606-F7B890293A75";
    private const string ShaftAngleAddress = "BB220E48-5CFE-476D-878E-E0B002ED69F2";
    private const string ShaftAngleImpact = "229C6F32-E897-479A-8DF4-52EF9B9F0AE9";
    private const string BackwingLength = "34A2D576-AD54-4AFC-9D19-2D1B7592E6CB";
    private const string FaceAngleTop = "39E223AF-F327-4BB8-91EB-A6C310F7ABA0";
    private const string ShaftDirectionTop = "F29EB446-712B-4299-9A26-479FF44DB948";
    private const string FaceAngleHalfBack = "C8647978-EEC5-4947-AE43-5B6E1BFBFEC0";
    private const string FaceAngleHalfDown = "B2697CA0-8F8A-4320-A19E-03922E437B74";
    private const string InsidePlaneAngleHalfBack = "5C3D96B2-30EE-4E71-B044-42465E7D63CD";
    private const string InsidePlaneAngleHalfDown = "DD7D76CC-EE59-413E-8A92-54E2AA21D206";
    private const string FaceAngleImpact = "019FEAD5-C5C7-45D6-BB1B-B6E009C3ADC3";
    private const string AttackAngleImpact = "609A13A2-86BC-4F0D-8ED2-A152C2B73ACB";
    private const string PathDirectionImpact = "E1D428D1-7BE4-4B8E-8733-A996C184B2D2";
    private const string DynamicLoftImpact = "725E1740-FC83-11E7-8450-FEA9AA178066";
    private const string GlobalIdMS = "23E8619C-4FCC-48D1-AB0C-BE108F234751";
    private const string GlobalIdLS = "C4476C7F-0110-4F15-B302-972BBB027AB2";
    
    public static event Action<bool> OnStatusChanged;
    public static event Action OnSwingStarted;
    public static event Action<SkyProClubData> OnSkyProDataReady;

    /// <summary>
    /// True from the start of a new swing read until its values are handled. It is also cleared on
    /// a repeated swing time, on losing readiness and on stop.
    /// </summary>
    public static bool IsReadInProgress { get; private set; }
    public static bool IsReady { get; private set; }
    public static bool IsRunning { get; private set; }

    /// <summary>
    /// Time of the last swing whose values were read. Swings at or before it are skipped, and it
    /// resets to 0 when readiness is lost.
    /// </summary>
    private static long _lastSwingTime;

    static SkyProBLEManager()
    {
        IsReadInProgress = false;
    }

    //SkyPro service
    public static void StartService()
    {
        // If Init throws, the catch only logs, so no handlers are subscribed and IsRunning keeps
        // its previous value.
        try
        {
            BLEInterface.Init();
            BLEInterface.OnReadyStatus += OnReadyStatusChanged;
            BLEInterface.OnSwingDetected += OnSwingDetected;
            IsRunning = true;
            AppLog.Log("SkyPro Service Started");
        }
        catch (Exception)
        {
            AppLog.LogError("SkyPro service was not inited!");
        }
    }

    public static void StopService()
    {
        try
        {
            // If Deinit throws, the rest of this block is skipped and the exception is swallowed.
            BLEInterface.Deinit();
            BLEInterface.OnReadyStatus -= OnReadyStatusChanged;
            BLEInterface.OnSwingDetected -= OnSwingDetected;
            IsRunning = false;
            IsReady = false;
            IsReadInProgress = false;
            // Listeners are told false on stop whatever the previous status was.
            if (OnStatusChanged != null)
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() => OnStatusChanged(false));
            }
            AppLog.Log("SkyPro Service Stopped");
        }
        catch
        {
        }
    }

    private static void OnSwingDetected(long time)
    {
        AppLog.Log("SkyPro Swing detected. Time: " + time);

        // The flag is set before the swing event is queued, so listeners see a read in progress.
        IsReadInProgress = true;
        if (OnSwingStarted != null)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(OnSwingStarted);
        }
        // Only newer timestamps start a read: after 1000, a second swing at 1000 is dropped and
        // the flag cleared, while 1005 starts a read.
        if (time > _lastSwingTime)
        {
            _lastSwingTime = time;
            AppLog.Log("SkyPro Read Values:");
            BLEInterface.ReadValues(BleValuesReadHandler);
        }
        else
        {
            IsReadInProgress = false;
        }
    }

    private static void OnReadyStatusChanged(bool result, string error)
    {
        AppLog.Log("SkyPro Ready status: " + result + ", error = " + error);

        // The status event fires only on a real change, so two true reports in a row notify once.
        var isDifferentStatus = result != IsReady;
        IsReady = result;

        if (isDifferentStatus && OnStatusChanged != null)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() => OnStatusChanged(result));
        }

        // Clearing the timestamp lets the first swing after readiness returns be read whatever its
        // time.
        if (!result)
        {
            _lastSwingTime = 0;
            IsReadInProgress = false;
        }
    }

    private static void BleValuesReadHandler(List<BLEValue> values)
    {
        var sb = new System.Text.StringBuilder("SKYPRO VALUES: [");
        var raw = new System.Text.StringBuilder("RAW SKYPRO VALUES: [");
        // Fields not present in the received values stay at their default of zero.
        SkyProClubData clubData = default;

        for (int i = 0; i < values.Count; i++)
        {
            raw.AppendFormat("{0} : {1}", values[i].guid, values[i].val);


            switch (values[i].guid.ToUpper())
            {
                case AttackAngleImpact:
                    // Angles arrive in radians and are stored in degrees, so 0.1 gives about 5.73.
                    clubData.AngleOfAttack = values[i].val * Mathf.Rad2Deg;
                    sb.Append("AngleOfAttack = " + values[i].val.ToString("F2"));
                    break;
                case ClubheadSpeed:
                    // 2.2369 is the factor from meters per second to miles per hour, so 40 becomes
                    // about 89.48.
                    clubData.ClubSpeed = values[i].val * 2.2369f;
                    sb.Append("ClubheadSpeed = " + values[i].val.ToString("F2"));
                    break;
                case DynamicLoftImpact: 
                    clubData.DynamicLoft = values[i].val * Mathf.Rad2Deg;
                    sb.Append("DynamicLoftImpact = " + values[i].val.ToString("F2"));
                    break;            
                // These values are only logged, unconverted; an unmatched guid appears only in the
                // raw log.
                case HandSpeed:
                    sb.Append("HandSpeed = " + values[i].val.ToString("F2"));
                    break;              
                case SwingTempo: 
                    sb.Append("SwingTempo = " + values[i].val.ToString("F2"));
                    break;             
                case TimeToImpact:
                    sb.Append("TimeToImpact = " + values[i].val.ToString("F2"));
                    break;         
                case ShaftLeanAddress: 
                    sb.Append("ShaftLeanAddress = " + values[i].val.ToString("F2"));
                    break;           
                case ShaftLeanImpact:
                    sb.Append("ShaftLeanImpact = " + values[i].val.ToString("F2"));
                    break;           
                case ShaftAngleAddress:
                    sb.Append("ShaftAngleAddress = " + values[i].val.ToString("F2"));
                    break;            
                case ShaftAngleImpact: 
                    sb.Append("ShaftAngleImpact = " + values[i].val.ToString("F2"));
                    break;          
                case BackwingLength:
                    sb.Append("BackwingLength = " + values[i].val.ToString("F2"));
                    break;                 
                case FaceAngleTop: 
                    sb.Append("FaceAngleTop = " + values[i].val.ToString("F2"));
                    break;                  
                case ShaftDirectionTop:
                    sb.Append("ShaftDirectionTop = " + values[i].val.ToString("F2"));
                    break;          
                case FaceAngleHalfBack:
                    sb.Append("FaceAngleHalfBack = " + values[i].val.ToString("F2"));
                    break;           
                case FaceAngleHalfDown: 
                    sb.Append("FaceAngleHalfDown = " + values[i].val.ToString("F2"));
                    break;            
                case InsidePlaneAngleHalfBack: 
                    sb.Append("InsidePlaneAngleHalfBack = " + values[i].val.ToString("F2"));
                    break;     
                case InsidePlaneAngleHalfDown:
                    sb.Append("InsidePlaneAngleHalfDown = " + values[i].val.ToString("F2"));
                    break; 
                case FaceAngleImpact: 
                    sb.Append("FaceAngleImpact = " + values[i].val.ToString("F2"));
                    break;
                case PathDirectionImpact: 
                    sb.Append("PathDirectionImpact = " + values[i].val.ToString("F2"));
                    break;
            }

            // A separator goes between entries but not after the last one, and an empty list logs
            // just the brackets.
            if (i != values.Count - 1)
            {
                sb.Append(", ");
                raw.Append(", ");
            }
        }
        sb.Append("]");
        raw.Append("]");
        AppLog.Log(raw.ToString());
        AppLog.Log(sb.ToString());

        // The flag is cleared before the data event is queued, so listeners see the read as
        // finished.
        IsReadInProgress = false;
        if (OnSkyProDataReady != null)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() => OnSkyProDataReady(clubData));
        }
    }
}
