#if !UNITY_EDITOR || !UNITY_WEBGL
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class SkillAssessmentPerformanceView : UIScreen
{
    [SerializeField]
    private Button _prevTargetButton;
    [SerializeField]
    private Button _nextTargetButton;
    [SerializeField]
    private Button _pdfExportButton;
    [SerializeField]
    private Slider _pdfExportProgress;
    [SerializeField]
    private Text _dateLabel;
    [SerializeField]
    private Text _targetNumberLabel;
    [SerializeField]
    private SAPerformanceIndividualView _targetPerformanceView;
    [SerializeField]
    private SAPerformanceOverview _finalOverview;
    [SerializeField]
    private GameObject _blockPanel;

    private int _currentPage = 1;
    private IList<SkillAssessmentTargetSetup> _targets;
    private GameImprovementModel _gameImprovementModel;
    private SAGameData _gameData;
    private Action _onCloseClickedCallback;

    private IList<SkillAssessmentTargetSetup> Targets
    {
        get
        {
            if (_gameImprovementModel?.SkillsAssessmentGameData == null)
            {
                return _targets;
            }

            return _gameImprovementModel?.SkillsAssessmentGameData.Targets;
        }
    }
    
    private bool IsSACompleted => _gameImprovementModel?.IsGameCompleted ?? false;

    private void OnEnable()
    {
        UpdateView();
    }

    private void Start()
    {
        if (_prevTargetButton != null)
        {
            _prevTargetButton.onClick.AddListener(OnPrevPageClick);
        }

        if (_nextTargetButton != null)
        {
            _nextTargetButton.onClick.AddListener(OnNextPageClick);
        }

        _pdfExportButton.onClick.AddListener(OnPdfExportButtonClick);
    }

    public void Init(GameImprovementModel gameImprovementModel, Action onCloseClickedCallback)
    {
        _gameImprovementModel = gameImprovementModel;
        _gameData = _gameImprovementModel?.SkillsAssessmentGameData;
        _onCloseClickedCallback = onCloseClickedCallback;
        UpdateView();
    }

    public override bool OnClose()
    {
        if (_onCloseClickedCallback != null)
        {
            _onCloseClickedCallback?.Invoke();
            return false;
        }

        return true;
    }

    public void Init(SAGameData gameData)
    {
        _targets = gameData.Targets;
        _gameData = gameData;
        ResetPageNumber();
        UpdateView();
    }

    public void Deinit()
    {
        ResetPageNumber();
        _finalOverview.Deinit();
    }

    public void DestroyView()
    {
        Destroy(gameObject);
    }

    public void ResetPageNumber()
    {
        _currentPage = 1;
    }

    public void HideViewWhenStartedNewGame()
    {
        gameObject.SetActive(false);
    }

    private IEnumerator PdfExportProcess(Action<SAGameData, Texture2D[]> processResultAction, Action<float> updateProgressAction)
    {
        _blockPanel.SetActive(true);
        if (_currentPage != 1)
        {
            ResetPageNumber();
            UpdateView();
            yield return new WaitForSeconds(1f);
        }

        int stepsCount = _gameData.Targets.Count + 2;
        Action<float> updateProgress = (f) =>
        {
            updateProgressAction?.Invoke(f);
        };

        List<Texture2D> graphScreenshots = new List<Texture2D>();
        WidgetScreenshotUGUI screenshot = GameObject.FindGameObjectWithTag("CameraUI").GetComponent<WidgetScreenshotUGUI>();
        yield return StartCoroutine(MakeScreenshotOf(screenshot, _finalOverview.GraphTransform, (tex) =>
        {
            graphScreenshots.Add(tex);
        }));
        updateProgress.Invoke((1f) / stepsCount);

        for (int i = 0; i < _gameData.Targets.Count; i++)
        {
            OnNextPageClick();
            yield return new WaitForSeconds(1f);
            yield return StartCoroutine(MakeScreenshotOf(screenshot, _targetPerformanceView.GraphTransform, (tex) =>
            {
                graphScreenshots.Add(tex);
            }));
            updateProgress.Invoke((i + 2f) / stepsCount);
        }
        ResetPageNumber();
        UpdateView();
        updateProgress.Invoke(1f);
        yield return new WaitForSeconds(0.5f);
        _blockPanel.SetActive(false);
        processResultAction.Invoke(_gameData, graphScreenshots.ToArray());
    }

    private IEnumerator MakeScreenshotOf(WidgetScreenshotUGUI screenshotComponent, RectTransform sourceTransform, Action<Texture2D> resultAction)
    {
        bool isComplete = false;
        Texture2D texture = null;
        screenshotComponent.MakeScreenshotOf(sourceTransform, (tex) =>
        {
            texture = tex;
            isComplete = true;
        });

        while (isComplete == false)
        {
            yield return new WaitForEndOfFrame();
        }

        resultAction.Invoke(texture);
    }

    private void OnNextPageClick()
    {
        if (Targets != null && Targets.Count > 0 && _currentPage < GetMaxPageNumber())
        {
            ++_currentPage;
            UpdateView();
        }
    }

    private void OnPrevPageClick()
    {
        if (Targets != null && Targets.Count > 0 && _currentPage > 1)
        {
            --_currentPage;
            UpdateView();
        }
    }

    private void UpdateView()
    {
        var nextInteractable = _currentPage < GetMaxPageNumber();
        var prevInteractable = _currentPage > 1;
        _nextTargetButton.interactable = nextInteractable;
        _nextTargetButton.transform.GetChild(0).GetComponent<Graphic>().color = nextInteractable ? Color.white : new Color(0.4f, 0.4f, 0.4f);
        _prevTargetButton.interactable = prevInteractable;
        _prevTargetButton.transform.GetChild(0).GetComponent<Graphic>().color = prevInteractable ? Color.white : new Color(0.4f, 0.4f, 0.4f);

        if (Targets == null)
        {
            _targetPerformanceView.gameObject.SetActive(false);
            _finalOverview.gameObject.SetActive(false);
            _dateLabel.text = "";
            _targetNumberLabel.text = "";
            _targetPerformanceView.Init(null, 0);
            return;
        }

        _dateLabel.text = _gameData.GameStartTime.ToString("D", LocalizationManager.CurrentCultureInfo).ToUpper();
        _targetNumberLabel.SetLocalizedTextFormat("SkillsAssessment_PageOf", _currentPage, GetMaxPageNumber());
        if (_currentPage == 1)
        {
            ShowFinalOverview();
            return;
        }

        ShowTargetPerformance();
    }

    private void ShowFinalOverview()
    {
        _finalOverview.Init(_gameData);
        _targetPerformanceView.gameObject.SetActive(false);
        _finalOverview.gameObject.SetActive(true);
    }

    private void ShowTargetPerformance()
    {
        _targetPerformanceView.Init(Targets[GetTargetIndex()], GetTargetIndex() + 1);
        _finalOverview.gameObject.SetActive(false);
        _targetPerformanceView.gameObject.SetActive(true);
    }

    private int GetMaxPageNumber()
    {
        if (Targets == null)
        {
            return 0;
        }
        return Targets.Count + 1;
    }

    private int GetTargetIndex()
    {
        if (Targets == null)
        {
            return 0;
        }
        return _currentPage - 2;
    }

    private void OnPdfExportButtonClick()
    {
        _pdfExportProgress.gameObject.SetActive(true);
        StartCoroutine(PdfExportProcess(PdfExportProcessResultAction, UpdateExportProgress));
    }

    private void PdfExportProcessResultAction(SAGameData saGameData, Texture2D[] texture2Ds)
    {
        var exportSkillAssessmentController = new SaPdfExportController();
        StartCoroutine(exportSkillAssessmentController.ExportSAGame(saGameData, texture2Ds, FinishExport));
    }

    private void UpdateExportProgress(float progress)
    {
        _pdfExportProgress.value = progress;
    }

    private void FinishExport()
    {
        _pdfExportProgress.gameObject.SetActive(false);
    }
}

#endif
