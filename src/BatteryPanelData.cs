/*
 * Drives a battery indicator panel from the connected device's reported battery state. Update
 * reads the charge percent and charging flag from SecurityWrapperService, writes them into the
 * BatteryPanelUI slider and text, colours the panel by level and shows a low-battery popup once.
 * The panel shows only while the service is connected, the license is checked and
 * SetBatteryChecking(true) was called. ShowHide decides visibility only when all of those hold.
 * This is a plain serializable class, so its owner has to call Update every frame for the timer to
 * advance.
 */
using System;
using Security;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class BatteryPanelData
{
    public BatteryPanelUI Ui;

    /// <summary>
    /// Set once the low-battery popup has been shown. It is cleared only when the level rises above
    /// 20, so a level hovering near 10 does not bring the popup back.
    /// </summary>
    private bool _isWarningShowed;
    private bool _showPanel = true;
    /// <summary>
    /// Grace period in seconds before the low-level colour and popup can appear.
    /// IncreaseWaitTimeFor adds to it, and nothing here lowers it again.
    /// </summary>
    private float _timeToCheckBattery = 5f;
    private float _waitTime;
    private bool _isBatteryChecking = false;

    private NumericDisplayStatic _numericDisplayStatic;

    public void IncreaseWaitTimeFor(float addTime)
    {
        _timeToCheckBattery += addTime;
    }

    public void SetBatteryChecking(bool enable)
    {
        _isBatteryChecking = enable;
    }

    public void Update()
    {
        if (Ui == null || SecurityWrapperService.Instance == null)
        {
            return;
        }

        if (!SecurityWrapperService.Instance.IsConnected ||
            !SecurityWrapperService.Instance.IsLicenseChecked || !_isBatteryChecking)
        {
            Ui.Root.SetActive(false);
            Ui.gameObject.SetActive(false);
            // Zeroing the timer restarts the grace period each time the panel becomes eligible
            // again, for example after a reconnect.
            _waitTime = 0f;
            return;
        }

        var batteryLevel = SecurityWrapperService.Instance.BoxBatteryPercent;

        // The slider gets a 0..1 fraction, so 55 percent becomes 0.55. The text is clamped to
        // 0..100, so 104.6 shows "100%" and 37.4 shows "37%".
        Ui.BatteryLevel.value = batteryLevel / 100f;
        Ui.BatteryPercentage.text = Math.Max(0f, Math.Min(batteryLevel, 100f)).ToString("F0") + "%";

        _waitTime += Time.deltaTime;

        // The low state applies only after the grace period. At level 8 with 3 of 5 seconds
        // elapsed, neither branch runs and the colour stays as it was.
        if(_waitTime > _timeToCheckBattery && batteryLevel <= 10f)
        {
            Ui.SetLowLevelBattery();
            if (!_isWarningShowed && !SecurityWrapperService.Instance.BatteryIsCharging)
            {
                MonoSingleton<UIData>.Singleton.MenuPopupData.Show("LOW BATTERY", "The battery in your device is critically low. It is recommended you charge your device now to prevent any loss of shot data.", 0f, false);
                _isWarningShowed = true;
            }
        }
        else if (batteryLevel > 10f)
        {
            Ui.SetGoodLevelBattery();
        }

        // Levels from 10 to 20 neither show the popup nor re-arm it.
        if(batteryLevel > 20f)
        {
            _isWarningShowed = false;
        }
        
        SetTextColor();
        
        Ui.Charging.gameObject.SetActive(SecurityWrapperService.Instance.BatteryIsCharging);

        Ui.Root.SetActive(_showPanel);
        Ui.gameObject.SetActive(_showPanel);
    }

    public void ShowHide(bool show)
    {
        _showPanel = show;
    }
    
    /// <summary>
    /// With C# precedence, lightStyle is (pause menu hidden) OR (numeric displays active) OR (club
    /// data content shown AND no instructions). onTop is the same without the pause term. Outside
    /// the DrivingRangePC scene, or with no game manager, the panel uses the dark style and default
    /// sorting.
    /// </summary>
    private void SetTextColor()
    {
        var lightStyle = false;
        var onTop = false;

        if (SceneManager.GetActiveScene().name.Equals("DrivingRangePC")
            && Controllers.CGameManager != null)
        {
            lightStyle = !Controllers.GameUIHolder.PauseMenuObj.activeInHierarchy
                         || Controllers.GameUIHolder.NumericDisplaysStatic.IsActive
                         || Controllers.GameUIHolder.ClubDataView.ContentGO.activeSelf
                         && !Controllers.GameUIHolder.ClubDataView.IsSkyProInstructionsActive;

            onTop = Controllers.GameUIHolder.NumericDisplaysStatic.IsActive
                         || Controllers.GameUIHolder.ClubDataView.ContentGO.activeSelf
                         && !Controllers.GameUIHolder.ClubDataView.IsSkyProInstructionsActive;
        }
        
        if (lightStyle)
        {
            Ui.SetLightStyle();
        }
        else
        {
            Ui.SetDarkStyle();
        }

        Ui.MakeOnTop(onTop);
    }

}
