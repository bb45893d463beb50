/*
 * Runs a timed warning window that shows a license's header and body and hides itself once a
 * countdown set in Show runs out in Update. Show, Update, Hide and the click handlers share the
 * countdown, the hidden flag and the stored validation result, which decides whether the
 * registration button is offered.
 */
using MelriTix;
using MelriTix.DalviRelSW;
using System;
using UnityEngine;

[Serializable]
public class EvaluationPeriodWindowData
{
    public EvaluationPeriodWindowUI Ui;
    public Action OnRegisterDeviceClick;
    private float _delayTime;
    private bool _isHidden;
    private STSWMMSValidationResultType _validationResult;

    /// <summary>
    /// Returns early while the window is already open or when the license lacks a header or body. A
    /// delay of zero or less keeps whatever countdown value was left.
    /// </summary>
    public void Show(MMSLicense license, float delay = 5f)
    {
        if(Ui.Root.activeSelf)
        {
            return;
        }

        if (string.IsNullOrEmpty(license.Body) || string.IsNullOrEmpty(license.Header))
        {
            return;
        }

        _isHidden = false;
        _validationResult = license.ValidationResult;
        Ui.Root.SetActive(true);
        if (delay > 0)
        {
            _delayTime = delay;
        }

        Ui.Header.text = license.Header;
        Ui.WarningText.text = license.Body;
        Ui.RegisterDeviceButton.gameObject.SetActive(license.ValidationResult == STSWMMSValidationResultType.TELDETOR_VALIDATION_DEVICE_NOT_REGISTERED_BLOCK);

        // Removing the listener before adding it keeps repeated Show calls from stacking the same
        // handler.
        Ui.RegisterDeviceButton.onClick.RemoveListener(OnRegisterDeviceButtonClicked);
        Ui.RegisterDeviceButton.onClick.AddListener(OnRegisterDeviceButtonClicked);
    }

    public void Hide()
    {
        _isHidden = true;
        Ui.Root.SetActive(false);
        _delayTime = -0.1f;
    }

    public void Update()
    {
        // With the default delay of 5 and about 0.0167 seconds per frame, the window hides after
        // roughly 300 frames. The hidden flag stops Hide from running again every frame after
        // that.
        _delayTime -= Time.deltaTime;
        if(_delayTime < 0 && _isHidden == false)
        {
            Hide();
        }
    }

    public void OnBackgroundButtonClicked()
    {
        // A blocking not-registered result can't be dismissed from the background. Only the
        // register button or the countdown closes it.
        if(_validationResult == STSWMMSValidationResultType.TELDETOR_VALIDATION_DEVICE_NOT_REGISTERED_BLOCK)
        {
            return;
        }
        Hide();
    }

    public void OnRegisterDeviceButtonClicked()
    {
        ScreenController.Instance.ShowScreen<DeviceRegistrationView>(true, ShowScreenMode.Push, "");
        Hide();
    }

}
