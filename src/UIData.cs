using UnityEngine;

/// <summary>
/// Holds the app-wide popups and panels. The first one lives across scene loads; a copy from a
/// later scene removes itself. The panels' timers run from its Update.
/// </summary>
public class UIData : MonoSingleton<UIData>
{
    public MenuPopupData MenuPopupData = new MenuPopupData();
    public UpgradeRequiredWindowData UpgradeRequiredWindowData = new UpgradeRequiredWindowData();
    public BatteryPanelData BatteryPanelData = new BatteryPanelData();
    public EvaluationPeriodWindowData EvaluationPeriodWindowData = new EvaluationPeriodWindowData();

    private void Awake()
    {
        if (Singleton != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        EvaluationPeriodWindowData.Ui.BackgroundButton.onClick.AddListener(EvaluationPeriodWindowData.OnBackgroundButtonClicked);
    }

    private void Update()
    {
        BatteryPanelData.Update();
        EvaluationPeriodWindowData.Update();
        UpgradeRequiredWindowData.Update();
    }

    /// <summary>
    /// Called before a scene change. Only the upgrade hint is closed: queued messages (such as
    /// the offline-use block) must still be answered, and the evaluation notice closes by its own
    /// rules.
    /// </summary>
    public void ClearAll()
    {
        UpgradeRequiredWindowData.Hide();
    }
}
