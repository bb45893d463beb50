using UnityEngine;

/// <summary>
/// The club selection popup. It opens at its own place, or beside the club data view when that
/// view asks for it.
/// </summary>
public class ClubSelectionPopup : UIScreen
{
    [SerializeField]
    private RectTransform _popup;

    [SerializeField]
    private RectTransform _clubDataViewAnchor;

    private Vector3 _defaultPosition;

    private void Awake()
    {
        _defaultPosition = _popup.position;
    }

    public override void Show()
    {
        base.Show();
        _popup.position = _defaultPosition;
    }

    public void InitClubPopupPosition()
    {
        _popup.position = _clubDataViewAnchor.position;
    }
}
