using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the user to confirm; confirming runs the action and closes the popup, the back buttons
/// close it without running it.
/// </summary>
public class ConfirmPopup : UIScreen
{
    [SerializeField]
    private Text _messageText;

    [SerializeField]
    private Button _confirmButton;

    private Action _onConfirm;

    private void Awake()
    {
        _confirmButton.onClick.AddListener(OnConfirmClick);
    }

    public void Init(string message, Action onConfirm)
    {
        _messageText.text = message;
        _onConfirm = onConfirm;
    }

    private void OnConfirmClick()
    {
        _onConfirm?.Invoke();
        ScreenController.Instance.Back();
    }
}
