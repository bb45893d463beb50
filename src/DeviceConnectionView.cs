using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The device connection screen; its device button's action is set by the menu.
/// </summary>
public class DeviceConnectionView : UIScreen
{
    [SerializeField]
    private Button _deviceButton;

    public void SetDeviceButtonListener(Action action)
    {
        _deviceButton.onClick.AddListener(() => { action(); });
    }
}
