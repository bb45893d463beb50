/*
 * Shows device connection status as a pill whose text is a localized key and whose fill animates
 * to a state color from UIConnectionStatusBase along the serialized curve. Discovering and not
 * connected both animate to the not-connected color and differ only in their text. When connected,
 * the text names the link type reported by the security wrapper service.
 */
using Security;
using UnityEngine;
using UnityEngine.UI;

public class UIConnectionStatusPill : UIConnectionStatusBase
{
	private const string DirectMode = "Dashboard_DirectMode";

	private const string NetworkMode = "Dashboard_NetworkMode";

	private const string UsbMode = "Dashboard_USBMode";

	/// <summary>
	/// The fallback key for unrecognised link types is the generic connected label.
	/// </summary>
	private const string UnknownMode = "Dashboard_Connected";

	private const string NotConnectedLabel = "Dashboard_NotConnected";

	private const string DiscoveringLabel = "Dashboard_Discovering";

	private const string LicenseCheckLabel = "Dashboard_PleaseWait";

	[SerializeField]
	private Image _pillBackground;

	[SerializeField]
	private Text _connStatusText;

	[SerializeField]
	private AnimationCurve _fillCurve;

	[SerializeField]
	private TwoSidesFillImage _fillImage;

	protected override void UpdateDiscoveringState()
	{
		_connStatusText.SetLocalizedText("Dashboard_Discovering");
		_fillImage.PlayFillAnimation(notConnectedColor, _fillCurve);
	}

	protected override void UpdateConnectedState()
	{
		_connStatusText.SetLocalizedText(GetConnectionType());
		_fillImage.PlayFillAnimation(connectedColor, _fillCurve);
	}

	protected override void UpdateLicenseCheckingState()
	{
		_connStatusText.SetLocalizedText("Dashboard_PleaseWait");
		_fillImage.PlayFillAnimation(licenseCheckingColor, _fillCurve);
	}

	protected override void UpdateNotConnectedState()
	{
		_connStatusText.SetLocalizedText("Dashboard_NotConnected");
		_fillImage.PlayFillAnimation(notConnectedColor, _fillCurve);
	}

	private string GetConnectionType()
	{
		// Direct, network and USB modes each map to their own key, and any other value falls back
		// to the generic connected key.
		return SecurityWrapperService.Instance.ConnectionType switch
		{
			MelriTix.TELDETORBoxConnectionType.TELDETOR_BOX_CONNECTION_DIRECT_MODE => "Dashboard_DirectMode", 
			MelriTix.TELDETORBoxConnectionType.TELDETOR_BOX_CONNECTION_NETWORK_MODE => "Dashboard_NetworkMode", 
			MelriTix.TELDETORBoxConnectionType.TELDETOR_BOX_CONNECTION_USB_MODE => "Dashboard_USBMode", 
			_ => "Dashboard_Connected", 
		};
	}
}
