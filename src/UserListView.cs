/*
 * Lists the master user and friends as cloned items, keyed by user so each appears once, and hides
 * the add button at eight items. Show fills the list and subscribes to friend and server events.
 * Hide and OnDisable call Reset, which unsubscribes, closes both dialogs and destroys every item.
 * Editing toggles an edit dialog placed right below the chosen item. A deletion goes through a
 * confirmation view and then FriendManager before the item is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.UI;

public class UserListView : UIScreen
{
    [SerializeField]
    private Button _addNewUserButton;

    [SerializeField]
    private UserListItem _userListItem;

    [SerializeField]
    private EditUserDialogView _editUserDialog;

    [SerializeField]
    private AddUserDialogView _addUserDialog;

    [SerializeField]
    private DeleteUserView _deleteUserView;

    [SerializeField]
    private ScrollRect _userListScroll;

    [SerializeField]
    private GameObject _privacyPolicy;

    /// <summary>
    /// Maps each shown user to its list item. The key check in CreateUserItem makes repeated adds
    /// for the same user harmless.
    /// </summary>
    private readonly Dictionary<User, UserListItem> _userItems = new Dictionary<User, UserListItem>();

    private const int MaximumUsersInList = 8;

    private UIScreen _caller;

    private ShowHideSlideAnimationController _showHideSlideAnimationController;

    private bool _calledFromAddUser;

    public event Action<UserListItem> OnBeginEditUser;

    private void Awake()
    {
        _showHideSlideAnimationController = GetComponent<ShowHideSlideAnimationController>();
        // This subscription stays in place from Awake until OnDestroy, whatever Show and Hide do.
        // The handler added in Show also calls CreateUserItem, and the key check stops it from
        // creating a second item.
        FriendManager.OnAddFriend += FriendManager_OnAddNewFriend;
    }

    private void FriendManager_OnAddNewFriend(User user)
    {
        CreateUserItem(user);
    }

    private void Start()
    {
        UpdateAddUserButtonState();
        _addNewUserButton.onClick.AddListener(() => OnAddNewUserButtonClick());
        _editUserDialog.Init(this);
    }

    public override void Show()
    {
        _showHideSlideAnimationController.SlideFromRightShow(true);
        UpdateView();
        FriendManager.OnAddFriend += FriendManager_OnAddFriend;
        SetEnablePrivacyPolicy(WebService.IsNewServer);
        WebService.OnServerUpdated += SetEnablePrivacyPolicy;
    }

    public override void Hide()
    {
        Reset();
        // When AddUser opened the list with a caller, the profile selection screen is shown once
        // the first blur finishes.
        if (_caller != null && _calledFromAddUser)
        {
            BlurManager.AddActionOnFirstFinishBlur(() => ScreenController.Instance.ShowScreen<ProfileSelectionView>());
        }

        _calledFromAddUser = false;
    }

    /// <summary>
    /// Subscribed only between Show and Reset. Besides adding the item, it goes back from the list
    /// when AddUser set a caller.
    /// </summary>
    private void FriendManager_OnAddFriend(User user)
    {
        CreateUserItem(user);

        if (_caller != null)
        {
            ScreenController.Instance.Back();
        }
    }

    private void UpdateView()
    {
        CreateUserItem(LoginManager.MasterUser);

        foreach (var friend in FriendManager.FriendList)
        {
            CreateUserItem(friend);
        }
    }

    private void UpdateAddUserButtonState()
    {
        // Example: the master user plus seven friends make eight items, which hides the button;
        // deleting one friend shows it again.
        _addNewUserButton.gameObject.SetActive(_userItems.Count < MaximumUsersInList);
    }

    private void OnAddNewUserButtonClick(UIScreen caller = null)
    {
        _caller = caller;
        _addUserDialog.transform.SetAsLastSibling();
        _addUserDialog.ShowAddNewUser(_calledFromAddUser);
        StartCoroutine(WaitAnimationAndMoveScroll());
    }

    private IEnumerator WaitAnimationAndMoveScroll()
    {
        // Waits a quarter second of real time, unaffected by Time.timeScale, before setting the
        // scrollbar to 0.
        yield return new WaitForSecondsRealtime(0.25f);
        _userListScroll.verticalScrollbar.value = 0;
    }

    public void OnEditUser(UserListItem userItem)
    {
        // Opens the dialog when it is inactive or showing another user, and closes it otherwise.
        // OnBeginEditUser listeners receive the item on open and null on close.
        if (!_editUserDialog.gameObject.activeInHierarchy || (userItem.User != _editUserDialog.User))
        {
            // Moving the dialog to the end first takes it out of the way before the item's index
            // is read, so index + 1 places it directly after the item wherever it sat before.
            _editUserDialog.transform.SetAsLastSibling();
            _editUserDialog.transform.SetSiblingIndex(userItem.transform.GetSiblingIndex() + 1);
            _editUserDialog.ShowForUser(userItem);
            OnBeginEditUser?.Invoke(userItem);
            return;
        }

        _editUserDialog.Hide();
        OnBeginEditUser?.Invoke(null);
    }

    /// <summary>
    /// Goes back from the calling screen, opens this list and starts the add dialog, storing the
    /// caller so that Hide and the add-friend handler can return.
    /// </summary>
    public void AddUser(UIScreen caller)
    {
        _calledFromAddUser = true;
        ScreenController.Instance.Back();
        ScreenController.Instance.ShowScreen<UserListView>();
        OnAddNewUserButtonClick(caller);
    }

    private void CreateUserItem(User user)
    {
        if (_userItems.ContainsKey(user))
        {
            return;
        }

        // Each item is a clone of the template, placed under the template's own parent.
        var userListItem = Instantiate(_userListItem, _userListItem.transform.parent);
        userListItem.Init(user, this);
        _userItems.Add(user, userListItem);
        UpdateAddUserButtonState();
    }

    public void DeleteUser(User user, EditUserDialogView editUserDialogView, UserListItem item)
    {
        OnBeginEditUser?.Invoke(item);
        _deleteUserView.Initialization(user.NickName, (x) => OnAnswerDeleteUser(user, editUserDialogView, x), editUserDialogView);
    }

    private void OnAnswerDeleteUser(User user, EditUserDialogView editUserDialogView, bool value)
    {
        // A declined confirmation does nothing. On success the item's object is destroyed and the
        // dialog closed, and the dictionary entry is removed even if the object is already gone.
        // Errors are only logged.
        if (!value)
        {
            return;
        }

        FriendManager.DeleteFriend(user, () =>
        {
            if (_userItems.ContainsKey(user))
            {
                if (_userItems[user].gameObject != null)
                {
                    Destroy(_userItems[user].gameObject);
                    editUserDialogView.Hide();
                }

                _userItems.Remove(user);
                UpdateAddUserButtonState();
            }

        },
        (error) => Debug.LogError(error));
    }
    
    public void LogOutUser(User user)
    {
        OnBeginEditUser?.Invoke(null);
        LoginManager.DeleteUser(user);
    }

    private void Reset()
    {
        // Undoes what Show set up and empties the list, so the next Show rebuilds the items from
        // LoginManager and FriendManager.
        WebService.OnServerUpdated -= SetEnablePrivacyPolicy;
        FriendManager.OnAddFriend -= FriendManager_OnAddFriend;
        _editUserDialog.Hide();
        _addUserDialog.Hide();
        _showHideSlideAnimationController.SlideFromRightShow(false);
        OnBeginEditUser?.Invoke(null);
        foreach (var item in _userItems.Values)
        {
            Destroy(item.gameObject);
        }
        _userItems.Clear();
        UpdateAddUserButtonState();
    }

    private void SetEnablePrivacyPolicy(bool isNewServer)
    {
        _privacyPolicy.gameObject.SetActive(isNewServer);
    }

    private void OnDisable()
    {
        // Calling Reset here also covers the object being disabled without a call to Hide.
        Reset();
    }

    private void OnDestroy()
    {
        FriendManager.OnAddFriend -= FriendManager_OnAddNewFriend;
    }
}
