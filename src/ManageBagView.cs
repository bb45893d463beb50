/*
 * Keeps a golf bag's club layout in sync with its views. Every club in the bag has a cell number.
 * Cells 1 to 14 are the fixed bag slots in _clubBagItems, and higher cells are the ordered
 * scrolling collection. Callbacks from the popups and drag handlers first rewrite cell numbers in
 * _userBag.Clubs. MarkBagItemsAsModified then flags the changed records and saves them on a
 * background task. Init must supply the bag before the views are built. DeInit flags the bag and
 * every club as ready and then starts equipment sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Origin;

public class ManageBagView : MonoBehaviour
{
    [SerializeField]
    private ClubBagItemView[] _clubBagItems;
    [SerializeField]
    private Button _showAddClubPopupButton;
    [SerializeField]
    private ClubItemsContainer _scrollItemsContainer;

    [Header("Add Club Popup")]
    [SerializeField]
    private AddClubPopupView _addClubPopup;

    [Header("Edit Club Popup")]
    [SerializeField]
    private EditClubPopupView _editClubPopup;

    [Header("Drag&Drop Handlers")]
    [SerializeField]
    private ScrollViewClubDragHandler _scrollViewHandler;
    [SerializeField]
    private ClubItemDragHandler[] _clubItemHandlers;

	/// <summary>
	/// Set by Init. UpdateBag reads it each time the component is enabled.
	/// </summary>
	private UserBag _userBag;
	/// <summary>
	/// Every non-deleted club the user owns. The same list instance is handed to both popups in
	/// Init, so adds and removes here are visible to them.
	/// </summary>
	private readonly List<UserClub> _userClubs =new List<UserClub>();

    private void OnEnable()
    {
        UpdateBag();
    }

    private void Start()
    {
        foreach (var bagItem in _clubBagItems)
        {
            bagItem.OnClubClick = OnClubEditClick;
        }
        _showAddClubPopupButton.onClick.AddListener(() =>
        {
            // The field is replaced with the instance that ScreenController returns, so later
            // calls go to the shown screen.
            _addClubPopup = ScreenController.Instance.ShowScreen<AddClubPopupView>(false, ShowScreenMode.Push);
        });
        _addClubPopup.OnClubAdded = OnClubWasAddedToCollection;
        _editClubPopup.OnClubWasEdited = OnClubWasEdited;
        _editClubPopup.OnClubWasDeleted = OnClubWasDeleted;

        _scrollItemsContainer.OnClubItemClick = OnClubEditClick;
        _scrollViewHandler.OnClubWasAddedToBag = OnClubWasAddedToBag;
        _scrollViewHandler.OnClubWasMoved = OnClubWasMovedInCollection;
        foreach (var itemDragHandler in _clubItemHandlers)
        {
            itemDragHandler.OnClubWasRemovedFromBag = OnClubWasDeletedFromBag;
            itemDragHandler.OnClubWasMovedTo = OnClubWasMovedInBag;
            itemDragHandler.OnClubWasPutBack = AdjustScrollAfterInteractions;
        }
    }

	public void Init(UserBag bag)
	{
		_userBag = bag;
		InitClubsCollection();
        _addClubPopup.Init(_userClubs);
        _editClubPopup.Init(_userClubs);
	}

	public void DeInit()
	{
		MarkBagReadyToSync();
		ResetBag();
		DeInitClubCollection();
	}

	private void InitClubsCollection()
	{
		var collectionClubs = DatabaseManager.GetUserClubs(LoginManager.CurrentUserData.Id);
		_userClubs.Clear();
        _userClubs.AddRange(collectionClubs);
		// Only collection cells become scroll items, created in ascending order. For example,
		// cells 17, 15 and 16 produce items for 15, 16 and 17, in that order.
		foreach (var club in _userBag.Clubs.Where(c => c.cellNum > 14).OrderBy(c => c.cellNum).Select(c => c.Club))
		{
			CreateClubScrollItem(club);
		}
	}

	private void DeInitClubCollection()
	{
		_scrollItemsContainer.Clear();
	}

    private void UpdateBag()
    {
        ResetBag();
        foreach (var clubInBag in _userBag.Clubs.Where(c => c.cellNum <= 14))
        {
            // Cell numbers are 1-based, so cell 1 maps to slot index 0 and cell 14 to index 13.
            _clubBagItems[clubInBag.cellNum - 1].SetItem(clubInBag.Club);
        }
    }

    private void ResetBag()
    {
        foreach (var bagItem in _clubBagItems)
        {
            bagItem.ResetItem(true);
        }
    }

    private void OnClubWasAddedToCollection(ClubInfo clubInfo)
    {
		// An existing database record with the same user, id, brand and model is reused and
		// revived through IsDeleted = false. A new record with a free id is created only when none
		// exists.
		var userClub = DatabaseManager.GetUserClub(LoginManager.CurrentUserData.Id, clubInfo.ClubId, clubInfo.ClubBrand, clubInfo.ClubModel);
        if (userClub == null)
        {
			userClub = DataEntry.GetInstance<UserClub>(DatabaseManager.GetAvailableId<UserClub>());
		}
		userClub.User = LoginManager.CurrentUserData;
		userClub.ClubName = clubInfo.ClubName;
		userClub.ClubType = clubInfo.ClubType;
		userClub.ClubTypeId = clubInfo.ClubId;
		userClub.Brand = clubInfo.ClubBrand;
		userClub.Model = clubInfo.ClubModel;
		userClub.IsDeleted = false;
		_userClubs.Add(userClub);

		// A new club is appended after the highest occupied cell. If the maximum is 16, it gets
		// cell 17, at the end of the collection.
		_userBag.Clubs.Add(new UserClubInBag { Club = userClub, cellNum = _userBag.GetCurrentMaxSlot() + 1 });
        MarkBagItemsAsModified(new[] { userClub });
        CreateClubScrollItem(userClub);

		_addClubPopup.AddClubModelVariant(clubInfo.ClubModel);
		_editClubPopup.AddClubModelVariant(clubInfo.ClubModel);
    }

    private void OnClubWasAddedToBag(UserClub data, int cellNum)
    {
        // The club's old collection cell is still stored here. The clubs after it are shifted down
        // to close the gap before the club takes its bag cell.
        var clubInBag = _userBag.Clubs.FirstOrDefault(c => c.Club == data);
        // Move club's cells by one.
        foreach (var userClub in _userBag.Clubs.Where(c => c.cellNum > clubInBag.cellNum))
        {
            userClub.cellNum--;
        }
        clubInBag.cellNum = cellNum;

        AdjustScrollAfterInteractions(minClubsAmount: 7);
        MarkBagItemsAsModified(new[] { data });
    }

    private void OnClubWasDeletedFromBag(UserClub data, int cellNumFrom, int cellNumTo)
    {
        // The entry is looked up by its bag cell before any shifting. It is then placed at
        // cellNumTo, and the clubs already at or after cellNumTo are pushed up one.
        var clubInBag = _userBag.Clubs.FirstOrDefault(c => c.cellNum == cellNumFrom);
        var nextClubsInBag = _userBag.Clubs.Where(c => c.cellNum >= cellNumTo).ToList();
        // Move next club's cells by one.
        foreach (var userClub in nextClubsInBag)
        {
            userClub.cellNum++;
        }
        // Example: with cellNumTo 15 and clubs at 15 and 16, those move to 16 and 17 and the
        // dropped club takes 15.
        clubInBag.cellNum = cellNumTo;
        var modifieldClubs = new List<UserClub> { clubInBag.Club };
        foreach (var userClub in nextClubsInBag)
        {
            modifieldClubs.Add(userClub.Club);
        }
        MarkBagItemsAsModified(modifieldClubs);
    }

    private void OnClubWasMovedInBag(UserClub data, int fromCell, int toCell)
    {
        if (fromCell == toCell)
        {
            return;
        }
        var clubInBag = _userBag.Clubs.FirstOrDefault(c => c.cellNum == fromCell);
        if (clubInBag == null)
        {
            return;
        }
        // Only the moved entry's cell changes. Nothing already at toCell is shifted here.
        clubInBag.cellNum = toCell;
        MarkBagItemsAsModified(new[] { clubInBag.Club });
    }

    private void OnClubWasMovedInCollection(UserClub data, int fromCell, int toCell)
    {
        if (fromCell == toCell)
        {
            return;
        }
        var clubInBag = _userBag.Clubs.FirstOrDefault(c => c.cellNum == fromCell);
        var minCell = Mathf.Min(fromCell, toCell);
        var maxCell = Mathf.Max(fromCell, toCell);
        // Clubs between previous and new cells.
        IEnumerable<UserClubInBag> clubsBetween;
        // ToList fixes the set before cellNum values change, because the filter reads cellNum. The
        // same clubs are then reused for the modified list. The moving club is outside both
        // ranges.
        if (fromCell < toCell)
        {
            clubsBetween = _userBag.Clubs.Where(c => c.cellNum > minCell && c.cellNum <= maxCell).ToList();
        }
        else
        {
            clubsBetween = _userBag.Clubs.Where(c => c.cellNum >= minCell && c.cellNum < maxCell).ToList();
        }
        // Move club's cells.
        foreach (var userClub in clubsBetween)
        {
            // Example: from 15 to 17, the clubs at 16 and 17 become 15 and 16. From 17 to 15, the
            // clubs at 15 and 16 become 16 and 17.
            userClub.cellNum += toCell > fromCell ? -1 : 1;
        }

        clubInBag.cellNum = toCell;
        var modifieldClubs = new List<UserClub> { clubInBag.Club };
        foreach (var userClub in clubsBetween)
        {
            modifieldClubs.Add(userClub.Club);
        }
        MarkBagItemsAsModified(modifieldClubs);
    }

    private void CreateClubScrollItem(UserClub data)
    {
        _scrollItemsContainer.CreateNewItemWithData(data);
        _scrollItemsContainer.ScrollToTheEnd();
    }

    private void OnClubEditClick(IDraggableItem<UserClub> item)
    {
		// The popup is given the club and bag before it is shown. The field then takes the
		// instance returned by ShowScreen.
		_editClubPopup.InitShow(item.ItemData, _userBag);
        _editClubPopup = ScreenController.Instance.ShowScreen<EditClubPopupView>(false, ShowScreenMode.Push);
    }

	private void OnClubWasEdited(UserClub club, string newBrand, string newModel)
	{
		// Shots are looked up with the club's ClubInfo before Brand and Model change below, so
		// they match the old brand and model.
		var shots = DatabaseManager.GetUserClubShots(LoginManager.CurrentUserData.DalviRelId, club.ClubInfo);
		var newInfo = club.ClubInfo;
		newInfo.ClubBrand = newBrand;
		newInfo.ClubModel = newModel;
		// Shot records are rewritten off the main thread. The count is logged on completion and
		// any exception is logged. The view and club updates below do not wait for this.
		ThreadingUtilities.Run(() =>
		{
			shots.ForEach(s =>
			{
				s.ClubInfo = newInfo;
				DatabaseManager.Update(s);
			});
		}, () =>
		{
			AppLog.Log(string.Format("Was updated {0} shots with edited user club brand - {1} and model - {2}", shots.Count, newBrand, newModel));
		}, e =>
		{
			AppLog.LogException(e);
		});

		club.Brand = newBrand;
		club.Model = newModel;

		var clubScrollItem = _scrollItemsContainer.GetItemWithData(club);
        if(clubScrollItem != null)
        {
	        clubScrollItem.ItemData = club;
		}
        var clubBagItem = _clubBagItems.FirstOrDefault(c => c.ItemData == club);
        if (clubBagItem)
        {
            clubBagItem.SetItem(club);
        }
        MarkBagItemsAsModified(new[] { club });
    }

    private void OnClubWasDeleted(UserClub club)
    {
	    // Deleting first runs the edit path with the model set to the club's UniqueId, which
	    // re-tags its shots before the club is removed.
	    OnClubWasEdited(club, club.Brand, club.ClubInfo.UniqueId);

        var clubScrollItem = _scrollItemsContainer.GetItemWithData(club);
        // The freed cell comes from the scroll item, so it is read before the item is removed.
        // Clubs in later cells then move down one.
        var clubCell = clubScrollItem.CellNumber;
        _scrollItemsContainer.RemoveItem(clubScrollItem);

        _userClubs.Remove(club);

        var userClubInBag = _userBag.Clubs.FirstOrDefault(c => c.Club == club);
        _userBag.Clubs.Remove(userClubInBag);

        var nextClubsInBag = _userBag.Clubs.Where(c => c.cellNum > clubCell).ToList();
        foreach (var nextClub in nextClubsInBag)
        {
            nextClub.cellNum--;
        }
        // The club stays in the modified list with IsDeleted set, so its record is saved as
        // deleted rather than removed from the database.
        club.IsDeleted = true;
        var modifieldClubs = new List<UserClub> { club };
        foreach (var nextClub in nextClubsInBag)
        {
            modifieldClubs.Add(nextClub.Club);
        }
        AdjustScrollAfterInteractions(minClubsAmount: 7);
        MarkBagItemsAsModified(modifieldClubs);
    }

    private void AdjustScrollAfterInteractions(int minClubsAmount = 7)
    {
        // Content is moved only when the list holds enough items. For example, with 5 items and
        // the default of 7, nothing happens.
        if (_scrollItemsContainer.CurrentClubItemsAmount >= minClubsAmount)
        {
            _scrollItemsContainer.MoveScrollContent(minClubsAmount);
        }
    }

    /// <summary>
    /// Flags and one shared timestamp are set on the calling thread. Only the database writes run
    /// on the thread pool. ToList evaluates the input once, so the background task saves exactly
    /// the clubs that were flagged.
    /// </summary>
    private async void MarkBagItemsAsModified(IEnumerable<UserClub> clubs)
	{
		var now = DateTime.Now;
		var clubsList = clubs.ToList();
		foreach (var club in clubsList)
		{
			club.IsDirty = true;
			club.IsReadyToBeSynchronized = false;
			club.LastModified = now;
		}

		_userBag.IsDirty = true;
		_userBag.IsReadyToBeSynchronized = false;
		_userBag.LastModified = now;

		await Task.Run(() =>
		{
			DatabaseManager.InsertOrUpdate(_userBag);
			clubsList.ForEach(DatabaseManager.InsertOrUpdate);
		});
	}

	/// <summary>
	/// Being async void, this returns to DeInit at the first await, so ResetBag and the collection
	/// clear run while these writes continue. StartSyncEquipment runs only after both writes
	/// finish.
	/// </summary>
	private async void MarkBagReadyToSync()
	{
		if (_userBag != null)
		{
			_userBag.IsReadyToBeSynchronized = true;
			await Task.Run(() => { DatabaseManager.InsertOrUpdate(_userBag); });
		}

		var clubsToSync = _userClubs.ToList();
		clubsToSync.ForEach(c => c.IsReadyToBeSynchronized = true);
		await Task.Run(() => { clubsToSync.ForEach(DatabaseManager.InsertOrUpdate); });
        EquipmentSyncManager.StartSyncEquipment();
	}
}
