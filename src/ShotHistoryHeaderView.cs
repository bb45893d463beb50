/*
 * Fills the header of one club group: its labels, colour swatch, select-all button and collapse
 * button. UpdateItem fills the content and rebinds the buttons. SetShots moves row subscriptions
 * so the select-all label follows the rows' selection. Each button click flips a local flag,
 * relabels the button and raises the matching event with the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShotHistoryHeaderView : MonoBehaviour
{
    private const string SelectAllButtonName = "ProfileHistory_SelectAll";
    private const string DeselectAllButtonName = "ProfileHistory_DeselectAll";
    private const string CollapsedButtonLabel = "ProfileHistory_ShowDetails";
    private const string NotCollapsedButtonLabel = "ProfileHistory_ShowAverage";
    private const int UserClubStringMaxLength = 24;

    /// <summary>
    /// Raised with the new collapsed state after each collapse click.
    /// </summary>
    public Action<bool> OnCollapseButtonClickEvent;
    /// <summary>
    /// Raised with the new select-all state after each select-all click.
    /// </summary>
    public Action<bool> OnSelectAllButtonClickEvent;

    [SerializeField]
    private Text _clubNameLabel;
    [SerializeField]
    private Text _swingTypeLabel;
    [SerializeField]
    private Text _dispersionLabel;
    [SerializeField]
    private Text _selectAllButtonLabel;
    [SerializeField]
    private Text _collapseButtonLabel;
    [SerializeField]
    private Image _clubColorImage;
    [SerializeField]
    private GameObject _userClubStringPanel;
    [SerializeField]
    private Text _userClubString;
    [SerializeField]
    private Button _avgOnlyButton;
    [SerializeField]
    private Button _selectAllButton;
    
    /// <summary>
    /// These rows drive the select-all label through their OnRowSelectUpdated events.
    /// </summary>
    private List<ShotHistoryRowView> _shotRows = new List<ShotHistoryRowView>();

    public bool IsShotsCollapsed => _isShotsCollapsed;

    private bool _isShotsCollapsed;
    private bool _isSelectedAll;

    // fill header data
    public void UpdateItem(ClubInfo clubInfo, string dispersionString, UnityEngine.Color clubColor, SwingTypes swingType, string eventPlayer)
    {
        string clubFullName, swingTypeFullString;
        // Without an event player, the title is the localized club name and Full swings show no
        // swing text. With an event player, the title is the player and the club name goes in
        // parentheses.
        if (string.IsNullOrEmpty(eventPlayer))
        {
            clubFullName = Club.GetLocalizedClubName(clubInfo.ClubName);
            swingTypeFullString = swingType == SwingTypes.Full ? "" : swingType.GetSwingTypeFullString();
        }
        else
        {
            clubFullName = eventPlayer;
            swingTypeFullString = $"({Club.GetLocalizedClubName(clubInfo.ClubName)})";
        }

        _userClubString.text = clubInfo.GetLimitedBrandModelString(UserClubStringMaxLength);
        // The brand/model panel appears only when the club has a brand or a model.
        _userClubStringPanel.SetActive(!string.IsNullOrEmpty(clubInfo.ClubBrand) || !string.IsNullOrEmpty(clubInfo.ClubModel));

        _clubNameLabel.text = clubFullName;
        _swingTypeLabel.text = swingTypeFullString;
        _dispersionLabel.text = dispersionString;
        _clubColorImage.color = clubColor;

        UpdateSelectAllButtonLabel();
        UpdateCollapseButtonLabel();

        // Listeners are cleared first so that repeated UpdateItem calls do not stack click
        // handlers.
        _avgOnlyButton.onClick.RemoveAllListeners();
        _avgOnlyButton.onClick.AddListener(OnCollapseButtonClick);
        _selectAllButton.onClick.RemoveAllListeners();
        _selectAllButton.onClick.AddListener(OnSelectAllButtonClick);
    }

    //called on clubs dropdown item value changed
    public void SetShots(List<ShotHistoryRowView> shotRows)
    {
        // The old rows are unsubscribed before the new rows are subscribed, and the field is
        // replaced last.
        void SubOnRows()
        {
            foreach (var row in shotRows)
            {
                row.OnRowSelectUpdated += CheckAndUpdateSelectAllButton;
            }
        }

        void UnsubOnRows()
        {
            // Uses Unity's null check, which also skips rows whose objects were already destroyed.
            foreach (var row in _shotRows.Where(row => row != null))
            {
                row.OnRowSelectUpdated -= CheckAndUpdateSelectAllButton;
            }
        }

        UnsubOnRows();
        SubOnRows();

        _shotRows = shotRows;
    }

    //when user is clicks collapse/expand shots button
    public void OnCollapseButtonClick()
    {
        // Collapsing or expanding always resets the select-all state to unselected.
        _isSelectedAll = false;
        UpdateSelectAllButtonLabel();

        _isShotsCollapsed = !_isShotsCollapsed;
        UpdateCollapseButtonLabel();

        OnCollapseButtonClickEvent?.Invoke(_isShotsCollapsed);
    }

    //when user is clicks select\deselect shots button
    public void OnSelectAllButtonClick()
    {
        _isSelectedAll = !_isSelectedAll;
        UpdateSelectAllButtonLabel();

        OnSelectAllButtonClickEvent?.Invoke(_isSelectedAll);
    }

    #region Utils

    private void UpdateCollapseButtonLabel()
    {
        _collapseButtonLabel.SetLocalizedText(_isShotsCollapsed ? CollapsedButtonLabel : NotCollapsedButtonLabel);
    }

    private void UpdateSelectAllButtonLabel()
    {
        _selectAllButtonLabel.SetLocalizedText(_isSelectedAll ? DeselectAllButtonName : SelectAllButtonName);
    }

    private void CheckAndUpdateSelectAllButton()
    {
        // True only when every row is selected. An empty list also gives true, because All is true
        // on an empty sequence.
        var isSomeRowsSelected = AllRowsIsSelected(_shotRows);
        //update button only when button status is changed
        if (_isSelectedAll == isSomeRowsSelected)
        {
            return;
        }

        _isSelectedAll = isSomeRowsSelected;
        UpdateSelectAllButtonLabel();
    }

    private bool AllRowsIsSelected(List<ShotHistoryRowView> shotRows)
    {
        return shotRows.All(x => x.IsSelected);
    }

    #endregion
}
