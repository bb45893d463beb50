/*
 * Row view for choosing a club. It fills a toggle, a "brand model" label and a color swatch from
 * one ClubInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserClubSelectionItem : MonoBehaviour
{
    [SerializeField]
    private Image _clubColor;
    [SerializeField]
    private ClubSelectionToggle _clubToggle;
    [SerializeField]
    private Text _clubModel;

    public ClubInfo ClubInfo
    {
        get
        {
            // Read from the toggle, so it reflects whatever Init last passed in.
            return _clubToggle.ClubInfo;
        }
    }

    public ClubSelectionToggle ClubToggle
    {
        get
        {
            return _clubToggle;
        }
    }

    public void Init(ClubInfo clubInfo)
    {
        _clubToggle.Init(clubInfo);
	    _clubModel.text = clubInfo.ClubBrand + " " + clubInfo.ClubModel;
        _clubColor.color = Club.GetClubColorByType(clubInfo.ClubType);
    }
}
