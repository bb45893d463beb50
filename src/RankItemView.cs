using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the representation of a leaderboard item
/// and its labels
/// </summary>
public class RankItemView : MonoBehaviour
{
    /// <summary>
    /// Default header text keys
    /// </summary>
    private const string RankHeaderTxt = "ChallengesMisc_Rank";
    private const string DateHeaderTxt = "ChallengesMisc_Date";
    private const string DistanceHeaderTxt = "ChallengesMisc_Distance";
    private const string PinDistanceHeaderTxt = "ChallengesMisc_PinDistance";
    private const string PointsHeaderTxt = "ChallengesMisc_Points";
    private const string ScoreHeaderTxt = "ChallengesMisc_Score";
    private const string PlayerNameHeaderTxt = "ChallengesMisc_PlayerName";

    [SerializeField]
    private Text _rankTxt = null;
    [SerializeField]
    private Text _dateTxt = null;
    [SerializeField]
    private Text _distanceTxt = null;
    [SerializeField]
    private Text _pinDistanceTxt = null;
    [SerializeField]
    private Text _playerNameTxt = null;
    [SerializeField]
    private GameObject _bestScoreHighlightGo = null;

    /// <summary>
    /// The green component divides integers by a float, so 198 / 255f yields about 0.776, not zero.
    /// </summary>
    private readonly Color HeaderTextColor = new Color(140f / 255f, 198 / 255f, 2 / 255f);
    private readonly Color ItemTextColor = new Color(234 / 255f, 238 / 255f, 241 / 255f);

    private GAME_TYPE _currentGameType = GAME_TYPE.SINGLE_PLAYER;
    private CGameScoreCard _scoreCard;


    /// <summary>
    /// Inits this item
    /// </summary>
    /// <param name="isHeader">flag denoting whether this item is a header or not</param>
    /// <param name="scoreCard">score card this item represents</param>
    /// <param name="gameType">currend game type</param>
    public void Init(bool isHeader, CGameScoreCard scoreCard, GAME_TYPE gameType)
    {
        _currentGameType = gameType;
        _scoreCard = scoreCard;
        // Labels are set up before colouring; the colour is applied to every text, including any
        // text left inactive.
        SetUpLabels(isHeader);
        if (isHeader)
        {
            SetAppropriateTxtColor(HeaderTextColor);
        }
        else
        {
            SetAppropriateTxtColor(ItemTextColor);
        }
    }

    /// <summary>
    /// Sets the text color of all the items to <paramref name="color"/> 
    /// </summary>
    /// <param name="color">color to be set</param>
    private void SetAppropriateTxtColor(Color color)
    {
        // The chained assignment gives all five texts the same colour.
        _rankTxt.color = _dateTxt.color = _distanceTxt.color = _pinDistanceTxt.color = _playerNameTxt.color = color;
    }

    /// <summary>
    /// Sets the localized header texts for all columns
    /// </summary>
    /// <param name="overridePTDTxt">flag to override PinToDistance text key</param>
    /// <param name="overridePTDWith">string to override</param>
    private void SetHeaderTexts(bool overridePTDTxt = false, string overridePTDWith = "")
    {
        _rankTxt.SetLocalizedText(RankHeaderTxt);
        _dateTxt.SetLocalizedText(DateHeaderTxt);
        _distanceTxt.SetLocalizedText(DistanceHeaderTxt);
        _playerNameTxt.SetLocalizedText(PlayerNameHeaderTxt);
        // The pin distance column doubles as the points, score or distance column, so its header
        // key can be overridden.
        _pinDistanceTxt.SetLocalizedText(overridePTDTxt ? overridePTDWith : PinDistanceHeaderTxt);

    }

