/*
 * Renders one reusable row of the session history list. UpdateItem stores the activity and writes
 * its date, duration, shot count and club count. One of SetPGAvailable, SetChallengeIcon or
 * SetGameImprovementIcon then picks the icon buttons to show. Each of these begins with
 * DisableAllIcons, so icons from an earlier fill of the row do not remain. The click handlers
 * raise the public callbacks with the stored activity's main id plus either its start time or a
 * fixed game rules type. UpdateItem must therefore run before any button is clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SessionHistoryItem : MonoBehaviour
{
    /// <summary>
    /// A translucent dark tint applied to an icon whose button is made non-interactable.
    /// </summary>
    private readonly Color greyColor = new Color(0.1f, 0.1f, 0.1f, 0.3f);

    [SerializeField]
    private Text _date;
    
    [SerializeField]
    private Text _duration;
    
    [SerializeField]
    private Text _shots;
    
    [SerializeField]
    private Text _clubs;

    [SerializeField]
    private GameObject _pgIcon;

    [SerializeField]
    private GameObject _fairwayIcon;

    [SerializeField]
    private GameObject _paHybridIcon;
    
    [SerializeField]
    private Image _ctpIcon;
    
    [SerializeField]
    private Image _ldIcon;
    
    [SerializeField]
    private Image _tpIcon;

    [SerializeField]
    private Image _saIcon;

    [SerializeField]
    private Image _bmIcon;
    
    [SerializeField]
    private Image _wmIcon;

    [SerializeField]
    private GameObject _pgIsNotAvailable;

    [SerializeField]
    private GameObject _isEvent;

    public Action<HistoryActivityData> OnActivityItemClick;
    public Action<int, DateTime> OnPGButtonClick;
    public Action<int, GameTypeModel.GAME_RULES_TYPE> OnChallengeButtonClick;
    public Action<int, DateTime> OnSAButtonClick;
    public Action<int, DateTime> OnBMButtonClick;
    public Action<int, DateTime> OnWmButtonClick;

    private HistoryActivityData _activityData;

    public void UpdateItem(HistoryActivityData activityData, int shotsCount)
    {
        _activityData = activityData;
        // The "g" pattern gives the general short date and time in the current localization
        // culture.
        _date.text = _activityData.StartTime.ToString("g", LocalizationManager.CurrentCultureInfo);
        _duration.text = CreateFormattedTimeEntry(_activityData.DurationInSeconds);
        _shots.text = shotsCount.ToString();
        // The club count is the length of the ClubsUsed array, not a count of distinct clubs among
        // the shots.
        _clubs.text = _activityData.ClubsUsed.Length.ToString();
    }

    /// <summary>
    /// Hides the practice icons, the event marker and the parent containers of the challenge and
    /// game-improvement icons. Only the next Set call decides what becomes visible.
    /// </summary>
    private void DisableAllIcons()
    {
        _pgIcon.transform.parent.gameObject.SetActive(false);
        _pgIcon.gameObject.SetActive(false);
        _fairwayIcon.gameObject.SetActive(false);
        _paHybridIcon.gameObject.SetActive(false);
        _isEvent.SetActive(false);

        _ctpIcon.transform.parent.gameObject.SetActive(false);
        _ldIcon.transform.parent.gameObject.SetActive(false);
        _tpIcon.transform.parent.gameObject.SetActive(false);

        _saIcon.transform.parent.gameObject.SetActive(false);
        _bmIcon.transform.parent.gameObject.SetActive(false);
        _wmIcon.transform.parent.gameObject.SetActive(false);

        _pgIsNotAvailable.SetActive(false);
    }

    public void SetPGAvailable(bool pgAvailable, bool fairwayAvailable)
    {
        DisableAllIcons();

        // The container shows if either flag is set. Practice alone shows the practice icon,
        // fairway alone shows the fairway icon, and both show the hybrid icon. When neither is
        // set, only the not-available marker shows.
        _pgIcon.transform.parent.gameObject.SetActive(pgAvailable || fairwayAvailable);
        _pgIcon.gameObject.SetActive(pgAvailable && !fairwayAvailable);
        _fairwayIcon.gameObject.SetActive(!pgAvailable && fairwayAvailable);
        _paHybridIcon.gameObject.SetActive(pgAvailable && fairwayAvailable);
        _pgIsNotAvailable.gameObject.SetActive(!pgAvailable && !fairwayAvailable);
    }

    public void SetChallengeIcon(GameTypeModel.GAME_RULES_TYPE challengeType, bool disableIcon, int gameModeFlag)
    {
        DisableAllIcons();
        // The event marker appears only when gameModeFlag is exactly 1.
        _isEvent.SetActive(gameModeFlag == 1);

        _ctpIcon.transform.parent.gameObject.SetActive(challengeType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin);
        _ldIcon.transform.parent.gameObject.SetActive(challengeType == GameTypeModel.GAME_RULES_TYPE.LongDrive);
        _tpIcon.transform.parent.gameObject.SetActive(challengeType == GameTypeModel.GAME_RULES_TYPE.Bullseye);

        // Only the icon matching challengeType can be greyed, and only when disableIcon is true.
        // That icon's button also becomes non-interactable. The other two icons are reset to white
        // and interactable even though their containers stay hidden.
        var displayCTP = (challengeType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin && disableIcon);
        _ctpIcon.color = displayCTP ? greyColor : Color.white;
        _ctpIcon.transform.parent.GetComponent<Button>().interactable = !displayCTP;

        var displayLD = (challengeType == GameTypeModel.GAME_RULES_TYPE.LongDrive && disableIcon);
        _ldIcon.color = displayLD ? greyColor : Color.white;
        _ldIcon.transform.parent.GetComponent<Button>().interactable = !displayLD;

        var displayTP = (challengeType == GameTypeModel.GAME_RULES_TYPE.Bullseye && disableIcon);
        _tpIcon.color = displayTP ? greyColor : Color.white;
        _tpIcon.transform.parent.GetComponent<Button>().interactable = !displayTP;
    }

    public void SetGameImprovementIcon(GameTypeModel.GAME_RULES_TYPE gameType, bool disableIcon)
    {
        DisableAllIcons();

        _saIcon.transform.parent.gameObject.SetActive(gameType == GameTypeModel.GAME_RULES_TYPE.SkillsAssessment);
        _bmIcon.transform.parent.gameObject.SetActive(gameType == GameTypeModel.GAME_RULES_TYPE.BagMapping);
        _wmIcon.transform.parent.gameObject.SetActive(gameType == GameTypeModel.GAME_RULES_TYPE.WedgeMatrix);

        // The same rule applies as for challenges: only the matching game type is greyed and made
        // non-interactable when disableIcon is set, and the rest are reset to white.
        var displaySA = (gameType == GameTypeModel.GAME_RULES_TYPE.SkillsAssessment && disableIcon);
        _saIcon.color = displaySA ? greyColor : Color.white;
        _saIcon.transform.parent.GetComponent<Button>().interactable = !displaySA;

        var displayBM = (gameType == GameTypeModel.GAME_RULES_TYPE.BagMapping && disableIcon);
        _bmIcon.color = displayBM ? greyColor : Color.white;
        _bmIcon.transform.parent.GetComponent<Button>().interactable = !displayBM;

        var displayWM = (gameType == GameTypeModel.GAME_RULES_TYPE.WedgeMatrix && disableIcon);
        _wmIcon.color = displayWM ? greyColor : Color.white;
        _wmIcon.transform.parent.GetComponent<Button>().interactable = !displayWM;
    }

    /// <summary>
    /// Seconds become whole minutes by integer division, clamped to at least 1, so 30 s and
    /// negative input both show 1 minute. Over 60 minutes the result shows hours:minutes, and over
    /// 1440 minutes a day count is added in front. For example, 5000 s is 83 min, shown as "1:23"
    /// with the hours label. 90000 s is 1500 min, which is 1 day plus 60 min, shown as "1 days /
    /// 1:0 hours". Minutes are not zero-padded. Exactly 60 minutes stays "60" with the minutes
    /// label.
    /// </summary>
    private string CreateFormattedTimeEntry(int seconds)
    {
        var result = Mathf.Clamp(seconds / 60, 1, int.MaxValue);

        string days;
        string hours;
        string minutes;

        if (result > 60)
        {
            if (result > 24 * 60)
            {
                var daysDigit = result / (24 * 60);
                var rest = result % (24 * 60);
                days = daysDigit.ToString();
                hours = (rest / 60).ToString();
                minutes = (rest % 60).ToString();
            }
            else
            {
                days = "";
                hours = (result / 60).ToString();
                minutes = (result % 60).ToString();
            }
        }
        else
        {
            days = "";
            hours = "";
            minutes = result.ToString();
        }

        // The days part and its separator appear only when days were computed. The unit label is
        // the hours label whenever an hours part exists, and the minutes label otherwise.
        return $"{(string.IsNullOrEmpty(days) ? "" : $"{days} {LocalizationManager.GetLocalizedString("ProfileHistory_Days")} / ")}" +
               $"{(string.IsNullOrEmpty(hours) ? "" : $"{hours}:")}{minutes} {(string.IsNullOrEmpty(hours) ? LocalizationManager.GetLocalizedString("ProfileHistory_Minutes") : LocalizationManager.GetLocalizedString("ProfileHistory_Hours"))}";
    }

    public void OnActivityButtonClick()
    {
        OnActivityItemClick?.Invoke(_activityData);
    }
    
    public void OnPGButtonClicked()
    {
        OnPGButtonClick?.Invoke(_activityData.MainActivityId, _activityData.StartTime);
    }
    
    /// <summary>
    /// The challenge handlers pass a fixed rules type for their icon rather than reading it from
    /// the stored activity.
    /// </summary>
    public void OnCTPButtonClicked()
    {
        OnChallengeButtonClick?.Invoke(_activityData.MainActivityId, GameTypeModel.GAME_RULES_TYPE.ClosestToPin);
    }
    
    public void OnLDButtonClicked()
    {
        OnChallengeButtonClick?.Invoke(_activityData.MainActivityId, GameTypeModel.GAME_RULES_TYPE.LongDrive);
    }

    public void OnTPButtonClicked()
    {
        OnChallengeButtonClick?.Invoke(_activityData.MainActivityId, GameTypeModel.GAME_RULES_TYPE.Bullseye);
    }

    public void OnSAButtonClicked()
    {
        OnSAButtonClick?.Invoke(_activityData.MainActivityId, _activityData.StartTime);
    }

    public void OnBMButtonClicked()
    {
        OnBMButtonClick?.Invoke(_activityData.MainActivityId, _activityData.StartTime);
    }

    public void OnWMButtonClicked()
    {
        OnWmButtonClick?.Invoke(_activityData.MainActivityId, _activityData.StartTime);
    }
}
