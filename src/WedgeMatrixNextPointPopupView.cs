/*
 * A popup between points that announces the next club and swing type, counts down, and proceeds on
 * its own when time runs out. Init fills the labels, swaps in the three button callbacks and marks
 * the screen as not closable, so it is meant to be called before Show. Any button press, or the
 * end of the timer, sets canHideScreen and invokes its callback, and OnClose returns that flag, so
 * the screen refuses to close until a choice has been made. Show restarts the countdown coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WedgeMatrixNextPointPopupView : UIScreen
{
	[SerializeField]
	private Text _numberOfPointLabel = null;
	[SerializeField]
	private Text _clubHeader = null;
	[SerializeField]
	private Text _clubNameLabel = null;
	[SerializeField]
	private Text _timerLabel = null;
	[SerializeField]
	private Image _clubImage = null;
	[SerializeField]
	private Text _swingTypeHeader = null;
	[SerializeField]
	private Text _pitchType = null;
	[SerializeField]
	private Image _swingTypeFill = null;
	[SerializeField]
	private Button _proceedButton = null;
	[SerializeField]
	private Button _redoPrevPointButton = null;
	[SerializeField]
	private Button _returnToPrevShotButton = null;

	/// <summary>
	/// Countdown length in seconds.
	/// </summary>
	private const int DefaultTimeInterval = 10;

	/// <summary>
	/// Each callback is invoked without a null check, so a null one throws when its button is
	/// pressed or the timer ends.
	/// </summary>
	public Action _onProceedCallback = null; 
	public Action _onRedoPrevCallback = null; 
	public Action _onReturnToPrevCallback = null; 

	private bool canHideScreen = true;

	public void Init(WedgeMatrixPointSetup setup, int pointNumber, int maxPoints, SwingTypes swingType, Action onProceedCallback, Action onRedoPrevCallback, Action onReturnToPrevCallback)
	{
		// The swing number shown is the enum index plus one.
		_clubHeader.SetLocalizedTextFormat("WedgeMatrix_NextSwing", pointNumber.ToString(), (int)swingType + 1);

		_numberOfPointLabel.SetLocalizedTextFormat("WedgeMatrix_Club2", pointNumber.ToString());

		_clubNameLabel.text = Club.GetLocalizedClubName(setup.ClubInfo.ClubName);
		_clubImage.sprite = Resources.Load<Sprite>("_Textures/clubs/" + Club.GetClubHighresSpriteName(setup.ClubInfo.ClubName));

		_swingTypeHeader.gameObject.SetActive(swingType != SwingTypes.Full);
		_pitchType.gameObject.SetActive(swingType == SwingTypes.OneQuarter);			
		_swingTypeHeader.text = swingType.GetSwingTypeString();
		// Fill is (index + 1) / 4, so index 1 gives 0.5.
		_swingTypeFill.fillAmount = ((int)swingType+1)/4.0f;
		_swingTypeFill.color = swingType.GetSwingTypeColor();

		// Clearing listeners first keeps repeated Init calls from stacking handlers on the
		// buttons.
		_proceedButton.onClick.RemoveAllListeners();
		_redoPrevPointButton.onClick.RemoveAllListeners();
		_returnToPrevShotButton.onClick.RemoveAllListeners();

		// Blocks OnClose until one of the three actions runs.
		canHideScreen = false;
		_onProceedCallback = onProceedCallback;
		_onRedoPrevCallback = onRedoPrevCallback;
		_onReturnToPrevCallback = onReturnToPrevCallback;

		_proceedButton.onClick.AddListener(OnProceed);
		_redoPrevPointButton.onClick.AddListener(OnRedoPrev);
		_returnToPrevShotButton.onClick.AddListener(OnReturnToPrev);

		ShowButtons(true, true, true);
	}

	public override void Show()
	{
		// Stops a countdown that is already running, so that showing the popup again restarts the
		// timer instead of running two timers.
		if (gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
		}
		gameObject.SetActive(true);
		StartCoroutine(StartTimer());
	}

	public override void Hide()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
	}

	public void ShowButtons(bool showRedoShotButton, bool showRedoPointButton, bool showProceedButton)
	{
		_returnToPrevShotButton.gameObject.SetActive(showRedoShotButton);
		_redoPrevPointButton.gameObject.SetActive(showRedoPointButton);
		_proceedButton.gameObject.SetActive(showProceedButton);
	}

	private IEnumerator StartTimer()
	{
		var timeInterval = DefaultTimeInterval;
		var startTime = Time.time;
		float timePassed = 0;
		// Uses scaled Time.time. Because of F0 rounding, 9.6 seconds left shows ":10".
		while (timePassed < timeInterval)
		{
			timePassed = Time.time - startTime;
			_timerLabel.text = string.Format(":{0:F0}", timeInterval - timePassed);
			yield return null;
		}
		// When the time is up, the popup proceeds only if it is still active in the hierarchy.
		if (gameObject.activeInHierarchy)
		{
			OnProceed();
		}
	}

	private void OnProceed()
	{
		canHideScreen = true;
		_onProceedCallback.Invoke();
	}

	private void OnRedoPrev()
	{
		canHideScreen = true;
		_onRedoPrevCallback.Invoke();
	}

	private void OnReturnToPrev()
	{
		canHideScreen = true;
		_onReturnToPrevCallback.Invoke();
	}

	/// <summary>
	/// The return value decides whether the screen may close; it is false from Init until a button
	/// or the timer fires.
	/// </summary>
	public override bool OnClose()
	{
		return canHideScreen;
	}
}
