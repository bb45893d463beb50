using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggle for one of the user's clubs; it reports its changes to the ClubSelectionToggleGroup
/// above it, which keeps at most one club selected.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class ClubSelectionToggle : MonoBehaviour
{
    private ClubSelectionToggleGroup _group;

    public ClubInfo ClubInfo { get; private set; }

    private void Awake()
    {
        _group = GetComponentInParent<ClubSelectionToggleGroup>();
        GetComponent<Toggle>().onValueChanged.AddListener(OnValueChanged);
    }

    public void Init(ClubInfo clubInfo)
    {
        ClubInfo = clubInfo;
    }

    /// <summary>
    /// Sets the toggle without telling the group; the group calls this to clear the previous club.
    /// </summary>
    public void SelectButton(bool select)
    {
        GetComponent<Toggle>().SetIsOnWithoutNotify(select);
    }

    private void OnValueChanged(bool isOn)
    {
        if (_group != null)
        {
            _group.OnToggled(this, isOn);
        }
    }
}
