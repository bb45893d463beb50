/*
 * Icon shown for a club while it is dragged, displaying the image that matches the club's type.
 * Wood, driver and "Undefined" use the driver image. Iron and both wedges use the iron image.
 * Hybrid and putter have their own images. Any other type hides them all.
 */
using Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DraggableClubIconView : MonoBehaviour {
    [SerializeField] private Image _driverImage;
    [SerializeField] private Image _hybridImage;
    [SerializeField] private Image _ironImage;
    [SerializeField] private Image _putterImage;
    
    public void UpdateView(UserClub data) {
        // With null data, the previously shown icon stays unchanged.
        if (data == null) {
            return;
        }
        
        SetActiveClubIcon(data.ClubType);
    }
    
    private void SetActiveClubIcon(string clubType) {
        HideAllImages();

        switch (clubType) {
            case "Wood":
            case "Driver":
            case "Undefined":
                _driverImage.gameObject.SetActive(true);
                break;
            case "Hybrid":
                _hybridImage.gameObject.SetActive(true);
                break;
            case "Iron":
            case "Wedge":
            case "Sand Wedge":
                _ironImage.gameObject.SetActive(true);
                break;
            case "Putter":
                _putterImage.gameObject.SetActive(true);
                break;
        }
    }

    private void HideAllImages() {
        _driverImage.gameObject.SetActive(false);
        _hybridImage.gameObject.SetActive(false);
        _ironImage.gameObject.SetActive(false);
        _putterImage.gameObject.SetActive(false);
    }
}
