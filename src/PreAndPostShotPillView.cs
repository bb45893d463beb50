using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pill that shows the distance to the pin before a challenge shot and the result after it.
/// Long drive reports its result already in display units; the others give yards.
/// </summary>
public class PreAndPostShotPillView : MonoBehaviour
{
    [SerializeField]
    private Text _distance;
    [SerializeField]
    private GameObject _preShotLabel;
    [SerializeField]
    private GameObject _postShotLabel;

    private GameTypeModel.GAME_RULES_TYPE _gameType;

    public void Setup(GameTypeModel.GAME_RULES_TYPE gameType)
    {
        _gameType = gameType;
    }

    public void Display(bool isPreShot, float distance)
    {
        gameObject.SetActive(true);
        _preShotLabel.SetActive(isPreShot);
        _postShotLabel.SetActive(!isPreShot);
        float shown = _gameType == GameTypeModel.GAME_RULES_TYPE.LongDrive ? distance : UnitsConverter.Instance.GetDistance(distance);
        _distance.text = $"{Mathf.RoundToInt(shown)} {UnitsConverter.CurrentDistanceUnitsShort}";
    }
}
