/*
 * View side of the battery panel, holding the references that BatteryPanelData writes to, plus
 * helpers for colour, light/dark style and canvas sorting. Independently, it mirrors
 * SkyProBLEManager's status on an indicator object and subscribes to its event only while enabled.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class BatteryPanelUI : MonoBehaviour
{
    private const int DefaultSortingOrder = 1;
    private const int OnTopSortingOrder = 20;
    
    public GameObject Root;
    public Slider BatteryLevel;
    public Text BatteryPercentage;
    public Image Charging;
    public Image BatteryIcon;
    public Image BatteryFill;
    
    [SerializeField] private Color _lowLevelColor;
    [SerializeField] private Color _goodLevelColor;
    [SerializeField] private GameObject _skyProIndicator;

    private Canvas _canvas;


    private void OnEnable()
    {
        SkyProBLEManager.OnStatusChanged += OnSkyProStatusChanged;
        // Syncs the indicator on enable, because the event only reports later changes.
        OnSkyProStatusChanged(SkyProBLEManager.IsRunning && SkyProBLEManager.IsReady);
    }

    private void OnDisable()
    {
        SkyProBLEManager.OnStatusChanged -= OnSkyProStatusChanged;
    }

    public void SetLightStyle()
    {
        Charging.color = Color.white;
        BatteryPercentage.color = Color.white;
    }
    
    public void SetDarkStyle()
    {
        Charging.color = Color.grey;
        BatteryPercentage.color = Color.grey;
    }

    /// <summary>
    /// The Canvas is looked up lazily and cached. If the object has none, the call does nothing.
    /// When on top, the canvas moves to the "Forest" layer at order 20; otherwise it goes to
    /// "Default" at order 1.
    /// </summary>
    public void MakeOnTop(bool onTop)
    {
        if (_canvas == null)
        {
            _canvas = GetComponent<Canvas>();
        }

        if (_canvas != null)
        {
            _canvas.sortingLayerName = onTop ? "Forest" : "Default";
            _canvas.sortingOrder = onTop ? OnTopSortingOrder : DefaultSortingOrder;
        }
    }

    public void SetLowLevelBattery()
    {
        // The chained assignment gives the icon and the fill the same colour.
        BatteryIcon.color = BatteryFill.color = _lowLevelColor;
    }

    public void SetGoodLevelBattery()
    {
        BatteryIcon.color = BatteryFill.color = _goodLevelColor;
    }


    private void OnSkyProStatusChanged(bool isReady)
    {
        // The indicator needs IsRunning at the moment of the event as well as the reported
        // readiness.
        _skyProIndicator.SetActive(SkyProBLEManager.IsRunning & isReady);
    }
}
