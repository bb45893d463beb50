using System;
using UnityEngine;

/// <summary>
/// A short notice shown at the control that was refused; it hides itself after the given time.
/// The texts are localization keys (a text that is no key shows as it is).
/// </summary>
[Serializable]
public class UpgradeRequiredWindowData
{
    public UpgradeRequiredWindowUI Ui;
    private float _timeLeft;

    public void Show(GameObject target, string warningTextKey = "DeviceConnections_InvalidMembership", string textKey = "DeviceConnections_VisitMembershipPage", float showTime = 3f)
    {
        Ui.Origin.position = target.transform.position;
        Ui.Header.text = LocalizationManager.GetLocalizedString(warningTextKey);
        Ui.WarningText.text = LocalizationManager.GetLocalizedString(textKey);
        Ui.Root.SetActive(true);
        _timeLeft = showTime;
    }

    public void Hide()
    {
        Ui.Root.SetActive(false);
    }

    public void Update()
    {
        if (!Ui.Root.activeSelf)
        {
            return;
        }
        _timeLeft -= Time.deltaTime;
        if (_timeLeft <= 0f)
        {
            Hide();
        }
    }
}
