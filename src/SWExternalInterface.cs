/*
 * Implements ISWExternalInterface by forwarding each member to an app-wide source. Versions come
 * from SoftwareVersion and the server URL from WebService. Emulator settings come from the
 * DeviceEmulatorInspector singleton and popups from UIData panels.
 */
using MelriTix;
using MelriTix.Interfaces;
using MelriTix.DalviRelSW;
using UnityEngine.SceneManagement;

public class SWExternalInterface : ISWExternalInterface
{
	public string AppVersion {get { return SoftwareVersion.Version; }}
	public string AppShortVersion {get { return SoftwareVersion.ShortVersion; }}

	public TELDETORServerUrlMode ServerUrl	{ get { return WebService.ServerUrl; } }
	/// <summary>
	/// Read whether or not UseDeviceEmulation is on; callers should check IsEmulatorEnabled first.
	/// </summary>
	public TELDETORBoxChargingStateType OverridedChargingType { get { return MonoSingleton<DeviceEmulatorInspector>.Singleton.ChargingType; } }

	public bool IsCorrectSceneForUpdateMMS(Scene scene)
	{
		// Exact, case-sensitive match on the scene name only.
		return scene.name.Equals("MainNew");
	}

	public bool IsEmulatorEnabled()
	{
		return MonoSingleton<DeviceEmulatorInspector>.Singleton.UseDeviceEmulation;
	}

	public void SetBatteryChecking(bool enable) {
		MonoSingleton<UIData>.Singleton.BatteryPanelData.SetBatteryChecking(enable);
	}
	public void ShowEvaluationPeriodMessage(MMSLicense license)
	{
		MonoSingleton<UIData>.Singleton.EvaluationPeriodWindowData.Show(license, 5f);
	}
	public void ShowMessage(string header, string content, float showButtonsDelay = 0, bool autoHide = false)
	{
		// Optional arguments pass through unchanged, so defaults are zero delay and no auto-hide.
		MonoSingleton<UIData>.Singleton.MenuPopupData.Show(header, content, showButtonsDelay, autoHide);
	}
	public void SetMMSData()
	{
		MembershipManager.SetMMSData();
	}
}