    /// <summary>
    /// Sets up labels
    /// </summary>
    /// <param name="isHeader"></param>
    private void SetUpLabels(bool isHeader)
    {
        switch (_currentGameType)
        {
            case GAME_TYPE.SINGLE_PLAYER:
                //single player row display settings provided by GUI
                switch (_scoreCard.pointsType)
                {
                    // Point-to-point gameplay
                    case CGameScoreCard.POINTS_TYPE.POINTS:
                        // Points share the pin distance column; SetPoints writes to that same
                        // text.
                        SetLabelsAvailability(true, true, true, true, false);
                        if (isHeader)
                        {
                            SetHeaderTexts(true, PointsHeaderTxt);
                        }
                        break;
                    // Closest to the pin gameplay
                    case CGameScoreCard.POINTS_TYPE.INCHES:
                        SetLabelsAvailability(true, true, true, true, false);
                        if (isHeader)
                        {
                            SetHeaderTexts();
                        }
                        break;
                    // Long Drive gameplay
                    case CGameScoreCard.POINTS_TYPE.YARDS:
                        // For long drive the distance column is hidden and the value goes into the
                        // pin distance column, under a distance header.
                        SetLabelsAvailability(true, true, false, true, false);
                        if (isHeader)
                        {
                            SetHeaderTexts(true, DistanceHeaderTxt);
                        }
                        break;
                    default:
                        break;
                }
                break;
            case GAME_TYPE.MULTI_PLAYER:
                //all display settings for leaderboard provided by GUI
                SetLabelsAvailability(true, false, false, true, true);
                if (isHeader)
                {
                    switch (_scoreCard.pointsType)
                    {
                        // Point-to-point gameplay
                        case CGameScoreCard.POINTS_TYPE.POINTS:
                            SetHeaderTexts(true, ScoreHeaderTxt);
                            break;
                        // Closest to the pin gameplay
                        case CGameScoreCard.POINTS_TYPE.INCHES:
                            SetHeaderTexts();
                            break;
                        // Long Drive gameplay
                        case CGameScoreCard.POINTS_TYPE.YARDS:
                            SetHeaderTexts(true, DistanceHeaderTxt);
                            break;
                        default:
                            break;
                    }
                }
                break;
            // Event rows only set visibility; header texts are left as they already were.
            case GAME_TYPE.EVENT:
                //all display settings for leaderboard provided by GUI
                SetLabelsAvailability(true, false, false, true, true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sets up labels activity
    /// </summary>
    /// <param name="rankActive">rank state to be set</param>
    /// <param name="dateActive">date state to be set</param>
    /// <param name="distanceActive">distance state to be set</param>
    /// <param name="pinDistanceActive">pin distance state to be set</param>
    /// <param name="playerNameActive">player name state to be set</param>
    private void SetLabelsAvailability(bool rankActive, bool dateActive, bool distanceActive, bool pinDistanceActive, bool playerNameActive)
    {
        _rankTxt.gameObject.SetActive(rankActive);
        _dateTxt.gameObject.SetActive(dateActive);
        _distanceTxt.gameObject.SetActive(distanceActive);
        _pinDistanceTxt.gameObject.SetActive(pinDistanceActive);
        _playerNameTxt.gameObject.SetActive(playerNameActive);
    }

    /// <summary>
    /// Resets all values 
    /// </summary>
    public void Reset()
    {
        // The rank is left out of this line because it may hold a localized key; ResetLocalization
        // clears that path instead.
        _dateTxt.text = _distanceTxt.text = _pinDistanceTxt.text = _playerNameTxt.text = string.Empty;
        _rankTxt.ResetLocalization();
    }

    /// <summary>
    /// Sets up the rank
    /// </summary>
    /// <param name="id">id of the entry</param>
    public void SetRank(int id)
    {
        _rankTxt.text = id.ToString();
    }

    /// <summary>
    /// Sets up the rank key
    /// </summary>
    /// <param name="id">key of the entry</param>
    public void SetRank(string id)
    {
        _rankTxt.SetLocalizedText(id);
    }

    /// <summary>
    /// Sets up the date
    /// </summary>
    /// <param name="date">date of the entry</param>
    public void SetDate(string date)
    {
        _dateTxt.text = date;
    }

    /// <summary>
    /// Sets up the distance
    /// </summary>
    /// <param name="distance">distance of the entry</param>
    public void SetDistance(string distance)
    {
        _distanceTxt.text = distance;
    }

    /// <summary>
    /// Sets up the pin distance
    /// </summary>
    /// <param name="pinDistance">pin distance of the entry</param>
    public void SetPinDistance(string pinDistance)
    {
        _pinDistanceTxt.text = pinDistance;
    }

    /// <summary>
    /// Sets up the points
    /// </summary>
    /// <param name="points">points of the entry</param>
    public void SetPoints(string points)
    {
        // Points have no text of their own; they overwrite the pin distance text.
        SetPinDistance(points);
    }

    /// <summary>
    /// Sets the player name
    /// </summary>
    /// <param name="playerName">player name of the entry</param>
    public void SetPlayerName(string playerName)
    {
        _playerNameTxt.text = playerName;
    }

    /// <summary>
    /// Marks this entry as the best one (differnet background color)
    /// </summary>
    /// <param name="highlight">flag to be set</param>
    public void HighlightAsBest(bool highlight)
    {
        _bestScoreHighlightGo.SetActive(highlight);
    }
        
    /// <summary>
    /// Clones itself
    /// </summary>
    /// <param name="reset">flag denoting whether the clone should be reset</param>
    /// <returns>cloned itself</returns>
    public RankItemView CloneItself(bool reset = false)
    {
        // The clone goes under the same parent as this item, so it lines up as a sibling in the
        // layout.
        GameObject clonedGo = Instantiate(gameObject, transform.parent);
        // Activated explicitly because the template object may be kept inactive.
        clonedGo.SetActive(true);
        RankItemView newItem = clonedGo.GetComponent<RankItemView>();
        if (reset)
        {
            newItem.Reset();
        }
        return newItem;
    }
}
