/*
 * Shows device connection status as a colored spinner dot and a localized label, driven by the
 * state overrides from UIConnectionStatusBase. Searching and license checking show the spinner,
 * not connected shows a red label with the spinner hidden, and connected shows a grey label that
 * clears itself after five seconds. Each non-connected state first stops that pending clear so the
 * old timer cannot blank the new label.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIConnectionStatusDot : UIConnectionStatusBase
{
	public GameObject spinSprite;

	public Text connectionLabel;

	public RectTransform spinParentTransform;

	private readonly Color _darkGreyColor = new Color(0.1f, 0.1f, 0.1f, 1f);

	private readonly Color _darkRedColor = new Color(0.85490197f, 0.21176471f, 0.15294118f, 1f);

	private const string connectedLabel = "Dashboard_Connected";

	private const string disConnectedLabel = "Dashboard_NotConnected";

	private const string searchingLabel = "Dashboard_LookingConnection";

	private const string checkingLicenseLabel = "Dashboard_CheckingLisense";

	/// <summary>
	/// One cached wait object is reused by every clear timer.
	/// </summary>
	private readonly WaitForSeconds _disappearWait = new WaitForSeconds(5f);

	private Coroutine _disappearCoroutine;

	private void Start()
	{
		SetActiveSpine(active: false);
		connectionLabel.SetLocalizedText("Dashboard_NotConnected");
	}

	/// <summary>
	/// Also called by DisappearView to clear the display; it empties the label, hides the spinner
	/// and stops coroutines but does not disable the object.
	/// </summary>
	private void OnDisable()
	{
		SetActiveSpine(active: false);
		connectionLabel.text = string.Empty;
		StopAllCoroutines();
		_disappearCoroutine = null;
	}

	private void SetActiveSpine(bool active)
	{
		// The label shifts 25 units right to make room for the spinner and returns to 0 when the
		// spinner hides.
		connectionLabel.rectTransform.anchoredPosition = new Vector2(active ? 25f : 0f, 0f);
		// Rotation is reset so the spinner starts upright each time.
		spinSprite.transform.localEulerAngles = Vector3.zero;
		spinSprite.SetActive(active);
	}

	protected override void UpdateNotConnectedState()
	{
		if (_disappearCoroutine != null)
		{
			StopCoroutine(_disappearCoroutine);
		}
		SetActiveSpine(active: false);
		spinSprite.GetComponent<Image>().color = _darkRedColor;
		connectionLabel.color = _darkRedColor;
		connectionLabel.SetLocalizedText("Dashboard_NotConnected");
	}

	protected override void UpdateDiscoveringState()
	{
		if (_disappearCoroutine != null)
		{
			StopCoroutine(_disappearCoroutine);
		}
		SetActiveSpine(active: true);
		spinSprite.GetComponent<Image>().color = new Color(0.65882355f, 1f, 0.11764706f);
		connectionLabel.color = _darkGreyColor;
		connectionLabel.SetLocalizedText("Dashboard_LookingConnection");
	}

	protected override void UpdateLicenseCheckingState()
	{
		if (_disappearCoroutine != null)
		{
			StopCoroutine(_disappearCoroutine);
		}
		SetActiveSpine(active: true);
		spinSprite.GetComponent<Image>().color = Color.yellow;
		connectionLabel.color = _darkGreyColor;
		connectionLabel.SetLocalizedText("Dashboard_CheckingLisense");
	}

	protected override void UpdateConnectedState()
	{
		SetActiveSpine(active: false);
		connectionLabel.color = _darkGreyColor;
		connectionLabel.SetLocalizedText("Dashboard_Connected");
		// The handle is kept so the other states can cancel this clear.
		_disappearCoroutine = StartCoroutine(DisappearView());
	}

	private IEnumerator DisappearView()
	{
		yield return _disappearWait;
		// Clears the label and hides the spinner through OnDisable while the GameObject stays
		// active.
		OnDisable();
	}
}
