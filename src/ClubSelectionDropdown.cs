/*
 * Turns a button into a club picker that opens the shared club selection panel and shows the
 * chosen club's icon and shortened name. A click first gives the panel the game type model and
 * this dropdown's OnClubSelected callback, then pushes the panel as a screen, so Init must run
 * before any click. Every instance subscribes to the static OnValueChanged in Start, so any
 * dropdown taking a new club hides the error marker on all of them. With BlockClubSelection set,
 * the panel re-enables the previously chosen club's button and disables the new one's.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClubSelectionDropdown : MonoBehaviour
{
	[SerializeField]
	private int _maxClubNameLength = 18;

	[SerializeField]
	private Color _clubSelectedBGColor;

	[SerializeField]
	private Color _clubUnselectedBGColor;

	[SerializeField]
	private Color _clubSelectedTextColor;

	[SerializeField]
	private Color _clubUnselectedTextColor;

	[SerializeField]
	private Image _clubSelectedIcon;

	[SerializeField]
	private Image _bgImage;

	[SerializeField]
	private Text _clubName;

	[SerializeField]
	private GameObject _error;

	[SerializeField]
	private ClubSelectionPanel _clubSelectionPanel;

	/// <summary>
	/// Static, so one invoke reaches every dropdown that has run Start.
	/// </summary>
	private static System.Action OnValueChanged;

	private GameTypeModel _gameTypeModel;

	public ClubInfo ClubInfo { get; private set; }

	public bool BlockClubSelection;

	public void Init(GameTypeModel gameTypeModel)
	{
		_gameTypeModel = gameTypeModel;
	}

	private void Start()
	{
		OnValueChanged += delegate
		{
			ShowError(show: false);
		};
		GetComponent<Button>().onClick.AddListener(OnDropdownClick);
	}

	public void OnDropdownClick()
	{
		_clubSelectionPanel.Init(_gameTypeModel);
		_clubSelectionPanel.OnClubSelected = OnClubSelected;
		// The field takes whatever ShowScreen returns, so later BlockClubButton calls go to the
		// instance actually shown.
		_clubSelectionPanel = ScreenController.Instance.ShowScreen<ClubSelectionPanel>(hidePrevScreen: false, ShowScreenMode.Push, _clubSelectionPanel.NameOfScreen);
	}

	public void SetInteractable(bool enable)
	{
		_bgImage.color = (enable ? _clubSelectedBGColor : _clubUnselectedBGColor);
		_clubName.color = (enable ? _clubSelectedTextColor : _clubUnselectedTextColor);
		GetComponent<Image>().raycastTarget = enable;
		GetComponent<Button>().interactable = enable;
	}

	public void OnClubSelected(ClubInfo clubInfo)
	{
		// A default ClubInfo means no real pick, so icon, name and selection stay as they were.
		if (clubInfo.Equals(default(ClubInfo)))
		{
			return;
		}
		// The old selection is saved before ClubInfo is overwritten so its button can be unblocked
		// below.
		ClubInfo clubInfo2 = ClubInfo;
		_clubSelectedIcon.sprite = Resources.Load<Sprite>("_Textures/clubs/" + Club.GetClubHighresSpriteName(clubInfo.ClubName));
		_clubName.text = clubInfo.GetLimitedFullNameString(_maxClubNameLength);
		ClubInfo = clubInfo;
		OnValueChanged?.Invoke();
		if (BlockClubSelection)
		{
			if (!clubInfo2.Equals(default(ClubInfo)))
			{
				_clubSelectionPanel.BlockClubButton(clubInfo2, block: false);
			}
			_clubSelectionPanel.BlockClubButton(ClubInfo, block: true);
		}
	}

	internal void ShowError(bool show)
	{
		if (_error != null)
		{
			_error.SetActive(show);
		}
	}
}
