using Security;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers the connected device to the signed-in account. Success closes the screen; an error
/// stays on it as a message.
/// </summary>
public class DeviceRegistrationView : UIScreen
{
    [SerializeField]
    private Text _esnText;

    [SerializeField]
    private Text _messageText;

    [SerializeField]
    private Button _registerButton;

    private void Awake()
    {
        _registerButton.onClick.AddListener(RegisterDevice);
    }

    public override void Show()
    {
        base.Show();
        _esnText.text = SecurityWrapperService.Instance.ESN;
        _messageText.text = string.Empty;
    }

    private void RegisterDevice()
    {
        _registerButton.interactable = false;
        DeviceRegistration.RegisterDalvirel(SecurityWrapperService.Instance.ESN,
            () =>
            {
                _registerButton.interactable = true;
                ScreenController.Instance.Back();
            },
            error =>
            {
                _registerButton.interactable = true;
                _messageText.text = error;
            });
    }
}
