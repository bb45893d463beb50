/*
 * Supplies fixed answers for the software interface: version 0.0.0, the beta testing server, a
 * charging battery state, no emulator, and every scene accepted for updates; the setters do
 * nothing and messages go only to the Unity console.
 */
using MelriTix;
using MelriTix.Interfaces;
using MelriTix.DalviRelSW;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DefaultSWExternalInterface : ISWExternalInterface
{
    public string AppVersion { get { return "0.0.0"; } }
    public string AppShortVersion { get { return "0.0"; } }
    public TELDETORServerUrlMode ServerUrl { get { return TELDETORServerUrlMode.TELDETOR_SERVER_URL_BETA_TESTING; } }
    public TELDETORBoxChargingStateType OverridedChargingType { get { return TELDETORBoxChargingStateType.TELDETOR_BATT_CHARGING; } }    

    public bool IsCorrectSceneForUpdateMMS(Scene scene)
    {
        return true;
    }

    public bool IsEmulatorEnabled()
    {
        return false;
    }

    public void SetBatteryChecking(bool enable)
    {
        //nothing
    }

    public void SetMMSData()
    {
        //nothing
    }

    /// <summary>
    /// Shows evaluation period message 
    /// </summary>
    /// <param name="license">MMSLicense</param>
    public void ShowEvaluationPeriodMessage(MMSLicense license)
    {
        // A license missing its header or body is skipped, so only complete messages get logged.
        if (string.IsNullOrEmpty(license.Body) || string.IsNullOrEmpty(license.Header))
            return;

        Debug.Log($"MMS LICENSE: Result - {license.ValidationResult}, Header - {license.Header}, Body - {license.Body}");
       
    }

    public void ShowMessage(string header, string content, float showButtonsDelay = 0f, bool autoHide = false)
    {
        Debug.Log($"SW MESSAGE: Header ({header}), Content({content})");
    }   
}
