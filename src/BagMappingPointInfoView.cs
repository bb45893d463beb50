/*
 * Shows the current club and shot progress with replay and delete buttons. Init binds the caller's
 * actions and hides the buttons until ShowButtons(true); UpdateInfo refreshes both text lines.
 */
using UnityEngine;
using UnityEngine.UI;

public class BagMappingPointInfoView : UIScreen
{
    [SerializeField]
    private Text _pointInfoLine;
    [SerializeField]
    private Text _shotNumberLine;
    [SerializeField]
    private Button _replayButton;
    [SerializeField]
    private Button _deleteButton;

    public void Init(System.Action onReplayButtonClick, System.Action onDeleteButtonClick)
    {
        // Listeners are added without removing earlier ones.
        _replayButton.onClick.AddListener(onReplayButtonClick.Invoke);
        _deleteButton.onClick.AddListener(onDeleteButtonClick.Invoke);
        ShowButtons(false);
    }

    public void ShowButtons(bool show)
    {
        _replayButton.gameObject.SetActive(show);
        _deleteButton.gameObject.SetActive(show);
    }

    public void UpdateInfo(int currentPointNumber, int maxPointsNumber, int shotNumber, int maxShots, string clubName)
    {
        // Formats progress as the club number out of the total with the localized club name; the
        // next line does the same for shot number out of max shots.
        _pointInfoLine.SetLocalizedTextFormat("BagMapping_ClubOf", currentPointNumber, maxPointsNumber,
            Club.GetLocalizedClubName(clubName));
        _shotNumberLine.SetLocalizedTextFormat("BagMapping_ShotOf", shotNumber, maxShots);
    }
}
