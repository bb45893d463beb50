/*
 * Shows the device's connection state with an animator state, a colored circular fill and an icon
 * color, one mapping for each of the four states the base class reports.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIConnectionStatusDevice : UIConnectionStatusBase
{
    [SerializeField]
    private Image _deviceBackground;
    [SerializeField]
    private Image _deviceIcon;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private AnimationCurve _fillCurve;
    [SerializeField]
    private CircularFillImage _circularFill;

    private string NormalState = "Normal";
    /// <summary>
    /// Only the discovering state plays this animation. Every other state returns to Normal.
    /// </summary>
    private string DiscoveringState = "Discovering";

    protected override void UpdateDiscoveringState()
    {
        _animator.Play(DiscoveringState);

        _circularFill.PlayFillAnimation(notConnectedColor, _fillCurve);
        // The icon is black while discovering or not connected, and white when connected or
        // checking the license.
        _deviceIcon.color = Color.black;
    }

    protected override void UpdateConnectedState()
    {
        _animator.Play(NormalState);

        _circularFill.PlayFillAnimation(connectedColor, _fillCurve);
        _deviceIcon.color = Color.white;
    }

    protected override void UpdateLicenseCheckingState()
    {
        _animator.Play(NormalState);

        _circularFill.PlayFillAnimation(licenseCheckingColor, _fillCurve);
        _deviceIcon.color = Color.white;
    }

    protected override void UpdateNotConnectedState()
    {
        _animator.Play(NormalState);

        _circularFill.PlayFillAnimation(notConnectedColor, _fillCurve);
        _deviceIcon.color = Color.black;
    }
}
