/*
 * Lets the user fill a column of player slots, each of them a dropdown offering "not selected", a
 * numbered guest and, when logged in, the master user and their friends. A user picked in one slot
 * is taken out of every other dropdown and put back when deselected, tracked through
 * _selectedUsers and _unselectedUsers. Slots have to be filled in order, because every slot after
 * the first empty one is reset and locked. In multiplayer, Next is enabled once at least two slots
 * are chosen. GetPlayerList turns the chosen slots into ChallengePlayer objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Modified;

public class ChallengePlayersSelectionView : MonoBehaviour
{
	/// <summary>
	/// The array index is the slot number. In each dropdown, value 0 is "not selected", 1 is the
	/// guest and values above 1 are users.
	/// </summary>
	[SerializeField] private ModifiedDropdown[] _playerDropdowns;
	[SerializeField] private Sprite _playerColorSprite;
	[SerializeField] private CommonChallengeButtonsState _buttonsState;
	
	/// <summary>
	/// The pool of users not chosen in any slot. _selectedUsers maps a slot index to the user
	/// chosen there.
	/// </summary>
	private readonly List<User> _unselectedUsers = new List<User>();
	private readonly Dictionary<int, User> _selectedUsers = new Dictionary<int, User>();

	private ChallengeUserColorSequence _userColors;
	private GameModel _gameModel;

	private void Awake()
	{
		for (var i = 0; i < _playerDropdowns.Length; i++)
		{
			// Copies the loop index, because a C# for-loop variable is shared, and every lambda
			// would otherwise see its final value.
			var ddIdx = i;
			_playerDropdowns[i].onValueChanged.AddListener(val =>
			{
				OnDropdownValueChanged(ddIdx, val);
			} );
		}

		// Init ends by starting UpdateNextButton, which reads _gameModel after the frame, so Setup
		// must have been called by then.
		Init();
	}

	private void OnEnable()
	{
		StartCoroutine(UpdateNextButton());
	}
	

	public void Init()
	{
		var settings = Resources.Load<ColorSettings>("Configs/ScriptableObjects/ColorSettings");
		_userColors = new ChallengeUserColorSequence(settings);
		FillDropdowns();
		// Treats slot 0 as empty, which resets and locks every slot after it, so only the first
		// slot is usable at the start.
		OnDropdownValueChanged(0, 0);    //to update all dropdowns
	}

	public void Setup(GameModel gameModel)
	{
		_gameModel = gameModel;
	}
	
	/// <summary>
	/// Takes the slots with value above 0 in slot order and finds each option by its caption text.
	/// A user whose uppercased nickname matches is attached. The short name is the last character
	/// for a guest. For a user it is the first letter plus either the second word's first letter or
	/// the last letter: "ABC DEF" gives "AD", and "ABC" gives "AC".
	/// </summary>
	public List<ChallengePlayer> GetPlayerList()
	{
		return _playerDropdowns.Where(dd => dd.value > 0)
			.Select(dd =>
			{
				var option = dd.options.FirstOrDefault(op => op.text == dd.captionText.text);
				var playerName = option.text;
				var playerColor = option.color;
				var user = _selectedUsers.Values
					.FirstOrDefault(u => playerName == GetUserString(u));
				var shortName = user == null ? GetGuestShortName(playerName) : GetUserShortName(playerName);
				return new ChallengePlayer
				{
					PlayerName = playerName, ShortName = shortName, PlayerColor = playerColor,
					PlayerUser = user
				};
			})
			.ToList();
	}

	private string GetGuestShortName(string name)
	{
		return name.Substring(name.Length - 1, 1);
	}

	private string GetUserShortName(string name)
	{
		var shortName = name.Substring(0, 1);
		var names = name.Split(' ');
		if (names.Length > 1)
		{
			shortName += names[1].Substring(0, 1);
		}
		else
		{
			shortName += name.Substring(name.Length - 1, 1);
		}

		return shortName;
	}

	/// <summary>
	/// Without a login, each dropdown holds only "not selected" and its guest, numbered i + 1. User
	/// colors come from the master user's settings and are registered before the options that look
	/// them up are built.
	/// </summary>
	private void FillDropdowns()
	{
		var allUsers = new List<User>();
		if (LoginManager.IsUserLoggedIn)
		{
			allUsers.Add(LoginManager.MasterUser);
			allUsers.AddRange(FriendManager.FriendList);
		}

		_unselectedUsers.AddRange(allUsers);

		foreach (var user in allUsers)
		{
			_userColors.SetUserWithColor(user.NickName, LoginManager.MasterUser.Settings.GetUserColor(user.DalviRelId));
		}
		
		for (var i = 0; i < _playerDropdowns.Length; i++)
		{
			_playerDropdowns[i].ClearOptions();
			_playerDropdowns[i].options.Add(new ModifiedDropdown.OptionData(LocalizationManager.GetLocalizedString("ChallengesMisc_PlayerNotSelected"), null, default));
			var guestName = LocalizationManager.GetLocalizedString("ChallengesMisc_Guest") + (i + 1);
			_playerDropdowns[i].options.Add(new ModifiedDropdown.OptionData(guestName, 
				_playerColorSprite, 
				_userColors.GetUserColor(guestName)));
			
			_playerDropdowns[i].AddOptions(allUsers.Select(u =>
				new ModifiedDropdown.OptionData(GetUserString(u), _playerColorSprite, _userColors.GetUserColor(u.NickName))).ToList());
		}
	}

	/// <summary>
	/// Choosing "not selected" dims the caption and locks every later slot. Any other choice locks
	/// the slots after the first empty one. For example, with slots 0 and 1 chosen, slot 2 stays
	/// open and slots 3 and up are locked.
	/// </summary>
	private void OnDropdownValueChanged(int dropdownIdx, int val)
	{
		if (val == 0)
		{
			_playerDropdowns[dropdownIdx].captionText.color = new Color(1f, 1f, 1f, 0.7f);
			BlockDropdowns(dropdownIdx + 1);
		}
		else
		{
			_playerDropdowns[dropdownIdx].captionText.color = Color.white;
			var firstNotSelectedPlayerDd = _playerDropdowns.FirstOrDefault(dd => dd.value == 0);
			//we have a not-selected player
			if (firstNotSelectedPlayerDd != null)
			{
				var firstNotSelectedPlayerIdx = _playerDropdowns.ToList().IndexOf(firstNotSelectedPlayerDd);
				BlockDropdowns(firstNotSelectedPlayerIdx + 1);
			}
		}
		
		UpdateDropdownValues(dropdownIdx, val);

		StartCoroutine(UpdateNextButton());
	}

	/// <summary>
	/// Waits until the end of the frame before counting chosen slots. Outside multiplayer, the Next
	/// button is left alone.
	/// </summary>
	private IEnumerator UpdateNextButton()
	{
		yield return new WaitForEndOfFrame();
		if (_gameModel.GamePlayersType == GAME_TYPE.MULTI_PLAYER)
		{
			var selectedPlayersCount = _playerDropdowns.Count(dd => dd.value > 0);
			_buttonsState.EnableNextButton(selectedPlayersCount >= 2);
		}
	}

	/// <summary>
	/// Each slot from startIdx onward is reset to value 0, made non-interactive and drawn at half
	/// alpha. Every dropdown needs a CanvasGroup.
	/// </summary>
	private void BlockDropdowns(int startIdx)
	{
		for (var i = _playerDropdowns.Length - 1; i >= 0; i--)
		{
			var isInteractable = i < startIdx;
			if (!isInteractable)
			{
				_playerDropdowns[i].value = 0;
			}
			
			_playerDropdowns[i].ChangeInteractivity(isInteractable);
			_playerDropdowns[i].GetComponent<CanvasGroup>().alpha = isInteractable ? 1 : 0.5f;
		}
	}

	private void UpdateDropdownValues(int dropdownIdx, int val)
	{
		var dropdown = _playerDropdowns[dropdownIdx];
		// Returns early when this slot already holds the same user. Otherwise the slot's entry is
		// updated, or removed when the slot now holds a guest or nothing. Any user it held before
		// goes back to the pool.
		var selectedUserString = dropdown.options[dropdown.value].text;
		var selectedUser = _unselectedUsers.FirstOrDefault(u => selectedUserString == GetUserString(u));
		if (_selectedUsers.ContainsKey(dropdownIdx) && GetUserString(_selectedUsers[dropdownIdx]) == selectedUserString)
		{
			return;
		}

		var previouslySelectedUser = _selectedUsers.ContainsKey(dropdownIdx)
			? _selectedUsers[dropdownIdx]
			: null;

		if (selectedUser != null)
		{
			_unselectedUsers.Remove(selectedUser);
			if (!_selectedUsers.ContainsKey(dropdownIdx))
			{
				_selectedUsers.Add(dropdownIdx, selectedUser);
			}
			else
			{
				_selectedUsers[dropdownIdx] = selectedUser;
			}
		}
		else
		{
			if (_selectedUsers.ContainsKey(dropdownIdx))
			{
				_selectedUsers.Remove(dropdownIdx);
			}
		}

		
		if (previouslySelectedUser != null)
		{
			_unselectedUsers.Add(previouslySelectedUser);
		}

		for (var i = 0; i < _playerDropdowns.Length; i++)
		{
			if (dropdownIdx == i)
			{
				continue;
			}

			//remove option from other dropdowns if someone selected it
			if (_playerDropdowns[dropdownIdx].value > 1)
			{
				var playerOption = _playerDropdowns[i].options.FirstOrDefault(opt => opt.text == selectedUserString);
				if (playerOption != null)
				{
					// The current option is saved before removing, because removal shifts the
					// indexes. For example, if the selection sits at index 4 and the option at
					// index 2 is removed, the selection is found again at 3 and value is set to 3.
					var valueOption = _playerDropdowns[i].options[_playerDropdowns[i].value];
					_playerDropdowns[i].options.Remove(playerOption);
					var idx = _playerDropdowns[i].options.IndexOf(valueOption);
					if (idx >= 0)
					{
						_playerDropdowns[i].value = idx;
					}
				}
			}

			//add option to other dropdowns if someone deselected it
			foreach (var user in _unselectedUsers)
			{
				var userString = GetUserString(user);
				var playerOption = _playerDropdowns[i].options.FirstOrDefault(opt => opt.text == userString);
				if (playerOption == null)
				{
					_playerDropdowns[i].options.Add(new ModifiedDropdown.OptionData(userString,
						_playerColorSprite, _userColors.GetUserColor(user.NickName)));
				}
			}
		}
	}

	/// <summary>
	/// Matching between users and options relies on this text, so nicknames that differ only in
	/// case match the same option.
	/// </summary>
	private string GetUserString(User user)
	{
		return (user.NickName ?? "").ToUpper();
	}
}
