/*
 * Pops a panel in or out with chained DOTween scale tweens that overshoot to expandMultiplier.
 * With the defaults, showing grows from 0 to 1.1 over 0.42 s and settles to 1 over 0.08 s,
 * activating the listed objects at once. Hiding reverses this and deactivates them only once the
 * scale reaches zero. IsShown changes immediately, not when the tweens finish.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ShowHideExpandAnimationController : MonoBehaviour
{
	[SerializeField]
	private RectTransform _panel;

	[SerializeField]
	private List<GameObject> _objectsToActivate;

	private bool _isShown;

	public bool IsShown => _isShown;

	public void ExpandFromCentreShow(bool show, float expandMultiplier = 1.1f, float mainDuration = 0.42f, float secondaryDuration = 0.08f)
	{
		if (show)
		{
			_isShown = true;
			_panel.localScale = Vector3.zero;
			// Kills any running tween so a reversal mid-animation does not compete with it.
			_panel.DOKill();
			_panel.DOScale(Vector3.one * expandMultiplier, mainDuration).OnComplete(delegate
			{
				_panel.DOScale(Vector3.one, secondaryDuration);
			});
			_objectsToActivate.ForEach(delegate(GameObject ota)
			{
				ota.SetActive(value: true);
			});
			return;
		}
		_isShown = false;
		_panel.DOKill();
		_panel.DOScale(Vector3.one * expandMultiplier, secondaryDuration).OnComplete(delegate
		{
			_panel.DOScale(Vector3.zero, mainDuration).OnComplete(delegate
			{
				_objectsToActivate.ForEach(delegate(GameObject ota)
				{
					ota.SetActive(value: false);
				});
			});
		});
	}

	private void OnDestroy()
	{
		// Tweens are completed and then killed so none keep running on the destroyed panel.
		_panel.DOComplete();
		_panel.DOKill();
	}
}
