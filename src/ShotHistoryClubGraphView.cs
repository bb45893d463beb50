/*
 * Fills a club header from one flight: the localized club name, a swing type label left empty for
 * Full swings, and the flight colour as the swatch.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShotHistoryClubGraphView : MonoBehaviour
{
    [SerializeField] private Text _clubName;
    [SerializeField] private Text _swingLength;
    [SerializeField] private Image _clubColor;

    public void UpdateView(TFlightData data)
    {
        _clubName.text = Club.GetLocalizedClubName(data.ClubInfo.ClubName);

        var swingType = (SwingTypes)data.swingLength;
        _swingLength.text = swingType == SwingTypes.Full ? "" : swingType.GetSwingTypeFullString();

        _clubColor.color = data.flightColor;
    }
}
