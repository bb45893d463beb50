/*
 * Shows one club's dispersion figure as a label over a colored bar, where the bar takes the club's
 * color and the label switches between a dark shade and white.
 */
using UnityEngine;
using UnityEngine.UI;

public class DispersionCirclesClubView : MonoBehaviour
{
    readonly Color _darkColor = new Color(0.165f, 0.1765f, 0.192f);

    [SerializeField] Text _dispersionValue;
    [SerializeField] Image _bottomImage;
    
    public void Show(bool show) => gameObject.SetActive(show);

    public void UpdateDispersionValue(string dispersionStr, int colorIndex)
    {
        _dispersionValue.text = dispersionStr;
        _bottomImage.color = Club.GetClubColorByIndex(colorIndex);
        
        // The bar is tinted from the raw index, but the text color is chosen from the adapted
        // index: adapted 0, 2 and 4 give the dark shade, 1, 3 and 5 give white, and any other
        // value leaves the text color unchanged.
        colorIndex = Club.GetAdaptedColorIndex(colorIndex);
        
        switch (colorIndex)
        {
            case 0:
            case 2:
            case 4:
                _dispersionValue.color = _darkColor;
                break;
            case 1:
            case 3:
            case 5:
                _dispersionValue.color = Color.white;
                break;
            default:
                break;
        }
    }
    
}
