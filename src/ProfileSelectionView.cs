/*
 * Provides the profile picker screen. Each Show rebuilds the tiles from a template: the master
 * user first, then FriendManager's friends, with the add-user button placed after them while fewer
 * than eight exist. Clicking the current profile just goes back. A profile that LoginManager can
 * activate is switched to, and the screen closes after a short blocked pause. Any other profile
 * opens EnterPasswordView over this screen. A toggle stores in PlayerPrefs whether this screen
 * should be shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProfileSelectionView : UIScreen
{
    private const int ProfileMaxItems = 8;
    private const string ShowProfileSelectionScreen = "ShowProfileSelectionScreen";
    private const float WaitTime = 0.2f;

    [SerializeField]
    private ProfileItemView _profileItemView;

    [SerializeField]
    private EnterPasswordView _enterPasswordView;

    [SerializeField]
    private Toggle _showThisScreen;

    [SerializeField]
    private GameObject _BGGameObject;

    [SerializeField]
    private GameObject _BlurEffectGameObject;

    [SerializeField]
    private GameObject _blockPanel;

    [SerializeField]
    private Button _addUserButton;

    [SerializeField]
    private UserListView _userListView;

    [SerializeField]
    private GameObject _notLoggedErrorText;

    public bool IsSelected
    {
        // Defaults to 1 when the key is absent, so the screen counts as selected until the user
        // turns it off.
        get => PlayerPrefs.GetInt(ShowProfileSelectionScreen, 1) == 1;
        set => PlayerPrefs.SetInt(ShowProfileSelectionScreen, value ? 1 : 0);
    }

    private List<ProfileItemView> _currentProfiles = new List<ProfileItemView>();

    private void Awake()
    {
        // Reads the same key and default as IsSelected, so the toggle starts in step with it.
        _showThisScreen.isOn = PlayerPrefs.GetInt(ShowProfileSelectionScreen, 1) == 1;
        _showThisScreen.onValueChanged.AddListener(OnShowThisScreenPressed);
        _addUserButton.onClick.AddListener(OnAddUserClick);
    }

    private void OnAddUserClick()
    {
        _userListView.AddUser(this);
    }

    private void OnShowThisScreenPressed(bool value)
    {
        IsSelected = value;
    }

    public override void Show()
    {
        _notLoggedErrorText.SetActive(false);

        _BGGameObject.SetActive(true);
        _BlurEffectGameObject.SetActive(true);
        _isHidden = false;

        UpdateView();
    }

    public override void Hide()
    {
        _notLoggedErrorText.SetActive(false);

        _BGGameObject.SetActive(false);
        _BlurEffectGameObject.SetActive(false);
        _isHidden = true;
    }

    private void UpdateView()
    {
        ClearPreviousView();

        // With no current user the list stays empty, and the add-user button keeps whatever state
        // it had.
        if (LoginManager.CurrentUserData == null)
        {
            return;
        }

        AddUserProfile(LoginManager.MasterUser);

        foreach (var friend in FriendManager.FriendList)
        {
            AddUserProfile(friend);
        }
    }

    private void AddUserProfile(Data.User user)
    {
        // Hidden first, so it reappears only if another profile still fits.
        _addUserButton.gameObject.SetActive(false);
        var profileItem = _profileItemView.CloneItself();
        profileItem.Initialize(user);
        profileItem.OnClick.AddListener(() => { OnProfileClick(profileItem); });
        _currentProfiles.Add(profileItem);

        // With ProfileMaxItems at 8: after the seventh tile the count is 7, so the button moves to
        // the end and shows; after the eighth tile it stays hidden.
        if (_currentProfiles.Count < ProfileMaxItems)
        {
            _addUserButton.gameObject.transform.SetAsLastSibling();
            _addUserButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Destroys only the clones made by AddUserProfile; the template in _profileItemView is never
    /// added to this list.
    /// </summary>
    private void ClearPreviousView()
    {
        if (_currentProfiles.Count > 0)
        {
            foreach (var profile in _currentProfiles)
            {
                Destroy(profile.gameObject);
            }

            _currentProfiles.Clear();
        }
    }

    private void OnProfileClick(ProfileItemView profile)
    {
        _notLoggedErrorText.SetActive(false);
        // The profiles are compared by nickname, not by object.
        if (profile.User.NickName == LoginManager.CurrentUserData.NickName)
        {
            _onBack?.Invoke();
            return;
        }

        if (LoginManager.ActivateUser(profile.User.NickName, true))
        {
            StartCoroutine(WaitAndClose());
        }
        else
        {
            // When offline, a profile with neither Gender nor Dexterity set gets the not-logged
            // message instead of the password prompt.
            if (!LoginManager.IsInternetAvailable && profile.User.Gender == null && profile.User.Dexterity == null)
            {
                _notLoggedErrorText.SetActive(true);
                return;
            }

            _enterPasswordView.EnterPasswordFor(profile.User.NickName);
            // Passing hidePrevScreen as false keeps this screen visible under the password prompt.
            ScreenController.Instance.ShowScreen<EnterPasswordView>(hidePrevScreen: false);
        }
    }

    private IEnumerator WaitAndClose()
    {
        _blockPanel.SetActive(true);
        // A scaled-time wait, unlike the realtime wait in EnterPasswordView; the block panel stays
        // up for the whole wait.
        yield return new WaitForSeconds(WaitTime);
        _blockPanel.SetActive(false);
        ScreenController.Instance.Back();
    }

    private void OnDisable()
    {
        // Turns off the background and blur even when the screen is disabled without Hide being
        // called.
        Hide();
    }
}
