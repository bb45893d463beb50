using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pin on the range and the course pieces around it that each game mode shows or hides. The
/// markers toggle shows and hides the yard markers.
/// </summary>
public class PinView : MonoBehaviour
{
    public GameObject targetRings;
    public GameObject yardMarkers;
    public GameObject pinAndFlag;
    public GameObject theGreen;

    [SerializeField]
    private Toggle _markersToggle;

    public void Init(GameUIHolder gameUiHolder)
    {
        _markersToggle.onValueChanged.AddListener(yardMarkers.SetActive);
        SetToggleToMarkers();
    }

    /// <summary>
    /// Makes the markers toggle show whether the yard markers are out.
    /// </summary>
    public void SetToggleToMarkers()
    {
        _markersToggle.SetIsOnWithoutNotify(yardMarkers.activeSelf);
    }
}
