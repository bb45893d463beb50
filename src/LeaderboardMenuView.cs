using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the Menu View for leaderboards
/// </summary>
public class LeaderboardMenuView : UIScreen
{
    [SerializeField]
    private GameObject _logoBtnGo = null;
    [SerializeField]
    private Button _leaderboardBtn = null;
    [SerializeField]
    private NumericData _challengeOfflineDistance = null;
    [SerializeField]
    private NumericData _challengeTotalDistance = null;
    [SerializeField]
    private Text _distanceHeader = null;

    private ChallengeLeaderboard _challengeLeaderboard;
    private GameUIHolder _uiHolder;

    /// <summary>
    /// Initializes this leaderboard
    /// </summary>
    /// <param name="challengeLeaderboard">challenge leaderboard reference</param>
    /// <param name="uiHolder">ui holder reference</param>
    public void Init(ChallengeLeaderboard challengeLeaderboard, GameUIHolder uiHolder)
    {
        // Both references must be set before the distance header refresh below, because it reads
        // the current setting through the ui holder.
        _challengeLeaderboard = challengeLeaderboard;
        _uiHolder = uiHolder;
        // Applies the current setting once, since the event subscription further down only reports
        // later changes.
        OnMainDistanceSettingChanged(_uiHolder.GameSettings.IsTotalDistance);
        // The fixed sibling index decides draw order among the canvas children; later siblings
        // draw on top of earlier ones.
        transform.SetSiblingIndex(13);

        _leaderboardBtn.onClick.AddListener(OnLeaderboardButtonClicked);
        // Unsubscribed in OnDestroy; calling Init twice would add a second listener to both the
        // button and the setting event.
        _uiHolder.GameSettings.OnMainDistanceSettingChanged += OnMainDistanceSettingChanged;
    }

    private void OnDestroy()
    {
        //just in case that object gets destroyed sooner than expected
        if (_uiHolder == null)
        {
            return;
        }

        _uiHolder.GameSettings.OnMainDistanceSettingChanged -= OnMainDistanceSettingChanged;
    }

    /// <summary>
    /// Listens to distnace setting changed
    /// </summary>
    /// <param name="isTotal">flag whether it is total or not</param>
    private void OnMainDistanceSettingChanged(bool isTotal)
    {
        // Only the header key changes with the setting; the numeric data fields are not touched
        // here.
        _distanceHeader.SetLocalizedText(isTotal ? "ChallengesMisc_TotalDistance" : "ChallengesMisc_CarryDistance");
    }

    /// <summary>
    /// Leaderboard button clicked
    /// </summary>
    private void OnLeaderboardButtonClicked()
    {
        // Init may have been given a null leaderboard; the click then does nothing.
        if (_challengeLeaderboard != null)
        {
            _challengeLeaderboard.DisplayScreen(true);
        }
    }

    /// <summary>
    /// Sets all elements active/inactive
    /// </summary>
    /// <param name="active">parameter to be set</param>
    public void SetAllActive(bool active)
    {
        // Toggles every direct child, which includes the buttons and the distance panels' parents,
        // plus any other child.
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(active);
        } 
    }

    /// <summary>
    /// Sets distance panels active only (without affecting the buttons)
    /// </summary>
    /// <param name="active">flag to be set</param>
    public void SetDistancePanelsActive(bool active)
    {
        _challengeOfflineDistance.transform.parent.gameObject.SetActive(active);
        _challengeTotalDistance.transform.parent.gameObject.SetActive(active);
    }

    /// <summary>
    /// Sets button active only
    /// </summary>
    /// <param name="active"></param>
    public void SetButtonsActive(bool active)
    {
        _logoBtnGo.SetActive(active);
        _leaderboardBtn.gameObject.SetActive(active);
    }

    /// <summary>
    /// Checks whether all altered gameobjects are active
    /// </summary>
    /// <returns>true if all active, false otherwise</returns>
    public bool AreAllActive()
    {
        bool result = true;
        // activeInHierarchy also turns false when this object or a parent is inactive, so this can
        // be false even right after SetAllActive(true).
        for (int i = 0; i < transform.childCount; ++i)
        {
            if (!transform.GetChild(i).gameObject.activeInHierarchy)
            {
                result = false;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Check whether buttons are active along
    /// </summary>
    /// <returns>true if set active, false otherwise</returns>
    public bool AreButtonsActive()
    {
        return _logoBtnGo.activeInHierarchy && _leaderboardBtn.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Checks whether distance panels are active or not
    /// </summary>
    /// <returns>true if set active, false otherwise</returns>
    public bool AreDistancePanelsActive()
    {
        // Checks the parents of the numeric fields, the same objects that SetDistancePanelsActive
        // toggles.
        return _challengeTotalDistance.transform.parent.gameObject.activeInHierarchy && _challengeOfflineDistance.transform.parent.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Gets offline distance data
    /// </summary>
    /// <returns>offline distance data</returns>
    public NumericData GetOfflineDistanceNumericData()
    {
        return _challengeOfflineDistance;
    }

    /// <summary>
    /// Gets total distance data
    /// </summary>
    /// <returns>total distance data</returns>
    public NumericData GetTotalDistanceNumericData()
    {
        return _challengeTotalDistance;
    }
}
