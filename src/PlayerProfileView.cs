using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's menu: the signed-in name, the history, clubs, about, profile and user buttons,
/// and log in or log out, whichever applies. What each button does is set by its listener.
/// </summary>
public class PlayerProfileView : UIScreen
{
    private const float FadeTime = 0.3f;

    [SerializeField]
    private Text _userNameText;

    [SerializeField]
    private Button _historyButton;

    [SerializeField]
    private Button _bagMappingButton;

    [SerializeField]
    private Button _aboutScreenButton;

    [SerializeField]
    private Button _profileSelectionButton;

    [SerializeField]
    private Button _manageUserButton;

    [SerializeField]
    private Button _logOutButton;

    [SerializeField]
    private Button _logInButton;

    public void Init(ApplicationDataManager applicationDataManager)
    {
        LoginManager.OnCurrentUserChanged += UpdateUserInfo;
        UpdateUserInfo();
    }

    public override void Show()
    {
        StopAllCoroutines();
        base.Show();
        UpdateUserInfo();
    }

    /// <summary>
    /// The panel closes once its blurred background has faded, so the blur ends after this call: the menu adds
    /// the action to run next (log in, log out) right after hiding the screens, and BlurManager runs it then.
    /// </summary>
    public override void Hide()
    {
        _isHidden = true;
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(CloseAfterFade());
        }
    }

    private IEnumerator CloseAfterFade()
    {
        yield return new WaitForSeconds(FadeTime);
        gameObject.SetActive(false);
    }

    public void SetHistoryButtonListener(Action action)
    {
        _historyButton.onClick.AddListener(() => { action(); });
    }

    public void SetBagMappingButtonListener(Action action)
    {
        _bagMappingButton.onClick.AddListener(() => { action(); });
    }

    public void SetAboutScreenButtonListener(Action action)
    {
        _aboutScreenButton.onClick.AddListener(() => { action(); });
    }

    public void SetProfileSelectionButtonListener(Action action)
    {
        _profileSelectionButton.onClick.AddListener(() => { action(); });
    }

    public void SetOnManageUserButtonListener(Action action)
    {
        _manageUserButton.onClick.AddListener(() => { action(); });
    }

    public void SetLogOutButtonListener(Action action)
    {
        _logOutButton.onClick.AddListener(() => { action(); });
    }

    public void SetLogInButtonListener(Action action)
    {
        _logInButton.onClick.AddListener(() => { action(); });
    }

    private void UpdateUserInfo()
    {
        bool loggedIn = LoginManager.IsUserLoggedIn;
        _userNameText.text = loggedIn ? LoginManager.CurrentUserData.NickName : string.Empty;
        _logOutButton.gameObject.SetActive(loggedIn);
        _logInButton.gameObject.SetActive(!loggedIn);
    }

    private void OnDestroy()
    {
        LoginManager.OnCurrentUserChanged -= UpdateUserInfo;
    }
}
