using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One club in the club selection panel: shows the club's name, and its brand and model when it
/// is a user's club, and reports the club when clicked.
/// </summary>
[RequireComponent(typeof(Button))]
public class ClubButton : MonoBehaviour
{
    [SerializeField] private Text _clubNameLabel;
    [SerializeField] private Text _clubBrandModelLabel;

    private const int MaxBrandModelLength = 16;

    public Action<ClubInfo> OnClick;

    public ClubInfo ClubInfo { get; private set; }

    public bool Interactable
    {
        set { GetComponent<Button>().interactable = value; }
    }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnButtonClick);
    }

    public void Init(ClubInfo clubInfo)
    {
        ClubInfo = clubInfo;
        _clubNameLabel.text = Club.GetLocalizedClubName(clubInfo.ClubName);
        _clubBrandModelLabel.text = clubInfo.GetLimitedBrandModelString(MaxBrandModelLength).Trim();
    }

    /// <summary>
    /// Leaves the button blank; a click then reports nothing.
    /// </summary>
    public void Deinit()
    {
        ClubInfo = default(ClubInfo);
        OnClick = null;
        _clubNameLabel.text = string.Empty;
        _clubBrandModelLabel.text = string.Empty;
    }

    private void OnButtonClick()
    {
        OnClick?.Invoke(ClubInfo);
    }
}
