using Security;
using UnityEngine;

/// <summary>
/// Follows the security wrapper's device state and calls the matching Update*State when it
/// changes: not connected (no wrapper), discovering (looking for the device), license checking
/// (connected, license not confirmed) or connected.
/// </summary>
public abstract class UIConnectionStatusBase : MonoBehaviour
{
    private enum ConnectionState
    {
        None,
        NotConnected,
        Discovering,
        LicenseChecking,
        Connected
    }

    [SerializeField]
    protected Color notConnectedColor;

    [SerializeField]
    protected Color connectedColor;

    [SerializeField]
    protected Color licenseCheckingColor;

    private ConnectionState _state;

    /// <summary>
    /// Forgets the shown state, so the next Update shows the current one again.
    /// </summary>
    protected virtual void OnEnable()
    {
        _state = ConnectionState.None;
    }

    protected virtual void Update()
    {
        var state = GetState();
        if (state == _state)
        {
            return;
        }
        _state = state;

        switch (state)
        {
            case ConnectionState.NotConnected:
                UpdateNotConnectedState();
                break;
            case ConnectionState.Discovering:
                UpdateDiscoveringState();
                break;
            case ConnectionState.LicenseChecking:
                UpdateLicenseCheckingState();
                break;
            case ConnectionState.Connected:
                UpdateConnectedState();
                break;
        }
    }

    private static ConnectionState GetState()
    {
        var service = SecurityWrapperService.Instance;
        if (service == null)
        {
            return ConnectionState.NotConnected;
        }
        if (!service.IsConnected)
        {
            return ConnectionState.Discovering;
        }
        return service.IsLicenseChecked ? ConnectionState.Connected : ConnectionState.LicenseChecking;
    }

    protected virtual void UpdateDiscoveringState()
    {
    }

    protected virtual void UpdateConnectedState()
    {
    }

    protected virtual void UpdateLicenseCheckingState()
    {
    }

    protected virtual void UpdateNotConnectedState()
    {
    }
}
