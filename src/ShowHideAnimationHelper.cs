/*
 * Wraps an Animator whose named bool parameter drives showing and hiding. IsShowed reads that
 * parameter back, and HideImmediately plays the named hidden state directly.
 */
using UnityEngine;

public class ShowHideAnimationHelper : MonoBehaviour
{
	[SerializeField]
	private string _showParameterName = "Show";

	[SerializeField]
	private string _hideImmediatelyAnimationName = "ProfilePanelIsHidden";

	[SerializeField]
	private Animator _animator;

	public bool IsShowed => _animator.GetBool(_showParameterName);

	public void Show(bool show)
	{
		if (!_animator.enabled)
		{
			_animator.enabled = true;
		}
		_animator.SetBool(_showParameterName, show);
	}

	public void HideImmediately()
	{
		_animator.Play(_hideImmediatelyAnimationName);
	}
}
