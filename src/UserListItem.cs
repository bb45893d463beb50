using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row in the user list, showing a user's name, colour, master and active markers, and edit state.
/// </summary>
public class UserListItem : MonoBehaviour
{
    [SerializeField]
    private Button _editButton;

    [SerializeField]
    private ProfileImageView _profileImageView;

    [SerializeField]
    private Text _userName;

    [SerializeField]
    private GameObject _isMasterAccount;

    [SerializeField]
    private GameObject _isActiveUser;

    [SerializeField]
    private GameObject _beginEditObject;

    [SerializeField]
    private GameObject _endEditObject;

    private UserListView _friendListView;

    public Data.User User { get; private set; }

    private void Awake()
    {
        LoginManager.OnCurrentUserChanged += OnCurrentUserChanged;
        FriendManager.OnUserChangedColor += UpdateColor;
        LoginManager.OnUpdateNickName += LoginManager_OnUpdateNickName;
    }

    private void LoginManager_OnUpdateNickName()
    {
        // Any nickname update refreshes every row from its own User, not only the renamed one.
        _userName.text = User.NickName.ToUpper();
    }

    private void Start()
    {
        _editButton.onClick.AddListener(OnEditClick);
    }

    public void Init(Data.User user, UserListView friendListView)
    {
        // Set before activation, so OnEnable on the first Init subscribes to OnBeginEditUser.
        _friendListView = friendListView;
        gameObject.SetActive(true);
        User = user;
        _userName.text = User.NickName.ToUpper();
        _isMasterAccount.SetActive(user == LoginManager.MasterUser);
        OnCurrentUserChanged();
        UpdateColor();
    }

    private void UpdateColor()
    {
        if (User != null)
        {
            _profileImageView.UpdateView(LoginManager.MasterUser.Settings.GetUserColor(User.DalviRelId));
        }
    }

    private void _friendListView_OnBeginEditUser(UserListItem item)
    {
        BeginEdit(item == this);
    }

    public void SetAsActive(bool active)
    {
        _isActiveUser.SetActive(active);
    }

    private void OnEditClick()
    {
        _friendListView.OnEditUser(this);
    }

    /// <summary>
    /// true shows the end-edit object and hides the begin-edit one. false does the reverse.
    /// </summary>
    public void BeginEdit(bool value)
    {
        _beginEditObject.SetActive(!value);
        _endEditObject.SetActive(value);
    }

    private void OnCurrentUserChanged()
    {
        SetAsActive(User == LoginManager.CurrentUserData);
    }

    /// <summary>
    /// The list event is tied to enable and disable so hidden rows do not react to edit selection.
    /// </summary>
    private void OnEnable()
    {
        if (_friendListView != null)
        {
            _friendListView.OnBeginEditUser += _friendListView_OnBeginEditUser;
        }
    }

    private void OnDisable()
    {
        if (_friendListView != null)
        {
            _friendListView.OnBeginEditUser -= _friendListView_OnBeginEditUser;
        }
    }

    private void OnDestroy()
    {
        LoginManager.OnCurrentUserChanged -= OnCurrentUserChanged;
        FriendManager.OnUserChangedColor -= UpdateColor;
        LoginManager.OnUpdateNickName -= LoginManager_OnUpdateNickName;
    }
}
