/*
 * Confirmation screen for deleting a user. Initialization fills the localized question with the
 * nickname, stores the answer callback and the edit dialog, and asks ScreenController to show this
 * screen. Each of the four buttons reports yes or no through the callback. Show and Hide slide the
 * panel in from the right or out again over half a second, using the
 * ShowHideSlideAnimationController on the same object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DeleteUserView : UIScreen
{
    [SerializeField] private Button _closeButton;
    [SerializeField] private Button _outsideCloseButton;
    [SerializeField] private Button _noButton;
    [SerializeField] private Button _yesButton;
    [SerializeField] private Text _deleteUserLabel;

    private Action<bool> _onAnswer;
    private ShowHideSlideAnimationController _showHideSlideAnimationController;
    private const string _deleteText = "MAccounts_YouSureDelete";
    
    private EditUserDialogView _userDialogView;

    private void Awake()
    {
        _showHideSlideAnimationController = GetComponent<ShowHideSlideAnimationController>();

        _closeButton.onClick.AddListener(() => DoAnswer(false));
        _outsideCloseButton.onClick.AddListener(() => DoAnswer(false));
        _noButton.onClick.AddListener(() => DoAnswer(false));
        _yesButton.onClick.AddListener(() => DoAnswer(true));
    }

    public void Initialization(string nickName, Action<bool> onAnswer, EditUserDialogView editUserDialogView)
    {
        _deleteUserLabel.SetLocalizedTextFormat(_deleteText, nickName);
        _userDialogView = editUserDialogView;
        _onAnswer = onAnswer;

        ScreenController.Instance.ShowScreen<DeleteUserView>();
    }

    private void DoAnswer(bool value)
    {
        // Only reports the answer; this method does not hide the screen.
        _onAnswer?.Invoke(value);
    }

    public override void Hide()
    {
        // Lets the edit dialog hide again once this confirmation is dismissed.
        if (_userDialogView != null)
        {
            _userDialogView.canHideScreen = true;
        }

        _showHideSlideAnimationController.SlideFromRightShow(false, 0.5f);
    }

    public override void Show()
    {
        _showHideSlideAnimationController.SlideFromRightShow(true, 0.5f);
    }
}
