using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the representation of a score of a shot in a 3 shot challenge
/// </summary>
public class ShotItemView : MonoBehaviour
{
    /// <summary>
    /// Formatted text dependent of the shot number
    /// </summary>
    private const string ShotHeaderFormat = "ChallengesMisc_Shot";
    /// <summary>
    /// Total shot key
    /// </summary>
    private const string TotalHeader = "TOTAL";
    /// <summary>
    /// General shot score format
    /// </summary>
    private const string ShotScoreFormat = "{0}";
    /// <summary>
    /// Pivot of the score
    /// </summary>
    private const float PivotXWhenUnitsAreShown = 0.5f;
    /// <summary>
    /// Default pivot for all the units
    /// </summary>
    private const float DefaultUnitsPivot = 0.5f;

    [SerializeField]
    private GameObject _bestShotHighlightGo = null;
    [SerializeField]
    private Text _shotNumberTxt = null;
    [SerializeField]
    private Text _shotScoreTxt = null;
    [SerializeField]
    private Text _shotScoreUnitsTxt = null;
    [SerializeField]
    private Font _thinFont = null;
    [SerializeField]
    private Font _boldFont = null;
    [SerializeField]
    private GameObject _rightDividerGo = null;

    /// <summary>
    /// Marks this shot as the best one
    /// </summary>
    /// <param name="status">status to be set</param>
    public void MarkBestShot(bool status)
    {
        _bestShotHighlightGo.SetActive(status);
    }

    /// <summary>
    /// Sets specified shot number
    /// </summary>
    /// <param name="shotNumber">number to be set</param>
    /// <param name="total">flag to display Total</param>
    public void SetShotNumber(int shotNumber, bool total = false)
    {
        // The shot header key is a format string that takes the shot number, for example shot 2
        // becomes its localized text with 2 filled in.
        _shotNumberTxt.SetLocalizedText(total ? TotalHeader : string.Format(LocalizationManager.GetLocalizedString(ShotHeaderFormat), shotNumber));
    }

    /// <summary>
    /// Sets specified score
    /// </summary>
    /// <param name="scoreString">score to be set</param>
    /// <param name="pointsType">game mode of the score</param>
    /// <param name="isTotal">flag to set proper font</param>    
    public void SetScore(string scoreString, CGameScoreCard.POINTS_TYPE pointsType, bool isTotal = false)
    {
        switch (pointsType)
        {
            case CGameScoreCard.POINTS_TYPE.YARDS:
                // A long drive score of exactly "0" is shown as the out-of-bounds key with no
                // units; "0.0" would not match.
                if (scoreString.Equals("0"))
                {
                    _shotScoreTxt.GetComponent<RectTransform>().pivot = new Vector2(DefaultUnitsPivot, DefaultUnitsPivot);
                    _shotScoreTxt.SetLocalizedText("ChallengesMisc_Ob");
                    _shotScoreUnitsTxt.text = string.Empty;
                }
                else
                {
                    _shotScoreTxt.GetComponent<RectTransform>().pivot = new Vector2(DefaultUnitsPivot, DefaultUnitsPivot);
                    // Localization has to be cleared before plain text is written, or the
                    // localized key could overwrite it.
                    _shotScoreTxt.ResetLocalization();
                    _shotScoreTxt.text = scoreString;
                    _shotScoreUnitsTxt.text = UnitsConverter.CurrentDistanceUnitsShort;
                }
                break;
            case CGameScoreCard.POINTS_TYPE.POINTS:
                _shotScoreTxt.GetComponent<RectTransform>().pivot = new Vector2(DefaultUnitsPivot, DefaultUnitsPivot);
                _shotScoreTxt.ResetLocalization();
                _shotScoreTxt.text = string.Format(ShotScoreFormat, scoreString);
                _shotScoreUnitsTxt.SetLocalizedText("ChallengesMisc_Pts");
                break;
            case CGameScoreCard.POINTS_TYPE.INCHES:
                _shotScoreTxt.GetComponent<RectTransform>().pivot = new Vector2(DefaultUnitsPivot, DefaultUnitsPivot);
                _shotScoreTxt.ResetLocalization();
                _shotScoreTxt.text = string.Format(ShotScoreFormat, scoreString);
                _shotScoreUnitsTxt.text = string.Empty;
                break;
        }
        // Font is set for every points type, even one that is not handled by the switch above.
        _shotScoreTxt.font = _shotScoreUnitsTxt.font = isTotal ? _boldFont : _thinFont;
    }

  
    /// <summary>
    /// Enables right divider
    /// </summary>
    public void EnableRightDivider()
    {
        // The divider is optional in the prefab, so it may be left unassigned.
        if (_rightDividerGo != null)
        {
            _rightDividerGo.SetActive(true);
        }
    }

    /// <summary>
    /// Clones itself
    /// </summary>
    /// <param name="reset">flag denoting whether the clone should be reset</param>
    /// <returns>cloned itself</returns>
    public ShotItemView CloneItself(bool reset = false)
    {
        GameObject clonedGo = Instantiate(gameObject, transform.parent);
        clonedGo.SetActive(true);
        ShotItemView newItem = clonedGo.GetComponent<ShotItemView>();
        if (reset)
        {
            newItem.Reset();
        }
        return newItem;
    }

    /// <summary>
    /// Resets all values
    /// </summary>
    public void Reset()
    {
        _shotScoreTxt.text = string.Empty;
        _shotScoreUnitsTxt.text = string.Empty;
        MarkBestShot(false);
    }
}
