/*
 * Provides one profile tile on the selection screen. CloneItself copies a template under the same
 * parent, and Initialize binds a user to the copy. After that, LoginManager and FriendManager
 * events keep the active label, border and colour up to date.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileItemView : MonoBehaviour
{
    [SerializeField]
    private Text _profileNameField;

    [SerializeField]
    private Button _profileButton;

    [SerializeField]
    private GameObject _activeLabel;

    [SerializeField]
    private Image _borderImage;

    [SerializeField]
    private Color _activeBorderColor;

    [SerializeField]
    private Color _notActiveBorderColor;

    [SerializeField]
    private ProfileImageView _profileImageView;

    /// <summary>
    /// Exposes the button's own event, so callers can add listeners without reaching the button.
    /// </summary>
    public UnityEngine.Events.UnityEvent OnClick => _profileButton.onClick;

    public Data.User User { get; private set; }

    private void Awake()
    {
        LoginManager.OnCurrentUserChanged += UpdateActiveLabel;
        FriendManager.OnUserChangedColor += UpdateColor;
    }

    public void Initialize(Data.User user)
    {
        User = user;
        _profileNameField.text = user.NickName;
        UpdateActiveLabel();
        UpdateColor();
    }

    /// <summary>
    /// The copy is activated explicitly, so even an inactive template produces visible tiles.
    /// </summary>
    public ProfileItemView CloneItself()
    {
        GameObject itemObject = Instantiate(gameObject, transform.parent);
        itemObject.SetActive(true);

        return itemObject.GetComponent<ProfileItemView>();
    }

    private void UpdateActiveLabel()
    {
        // A reference comparison with the current user decides both the label and the border
        // colour.
        _activeLabel.SetActive(LoginManager.CurrentUserData == User);
        _borderImage.color = (LoginManager.CurrentUserData == User) ? _activeBorderColor : _notActiveBorderColor;
    }

    private void UpdateColor()
    {
        // Events can arrive before Initialize sets User; this check skips them.
        if (User != null)
        {
            // Every user's colour is read from the master user's settings, keyed by DalviRelId.
            _profileImageView.UpdateView(LoginManager.MasterUser.Settings.GetUserColor(User.DalviRelId));
        }
    }

    private void OnDestroy()
    {
        LoginManager.OnCurrentUserChanged -= UpdateActiveLabel;
        FriendManager.OnUserChangedColor -= UpdateColor;
    }
}
