/*
 * Slides a panel between the local positions of two reference rects using DOTween. Showing snaps
 * it to the outside position, moves it inside and activates the listed objects at once. Hiding
 * moves it back outside and deactivates them only when the move completes. IsShown changes at the
 * start of either move.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ShowHideSlideAnimationController : MonoBehaviour
{
	[SerializeField]
	private RectTransform _panel;

	[SerializeField]
	private RectTransform _panelRolledInsideRect;

	[SerializeField]
	private RectTransform _panelRolledOutsideRect;

	[SerializeField]
	private List<GameObject> _objectsToActivate;

	private bool _isShown;

	public bool IsShown => _isShown;

	public void SlideFromRightShow(bool show, float duration = 0.5f)
	{
		if (show)
		{
			_panel.localPosition = _panelRolledOutsideRect.localPosition;
			_isShown = true;
			_panel.DOKill();
			_panel.DOLocalMove(_panelRolledInsideRect.localPosition, duration);
			_objectsToActivate.ForEach(delegate(GameObject ota)
			{
				ota.SetActive(value: true);
			});
		}
		else
		{
			_isShown = false;
			// Killing the running move means a hide started mid-show begins from the panel's
			// current position.
			_panel.DOKill();
			_panel.DOLocalMove(_panelRolledOutsideRect.localPosition, duration).OnComplete(delegate
			{
				_objectsToActivate.ForEach(delegate(GameObject ota)
				{
					ota.SetActive(value: false);
				});
			});
		}
	}

	private void OnDestroy()
	{
		_panel.DOComplete();
		_panel.DOKill();
	}
}
