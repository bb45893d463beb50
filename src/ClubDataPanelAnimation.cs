/*
 * Slides a panel vertically and fades it by sampling two animation curves over time, optionally
 * after a delay. Stopping snaps the panel back to the curves' values at time zero.
 */
using System.Collections;
using UnityEngine;

public class ClubDataPanelAnimation : MonoBehaviour
{
	[SerializeField] private AnimationCurve _moveCurve;
	[SerializeField] private AnimationCurve _alphaCurve;
	[SerializeField] private CanvasGroup _canvasGroup;

	private Coroutine _animCoroutine;

	public void StartAnimation(float delay = 0)
	{
		_animCoroutine = StartCoroutine(StartAnimationProcess(delay));
	}

	public void StopAnimation()
	{
		if (_animCoroutine != null)
		{
			StopCoroutine(_animCoroutine);
		}

		ResetToDefaultState();
	}

	private void ResetToDefaultState()
	{
		AnimateFrame(0);
	}

	private IEnumerator StartAnimationProcess(float delay)
	{
		yield return new WaitForSeconds(delay);

		// The duration is the time of the move curve's last key. The alpha curve is sampled at the
		// same times, so any alpha keys past that point are never reached.
		var animTime = _moveCurve.keys[_moveCurve.length - 1].time;
		var time = 0f;
		while (time < animTime)
		{
			time += Time.deltaTime;
			AnimateFrame(time);
			yield return null;
		}

		// The loop can overshoot by one frame's delta, so the final pose is set at exactly
		// animTime.
		AnimateFrame(animTime);

		_animCoroutine = null;
	}

	private void AnimateFrame(float time)
	{
		var yPos = _moveCurve.Evaluate(time);
		transform.localPosition = new Vector3(transform.localPosition.x, yPos, transform.localPosition.z);

		var alpha = _alphaCurve.Evaluate(time);
		_canvasGroup.alpha = alpha;
	}
}
