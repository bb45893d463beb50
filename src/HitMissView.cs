/*
 * Shows a hit or miss animation by making the canvas group opaque and playing the matching
 * animator state, then hides the group again five seconds later.
 */
using System.Collections;
using UnityEngine;

public class HitMissView : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private CanvasGroup _cGroup;

    public void ShowHit()
    {
        _cGroup.alpha = 1;
        _animator.Play("Hit");
        StartCoroutine(HideInTime());
    }

    public void ShowMiss()
    {
        _cGroup.alpha = 1;
        _animator.Play("Miss");
        StartCoroutine(HideInTime());
    }

    public void HideAll()
    {
        _cGroup.alpha = 0;
    }

    private IEnumerator HideInTime()
    {
        yield return new WaitForSeconds(5);
        HideAll();
    }
}
