/*
 * Shows one club row in the results and reports the row's Toggle changes together with that club's
 * point setup. Setup shows the name, average total or carry distance with its short unit, and the
 * colour, and enables the toggle. Reset hides these, shows the N/A label and switches the toggle
 * off and non-interactive.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class BagMappingResultsClubView : MonoBehaviour
{
    [SerializeField] private Image _clubColorSprite;
    [SerializeField] private Text _clubNameLabel;
    [SerializeField] private Text _avgDistanceLabel;
    [SerializeField] private Text _naLabel;

    private BagMappingPointSetup _pointSetup;
    private Toggle _toggle;
    public Action<bool, BagMappingPointSetup> OnToggled;
    /// <summary>
    /// Caches GetComponent on first use; RequireComponent keeps a Toggle on the object.
    /// </summary>
    private Toggle Toggle
    {
        get
        {
            if (_toggle == null)
            {
                _toggle = GetComponent<Toggle>();
            }
            return _toggle;
        }
    }

    private void Awake()
    {
        Toggle?.onValueChanged.AddListener(OnToggleChanged);
    }

    private void OnDestroy()
    {
        Toggle?.onValueChanged.RemoveListener(OnToggleChanged);
    }

    public void Setup(BagMappingPointSetup setup, Color clubColor, bool isTotal)
    {
        _pointSetup = setup;
        
        _clubColorSprite.gameObject.SetActive(true);
        _avgDistanceLabel.gameObject.SetActive(true);
        _naLabel.gameObject.SetActive(false);
        _clubNameLabel.gameObject.SetActive(true);
        _clubNameLabel.text = Club.GetLocalizedClubName(setup.ClubInfo.ClubName);

        // Reading these averages triggers Calculate on the setup if its shots changed.
        var distance = isTotal ? setup.AvgTotal : setup.AvgCarry;
        _avgDistanceLabel.text = string.Format("{0} {1}", distance, UnitsConverter.CurrentDistanceUnitsShort);
        _clubColorSprite.color = clubColor;

        if (Toggle != null)
        {
            Toggle.interactable = true;
        }
    }

    public void Reset()
    {
        _clubColorSprite.gameObject.SetActive(false);
        _avgDistanceLabel.gameObject.SetActive(false);
        _naLabel.gameObject.SetActive(true);
        _clubNameLabel.gameObject.SetActive(false);
        _pointSetup = null;
        
        if (Toggle != null)
        {
            Toggle.interactable = false;
            // _pointSetup is cleared before this, so the change event fired by switching off is
            // not passed to OnToggled.
            Toggle.isOn = false;
        }
    }

    /// <summary>
    /// Changes are ignored while no setup is assigned.
    /// </summary>
    private void OnToggleChanged(bool isOn)
    {
        if (OnToggled != null && _pointSetup != null)
        {
            OnToggled(Toggle.isOn, _pointSetup);
        }
    }
}
