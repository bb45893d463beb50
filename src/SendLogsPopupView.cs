/*
 * Shows a popup that uploads either the previous or the current log through
 * AppLog.SendLogsToServer. A loading overlay covers the popup during the upload and is hidden by
 * either callback; on success the popup also navigates back. Each time it is shown, a button is
 * enabled only if its log exists.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SendLogsPopupView : UIScreen
{
	[SerializeField]
	private Button previousLogBtn;

	[SerializeField]
	private Button currentLogBtn;

	[SerializeField]
	private GameObject loadingScreen;

	private void Awake()
	{
		previousLogBtn.onClick.AddListener(SendPreviousLogs);
		currentLogBtn.onClick.AddListener(SendCurrentLogs);
	}

	private void SendPreviousLogs()
	{
		SendLogs(currentLogs: false);
	}

	private void SendLogs(bool currentLogs)
	{
		loadingScreen.SetActive(value: true);
		// On success the popup closes through Back. On error only the overlay is hidden, so the
		// user can try again.
		AppLog.SendLogsToServer(currentLogs, "", OnLogsSent, OnLogsSentError);
	}

	private void OnLogsSent()
	{
		loadingScreen.SetActive(value: false);
		ScreenController.Instance.Back();
	}

	private void OnLogsSentError()
	{
		loadingScreen.SetActive(value: false);
	}

	private void SendCurrentLogs()
	{
		SendLogs(currentLogs: true);
	}

	public override void Show()
	{
		base.gameObject.SetActive(value: true);
		// Availability is checked again on every Show, so the buttons follow the current state of
		// the logs.
		previousLogBtn.interactable = AppLog.IsPreviousLogExist;
		currentLogBtn.interactable = AppLog.IsCurrentLogExist;
	}

	public override void Hide()
	{
		base.gameObject.SetActive(value: false);
	}
}
