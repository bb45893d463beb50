/*
 * Shows a wedge matrix session's results as pages and can export them all to a PDF. Page 1 holds
 * the overall results, and each later page holds one point from a list sorted by carry or by
 * total, picked by the total toggle. Game data comes from a GameImprovementModel when one was
 * given, otherwise from data passed straight in. UpdateView builds both sorted lists once and
 * reuses them until Deinit clears them. The export coroutine goes to page 1, steps through every
 * point page, takes a screenshot of each graph and passes it to the export controller while a
 * slider shows progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class WedgeMatrixResultsView : UIScreen
{
    [SerializeField]
    private Text _dateLabel;
    [SerializeField] 
    private Text _pageLabel;
    [SerializeField]
    private Text _titleLabel;
    [SerializeField]
    private Button _prevButton;
    [SerializeField]
    private Button _nextButton;
    [SerializeField]
    private Toggle _carryToggle;
    [SerializeField]
    private Toggle _totalToggle;
    [SerializeField]
    private Button _exportButton;
    [SerializeField]
    private Slider _exportProgress;
    [SerializeField]
    private WedgeMatrixOverallResultsView _overallResults;
    [SerializeField]
    private WedgeMatrixIndividualResultsView _individualResults;
    [SerializeField]
    private GameObject _blockPanel;

    /// <summary>
    /// Page numbers start at 1: page 1 is the overall view, and page n shows sorted point n-2.
    /// </summary>
    private int _currentPage = 1;
    private WedgeMatrixGameData _gameData;
    /// <summary>
    /// The model's data wins whenever a model is set, so Init(WedgeMatrixGameData) has no visible
    /// effect after a model-based Init.
    /// </summary>
    private WedgeMatrixGameData GameData {
        get { return _gameImprovementModel == null ? _gameData : _gameImprovementModel.WedgeMatrixGameData; }
    }
    private IList<WedgeMatrixPointSetup> _sortedPointsCarry;
    private IList<WedgeMatrixPointSetup> _sortedPointsTotal;

    /// <summary>
    /// One page per point plus the overall page, so 4 points give 5 pages.
    /// </summary>
    private int MaxPageNumber {
        get { return GameData.Points.Count + 1; }
    }

    private readonly WaitForSeconds _waitHalfOForSeconds = new WaitForSeconds(.5f);
    private readonly WaitForSeconds _waitOneSecond = new WaitForSeconds(1);
    /// <summary>
    /// The Show methods set this and page changes clear it; WaitWhilePageIsDone polls it during
    /// export.
    /// </summary>
    private bool _pageIsDone = false;

    public void DestroyView() {
        Destroy(gameObject);
    }

    private void Start() {
        _exportButton.onClick.AddListener(OnPdfExportClicked);
        _carryToggle.onValueChanged.AddListener(OnCarryChanged);
        _prevButton.onClick.AddListener(OnPrevButtonClick);
        _nextButton.onClick.AddListener(OnNextButtonClick);
    }
    
    private GameImprovementModel _gameImprovementModel = null;
    public Action _onCloseClickedCallback = null;
    
    /// <summary>
    /// A null close callback hides the screen, but the view is still refreshed; the current page is
    /// not reset here.
    /// </summary>
    public void Init(GameImprovementModel gameImprovementModel, Action onCloseButtonClicked) {
        _gameImprovementModel = gameImprovementModel;
        _overallResults.Init(gameImprovementModel);
        _onCloseClickedCallback = onCloseButtonClicked;
        
        if (_onCloseClickedCallback == null) {
            Hide();
        }
        UpdateView();
    }
    
    /// <summary>
    /// With a callback, closing is handed to the caller and false is returned, so the page, toggles
    /// and cached lists stay as they are; otherwise state is reset and true is returned.
    /// </summary>
    public override bool OnClose()
    {
        if (_onCloseClickedCallback != null)
        {
            _onCloseClickedCallback?.Invoke();
            return false;
        }
        Deinit();
        return true;
    }

    public void Init(WedgeMatrixGameData gameData) {
        _gameData = gameData;
        _overallResults.Init(gameData);
        ResetPageNumber();
        UpdateView();
    }

    /// <summary>
    /// This puts the carry toggle back on and drops the cached sorted lists, so the next UpdateView
    /// sorts again.
    /// </summary>
    private void Deinit() {
        ResetPageNumber();
        _totalToggle.isOn = false;
        _carryToggle.isOn = true;
        _individualResults.CleanUp();
        _sortedPointsCarry.Clear();
        _sortedPointsCarry = null;
        _sortedPointsTotal.Clear();
        _sortedPointsTotal = null;
    }

    private void ResetPageNumber() {
        _currentPage = 1;
    }

    /// <summary>
    /// Only the carry toggle is listened to; the total toggle's state is read when the page is
    /// redrawn.
    /// </summary>
    private void OnCarryChanged(bool val) {
        UpdateView();
    }

    private void OnNextButtonClick() {
        if (_currentPage < MaxPageNumber) {
            _currentPage++;
            _pageIsDone = false;
            UpdateView();
        }
    }

    private void OnPrevButtonClick() {
        if (_currentPage > 1) {
            _currentPage--;
            _pageIsDone = false;
            UpdateView();
        }
    }

    private void UpdateView() {
        // The sorted lists are built only when one is missing, so later changes to the points show
        // up only after Deinit.
        if (_sortedPointsCarry == null || _sortedPointsTotal == null) {
            _sortedPointsCarry = GameData.GetSortedPoints(false);
            _sortedPointsTotal = GameData.GetSortedPoints(true);
        }
        
        bool nextButtonIsActive = _currentPage < MaxPageNumber;
        bool prevButtonIsActive = _currentPage > 1;

        _nextButton.interactable = nextButtonIsActive;
        // A disabled button's first child graphic is greyed to 0.4 so it looks inactive.
        _nextButton.transform.GetChild(0).GetComponent<Graphic>().color = nextButtonIsActive
            ? Color.white
            : new Color(.4f, .4f, .4f, 1);

        _prevButton.interactable = prevButtonIsActive;
        _prevButton.transform.GetChild(0).GetComponent<Graphic>().color = prevButtonIsActive
            ? Color.white
            : new Color(.4f, .4f, .4f, 1);

        _dateLabel.text = GameData.GameStartTime.ToString("D", LocalizationManager.CurrentCultureInfo).ToUpper();

        _pageLabel.SetLocalizedTextFormat("WedgeMatrix_PageOf", _currentPage , MaxPageNumber);
        
        if (_currentPage == 1) {
            ShowOverallResults();
        }
        else {
            ShowIndividualResults();
        }
    }

    private void ShowOverallResults() {
        ShowHideTotalCarryToggles(true);
        _titleLabel.SetLocalizedText("WedgeMatrix_OverallResults");
        _overallResults.UpdateView(_totalToggle.isOn);
        _individualResults.gameObject.SetActive(false);
        _overallResults.gameObject.SetActive(true);
        _pageIsDone = true;
    }

    private void ShowIndividualResults() {
        ShowHideTotalCarryToggles(false);
        // Page 2 maps to index 0; the total toggle chooses which sorted list the point comes from.
        WedgeMatrixPointSetup dataToShow = _totalToggle.isOn
            ? _sortedPointsTotal[_currentPage - 2]
            : _sortedPointsCarry[_currentPage - 2];
        // The title shows the point's 1-based number out of the point count, for example 2 of 4 on
        // page 3 with 4 points.
        _titleLabel.SetLocalizedTextFormat("WedgeMatrix_Club3", _currentPage - 1, MaxPageNumber - 1, Club.GetLocalizedClubName(dataToShow.ClubInfo.ClubName));
        _individualResults.UpdateView(dataToShow, _totalToggle.isOn);
        _overallResults.gameObject.SetActive(false);
        _individualResults.gameObject.SetActive(true);
        _pageIsDone = true;
    }

    private void ShowHideTotalCarryToggles(bool show) {
        _carryToggle.gameObject.SetActive(show);
        _totalToggle.gameObject.SetActive(show);
    }

    private void OnPdfExportClicked() {
        _exportProgress.gameObject.SetActive(true);
        // The slider stays visible until FinishExport hides it at the end of the coroutine.
        StartCoroutine(PdfExportProcess());
    }

    private IEnumerator PdfExportProcess() {
        _blockPanel.SetActive(true);
        // The steps are the points plus three. With 4 points there are 7 steps: progress starts at
        // 1/7, reaches 3/7 after the first point and 6/7 after the last, then goes to 1.
        int stepsCount = GameData.Points.Count + 3;
        UpdateExportProgress(1f / stepsCount);
        var exportController = new WmPdfExportController();

        // The game data export runs first and finishes before any page image is made.
        yield return StartCoroutine(exportController.ExportGameData(GameData, _totalToggle.isOn));

        Texture2D screenshot = null;
        WidgetScreenshotUGUI screenshotTool = GameObject.FindGameObjectWithTag("CameraUI")
                .GetComponent<WidgetScreenshotUGUI>();
        int pageNumber = 2;
        // When the controller is done with a page image, the callback drops the texture references
        // and unloads unused assets, so screenshots do not pile up in memory.
        Action<Texture2D, int, float> exportImageAction = (image, page, progress) => {
            exportController.ExportPageImage(image, page, () => {
                image = null;
                screenshot = null;
                Resources.UnloadUnusedAssets();
            });
            
            UpdateExportProgress(progress);
        };

        // The loop below moves forward with OnNextButtonClick, so it must start from page 1 to
        // visit pages 2 to last in order; the one-second wait lets the overall page settle.
        if (_currentPage != 1) {
            _currentPage = 1;
            UpdateView();
            yield return _waitOneSecond;
        }

        for (int i = 0; i < GameData.Points.Count; i++) {
            OnNextButtonClick();
            // Each screenshot waits until the new page has been drawn.
            yield return StartCoroutine(WaitWhilePageIsDone());
            yield return StartCoroutine(MakeScreenshotOf(screenshotTool, _individualResults.GraphTransform,
                tex => { screenshot = tex; }));
            exportImageAction(screenshot, pageNumber++, (i + 3f) / stepsCount);
        }
        // After export the view is left on page 1, not on the page the user was viewing.
        ResetPageNumber();
        UpdateView();

        UpdateExportProgress(1);
        yield return _waitHalfOForSeconds;
        _blockPanel.SetActive(false);
        exportController.SaveFinalDocument();
        FinishExport();
    }

    private IEnumerator WaitWhilePageIsDone() {
        // The do-while always waits at least half a second, even when the page is already done,
        // giving the UI time to render.
        do {
            yield return _waitHalfOForSeconds;
        } while (!_pageIsDone);
    }

    /// <summary>
    /// Turns the callback-based screenshot call into a coroutine by checking at each end of frame
    /// until the texture arrives, then passes it to resultAction.
    /// </summary>
    private IEnumerator MakeScreenshotOf(WidgetScreenshotUGUI screenshotComponent, RectTransform sourceTransform, Action<Texture2D> resultAction) {
        bool isComplete = false;
        Texture2D texture = null;
        screenshotComponent.MakeScreenshotOf(sourceTransform, tex => {
            texture = tex;
            isComplete = true;
        });

        while (!isComplete) {
            yield return new WaitForEndOfFrame();
        }
        resultAction(texture);
    }

    private void UpdateExportProgress(float progress) {
        _exportProgress.value = progress;
    }

    private void FinishExport() {
        _exportProgress.gameObject.SetActive(false);
    }
}
