/*
 * A screen that shows progress through the session: club of clubs, swing of swings and shot of
 * shots, with a fill bar in the swing type's colour. The replay and delete buttons start hidden
 * until ShowButtons(true) is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WedgeMatrixPointInfoView : UIScreen
{
	[SerializeField]
	private Text _pointInfoLine = null;
	[SerializeField]
	private Text _swinginfoLine = null;
	[SerializeField]
	private Text _shotNumberLine = null;
	[SerializeField]
	private Image _swingTypeFill = null;

	[SerializeField]
	private Button _replayButton = null;
	[SerializeField]
	private Button _deleteButton = null;

	public void Init(Action onReplayButtonClick, Action onDeleteButtonClick)
	{
		// Listeners are added and never removed, so each further Init call adds one more handler
		// per button.
		_replayButton.onClick.AddListener(onReplayButtonClick.Invoke);
		_deleteButton.onClick.AddListener(onDeleteButtonClick.Invoke);
		ShowButtons(false);
	}

	public void ShowButtons(bool show)
	{
		_replayButton.gameObject.SetActive(show);
		_deleteButton.gameObject.SetActive(show);
	}

	public void UpdateInfo(int currentPointNumber, int maxPointsNumber, SwingTypes curSwing, int curSwingNumber, int maxSwings, int shotNumber, int maxShots, string clubName)
	{
		_pointInfoLine.SetLocalizedTextFormat("WedgeMatrix_Club3", currentPointNumber, maxPointsNumber, Club.GetLocalizedClubName(clubName));
		// The swing number is zero-based and shown plus one, while the shot number is shown as
		// passed.
		_swinginfoLine.SetLocalizedTextFormat("WedgeMatrix_SwingOf", curSwingNumber + 1, maxSwings);
		// Fill is (index + 1) / 4, the same scale the next-point popup uses.
		_swingTypeFill.fillAmount = ((int)curSwing + 1)/4.0f;
		_swingTypeFill.color = curSwing.GetSwingTypeColor();

		_shotNumberLine.SetLocalizedTextFormat("WedgeMatrix_ShotOf", shotNumber, maxShots);
	}
}
