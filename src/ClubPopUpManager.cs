using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The club button of the HUD: shows the club in hand and takes the club picked in the club
/// selection panel. The club model's current club is the one each shot is hit with.
/// </summary>
public class ClubPopUpManager : MonoBehaviour
{
    [SerializeField]
    private Button _clubButton;
    [SerializeField]
    private Text _clubName;
    [SerializeField]
    private ClubSelectionPanel _clubSelectionPanel;

    private ClubModel _clubModel;

    /// <summary>
    /// Raised when the club in hand changes.
    /// </summary>
    public event Action OnClubWasChanged;

    public void Init(CGameManager cGameManager, ClubModel clubModel, GameTypeModel gameTypeModel, ClubService clubService, GameModel gameModel, GameUIHolder gameUiHolder)
    {
        _clubModel = clubModel;
        _clubSelectionPanel.Init(gameTypeModel);
        _clubSelectionPanel.OnClubSelected = OnClubSelected;
        ShowClubName();
    }

    public void SetClub(ClubInfo club)
    {
        if (club.Equals(_clubModel.CurrentClub))
        {
            return;
        }
        _clubModel.CurrentClub = club;
        ShowClubName();
        OnClubWasChanged?.Invoke();
    }

    public void Reset()
    {
        SetClub(Club.UndefinedClubInfo);
    }

    public void SetClubButtonListener(Action action)
    {
        _clubButton.onClick.AddListener(action.Invoke);
    }

    /// <summary>
    /// The panel sits in the club selection popup and hides itself on a pick; it is made ready
    /// for the next time and the popup is closed.
    /// </summary>
    private void OnClubSelected(ClubInfo club)
    {
        SetClub(club);
        _clubSelectionPanel.gameObject.SetActive(true);
        ScreenController.Instance.Back();
    }

    private void ShowClubName()
    {
        _clubName.text = Club.GetLocalizedClubName(_clubModel.CurrentClub.ClubName);
    }
}
