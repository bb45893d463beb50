/*
 * This screen exports a session's shot history as either CSV or PDF. A slider is used as a
 * two-state switch whose value is saved in PlayerPrefs. InitShow fills the labels and stores the
 * session data, and the export button then runs the exporter picked by the switch. A timed
 * progress coroutine hides the screen afterwards, but waits on the PDF coroutine first if one was
 * started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShotsHistoryExportView : UIScreen
{
    [SerializeField] private Text _activityType = default;
    [SerializeField] private Text _activityDate = default;
    [SerializeField] private InputField _playerNameInput = default;
    [SerializeField] private InputField _notesInput = default;
    [SerializeField] private Slider _exportTypeToggle = default;
    [SerializeField] private Slider _exportProgress = default;
    [SerializeField] private Button _closeButton = default;
    [SerializeField] private Button _exportButton = default;
    private bool _isCsvEnabled = false;
    /// <summary>
    /// This is set only by InitShow, so InitShow must run before an export.
    /// </summary>
    private List<SessionDataSort> _sessionDataSort = default;
    /// <summary>
    /// This holds the running PDF export so that ExportProgressBarUpdate can yield on it before
    /// deactivating the screen.
    /// </summary>
    private Coroutine _pdfExport = default;
    private const string IsCsvKey = "IsCsvEnabled";

    private void Awake()
    {
        // The first EventTrigger entry flips the slider between 0 and 1 and saves the result, so
        // the switch never stays at an in-between value.
        _exportTypeToggle.GetComponent<EventTrigger>().triggers[0].callback.AddListener((arg0) =>
        {
            //1.Update value
            _exportTypeToggle.value = (_exportTypeToggle.value >= 1f) ? 0f : 1f;
            //2.Update stored value
            ExportTypeToggleChanged();
        });
        // The saved value is restored on load; a value of 1 or more selects CSV and anything lower
        // selects PDF.
        _exportTypeToggle.value = PlayerPrefs.GetFloat(IsCsvKey, 0);
        _isCsvEnabled = _exportTypeToggle.value >= 1f;
        _closeButton.onClick.AddListener(OnCloseButtonClicked);
        _exportButton.onClick.AddListener(StartExport);
    }

    public void InitShow(string activityType, string activityDate, string playerName, List<SessionDataSort> sessionDataSort)
    {
        // Any localization on the activity label is reset before the given text is assigned to it
        // directly.
        _activityType.ResetLocalization();
        _activityType.text = activityType;
        _activityDate.text = activityDate;
        _playerNameInput.text = playerName;
        _sessionDataSort = sessionDataSort;
    }

    public override void Show()
    {
        gameObject.SetActive(true);
    }

    public void StartExport()
    {
        // The bar is timed, not driven by export work. It goes to half now, full after 0.5 s, is
        // cleared 1 s later and the screen hides 0.1 s after that, once any PDF export has finished.
        _pdfExport = null;
        UpdateProgress(0.5f);
        StartCoroutine(ExportProgressBarUpdate());
        
        if (_isCsvEnabled)
        {
            // The CSV export runs synchronously here, so only the timed bar delays hiding the
            // screen.
            new ShotsHistoryCsvExport().Export(_activityType.text, _activityDate.text, _playerNameInput.text, _notesInput.text, _sessionDataSort);
            return;
        }
        
        _pdfExport = StartCoroutine(new ShotsHistoryPdfExportController().ExportShotsHistory(_activityType.text, _activityDate.text, _playerNameInput.text, _notesInput.text, _sessionDataSort));
    }

    void ExportTypeToggleChanged()
    {
        _isCsvEnabled = _exportTypeToggle.value >= 1f;
        // The raw slider value is saved, and Awake reads it back under the same key.
        PlayerPrefs.SetFloat(IsCsvKey, _exportTypeToggle.value);
    }

    IEnumerator ExportProgressBarUpdate()
    {
        yield return new WaitForSeconds(0.5f);
        UpdateProgress(1f);
        yield return new WaitForSeconds(1);
        _exportProgress.value = 0f;
        yield return new WaitForSeconds(0.1f);
        if (_pdfExport != null)
        {
            yield return _pdfExport;
        }
        // Closing here deactivates the GameObject directly instead of calling Hide as the close
        // button does.
        gameObject.SetActive(false);
    }

    void UpdateProgress(float progress)
    {
        _exportProgress.value = progress;
    }

    void OnCloseButtonClicked()
    {
        Hide();
    }
}
