/*
 * Presents club buttons in wood, hybrid, iron, wedge and user-bag groups plus one undefined-club
 * button. Start binds each button to a club from the matching list, indexes it by the club's
 * unique id and disables buttons left without a club. Start reads the game type model, so Init
 * must be called before the panel first starts. Picking a club hides the panel and passes the club
 * to OnClubSelected, and BlockClubButton lets callers switch a button by club.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ClubSelectionPanel : UIScreen
{
	public Action<ClubInfo> OnClubSelected;

	[SerializeField]
	private Toggle _clubMatrixToggle;

	[SerializeField]
	private Toggle _customBagToggle;

	[SerializeField]
	private ClubButton _undefinedClubButton;

	[SerializeField]
	private ClubButton[] _woodClubButtons;

	[SerializeField]
	private ClubButton[] _hybridClubButtons;

	[SerializeField]
	private ClubButton[] _ironClubButtons;

	[SerializeField]
	private ClubButton[] _wedgeClubButtons;

	[SerializeField]
	private ClubButton[] _userClubButtons;

	/// <summary>
	/// Keyed by ClubInfo.UniqueId across all groups; Dictionary.Add throws if two bound clubs share
	/// an id.
	/// </summary>
	private readonly Dictionary<string, ClubButton> _allButtons = new Dictionary<string, ClubButton>();

	private GameTypeModel _gameTypeModel;

	public void Init(GameTypeModel gameTypeModel)
	{
		_gameTypeModel = gameTypeModel;
	}

	private void Start()
	{
		InitClubButtons(new ClubButton[1] { _undefinedClubButton }, new List<ClubInfo> { Club.UndefinedClubInfo });
		InitClubButtons(_woodClubButtons, Club.WoodInfos);
		InitClubButtons(_hybridClubButtons, Club.HybridInfos);
		InitClubButtons(_ironClubButtons, Club.IronInfos);
		InitClubButtons(_wedgeClubButtons, Club.WedgeInfos);
		if (LoginManager.IsUserLoggedIn)
		{
			List<UserBag> userBags = DatabaseManager.GetUserBags(LoginManager.CurrentUserData.Id);
			if (userBags.Count > 0)
			{
				// Only the first bag is read, and its clubs keep bag order.
				IReadOnlyCollection<ClubInfo> clubInfos = userBags[0].ClubsInBag.Select((UserClubInBag uc) => uc.Club.ClubInfo).ToList();
				InitClubButtons(_userClubButtons, clubInfos);
			}
			else
			{
				// An empty list makes InitClubButtons deinitialise and disable every user button.
				InitClubButtons(_userClubButtons, new List<ClubInfo>());
			}
		}
		else
		{
			// Without a login the user buttons are never initialised and the custom bag toggle is
			// locked.
			_customBagToggle.interactable = false;
		}
		if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.WedgeMatrix)
		{
			SetWedgeMatrixMode();
		}
		_clubMatrixToggle.isOn = true;
	}

	private void InitClubButtons(ClubButton[] buttons, IReadOnlyCollection<ClubInfo> clubInfos)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			// Buttons beyond the club count are switched off, and clubs beyond the button count
			// get no button; for example 5 buttons with 3 clubs bind buttons 0 to 2 and disable 3
			// and 4.
			if (clubInfos.Count > i)
			{
				ClubInfo clubInfo = clubInfos.ElementAt(i);
				_allButtons.Add(clubInfo.UniqueId, buttons[i]);
				buttons[i].Init(clubInfo);
				buttons[i].OnClick = ClubSelected;
			}
			else
			{
				buttons[i].Deinit();
				buttons[i].Interactable = false;
			}
		}
	}

	private void ClubSelected(ClubInfo clubInfo)
	{
		base.gameObject.SetActive(value: false);
		OnClubSelected?.Invoke(clubInfo);
	}

	public void BlockClubButton(ClubInfo clubInfo, bool block)
	{
		// A club with no bound button is ignored.
		if (_allButtons.ContainsKey(clubInfo.UniqueId))
		{
			_allButtons[clubInfo.UniqueId].Interactable = !block;
		}
	}

	private void SetWedgeMatrixMode()
	{
		ClubButton[] woodClubButtons = _woodClubButtons;
		foreach (ClubButton clubButton in woodClubButtons)
		{
			clubButton.Interactable = false;
		}
		ClubButton[] hybridClubButtons = _hybridClubButtons;
		foreach (ClubButton clubButton2 in hybridClubButtons)
		{
			clubButton2.Interactable = false;
		}
		ClubButton[] ironClubButtons = _ironClubButtons;
		foreach (ClubButton clubButton3 in ironClubButtons)
		{
			clubButton3.Interactable = false;
		}
		ClubButton[] userClubButtons = _userClubButtons;
		foreach (ClubButton clubButton4 in userClubButtons)
		{
			// User clubs stay enabled only when their order lies from GapClub to FiftyNineClub
			// inclusive; wedge buttons are left as they are.
			if (clubButton4.ClubInfo.ClubOrder < ClubOrder.GapClub || clubButton4.ClubInfo.ClubOrder > ClubOrder.FiftyNineClub)
			{
				clubButton4.Interactable = false;
			}
		}
	}
}
