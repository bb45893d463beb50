/*
 * Shows the results of a bag mapping game as numbered pages and exports them all to a PDF. Page 1
 * draws the side view of the final results, page 2 the top view, and each later page shows one
 * point from SortedPoints in the individual view. The next and previous buttons move _currentPage,
 * and UpdateView redraws the screen from it. Game data comes from the improvement model when one
 * is given, and otherwise from the data passed to Init. Export walks the pages in order,
 * screenshots each graph and hands it to BmPdfExportController, using _pageIsDone to know when an
 * individual page has finished drawing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BagMappingResultsView : UIScreen
{
    [SerializeField] private Button _prevPointButton;
    [SerializeField] private Button _nextPointButton;
    [SerializeField] private Button _exportButton;

    [SerializeField] private Text _pointDate;
    [SerializeField] private Text _pointNumberLabel;

    [SerializeField] private BagMappingIndividualResultsView _individualView;
    [SerializeField] private BagMappingSideFinalResultsView _sideFinalOverview;
    [SerializeField] private BagMappingTopFinalResultsView _topFinalOverview;

    [SerializeField] private Toggle _totalToggle;
    [SerializeField] private Toggle _carryToggle;

    [SerializeField] private Slider _pdfExportProgressBar;
    [SerializeField] private GameObject _blockPanel;

    private readonly WaitForSeconds _waitHalfOForSeconds = new WaitForSeconds(0.5f);
    private readonly WaitForSeconds _waitOneSecond = new WaitForSeconds(1f);

    private int _currentPage = 1;
    private BagMappingGameData _gameData;
    private GameImprovementModel _gameImprovementModel;
    private System.Action _onCloseClickedCallback;
    /// <summary>
    /// Set to false by every page change until the new page reports that it is drawn. Overview
    /// pages set it at once, and individual pages set it through the callback given to the
    /// individual view. Export waits on it.
    /// </summary>
    private bool _pageIsDone = false;

    /// <summary>
    /// These properties prefer the model's game data and fall back to the data passed to Init.
    /// </summary>
    private IList<BagMappingPointSetup> Points => _gameImprovementModel?.BagMappingGameData != null ? _gameImprovementModel?.BagMappingGameData.Points : _gameData.Points;
    private IList<BagMappingPointSetup> SortedPoints => _gameImprovementModel?.BagMappingGameData != null ? _gameImprovementModel.BagMappingGameData.SortedPoints : _gameData.SortedPoints;
    private BagMappingGameData GameData => _gameImprovementModel != null ? _gameImprovementModel.BagMappingGameData : _gameData;
    /// <summary>
    /// Without a model the game counts as completed, which adds the two final-result pages.
    /// </summary>
    private bool IsGameCompleted => _gameImprovementModel == null || _gameImprovementModel.IsGameCompleted;

    public void HideViewWhenStartedNewGame()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Listeners are removed before they are added, so calling Init again leaves one handler per
    /// button. The total toggle is set from the game data before the first redraw.
    /// </summary>
    public void Init(BagMappingGameData gameData, GameImprovementModel gameImprovementModel, System.Action onCloseButtonClicked)
    {
        _gameData = gameData;
        _gameImprovementModel = gameImprovementModel;

        GameData.OnIsTotalChanged += OnIsTotalChanged;

        _prevPointButton.onClick.RemoveAllListeners();
        _nextPointButton.onClick.RemoveAllListeners();
        _exportButton.onClick.RemoveAllListeners();

        _prevPointButton.onClick.AddListener(OnPrevPageClick);
        _nextPointButton.onClick.AddListener(OnNextPageClick);
        _exportButton.onClick.AddListener(OnExportButtonClick);

        _onCloseClickedCallback = onCloseButtonClicked;

        if (GameData != null)
        {
            _totalToggle.isOn = GameData.IsTotalSelected;
        }
        UpdateView();
        ResetPageNumber();
    }

    /// <summary>
    /// When a close callback was given, closing is handed to it and false is returned. With no
    /// callback, true is returned.
    /// </summary>
    public override bool OnClose()
    {
        if (_onCloseClickedCallback != null)
        {
            _onCloseClickedCallback?.Invoke();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs from OnDisable. It returns to page 1, turns total off and carry on, and clears the
    /// three sub-views, so the next showing starts fresh.
    /// </summary>
    private void Deinit()
    {
        ResetPageNumber();
        _totalToggle.isOn = false;
        _carryToggle.isOn = true;

        _individualView.Deinit();
        _sideFinalOverview.Deinit();
        _topFinalOverview.Deinit();
    }

    public void ResetPageNumber()
    {
        _currentPage = 1;
    }

    /// <summary>
    /// The carry listener is attached only while the screen is enabled and is removed in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        _carryToggle.onValueChanged.AddListener(OnCarryChanged);
    }

    private void OnDisable()
    {
        _carryToggle.onValueChanged.RemoveListener(OnCarryChanged);
        Deinit();
    }

    /// <summary>
    /// The argument is not used. The total toggle's current state is written to the game data
    /// instead.
    /// </summary>
    private void OnCarryChanged(bool val)
    {
        if (GameData != null)
        {
            GameData.IsTotalSelected = _totalToggle.isOn;
        }
    }

    private void OnIsTotalChanged()
    {
        UpdateView();
    }

    /// <summary>
    /// Moves forward only within 1 to GetMaxPageNumber(). _pageIsDone is cleared before the redraw,
    /// so a waiting export sees the new page's state and not the old one's.
    /// </summary>
    private void OnNextPageClick()
    {
        if (Points != null && Points.Count > 0 && _currentPage < GetMaxPageNumber())
        {
            _currentPage++;
            _pageIsDone = false;
            UpdateView();
        }
    }

    private void OnPrevPageClick()
    {
        if (Points != null && Points.Count > 0 && _currentPage > 1)
        {
            _currentPage--;
            _pageIsDone = false;
            UpdateView();
        }
    }

    /// <summary>
    /// With no points, every page view and the export button are hidden, the labels are cleared and
    /// the individual view is emptied. GameData must still be non-null here because its gap values
    /// are read.
    /// </summary>
    private void UpdateView()
    {
        if (Points == null)
        {
            _individualView.gameObject.SetActive(false);
            _sideFinalOverview.gameObject.SetActive(false);
            _topFinalOverview.gameObject.SetActive(false);
            _exportButton.gameObject.SetActive(false);
            _pointDate.text = "";
            _pointNumberLabel.text = "";
            _individualView.Init(null, 0, 0, false, GameData.IntendedGap, GameData.GapTolerance, () => { });
            return;
        }

        _exportButton.gameObject.SetActive(true);

        var maxPage = GetMaxPageNumber();
        var nextBtnEnabled = _currentPage < maxPage;
        var prevBtnEnabled = _currentPage > 1;
        _nextPointButton.interactable = nextBtnEnabled;
        // Each button's first child graphic is greyed to 0.4 when the button cannot be used.
        _nextPointButton.transform.GetChild(0).GetComponent<Graphic>().color = nextBtnEnabled ? Color.white : new Color(0.4f, 0.4f, 0.4f);
        _prevPointButton.interactable = prevBtnEnabled;
        _prevPointButton.transform.GetChild(0).GetComponent<Graphic>().color = prevBtnEnabled ? Color.white : new Color(0.4f, 0.4f, 0.4f);

        // Long date format "D" in the current localization culture, upper-cased.
        _pointDate.text = GameData.GameStartTime.ToString("D", LocalizationManager.CurrentCultureInfo).ToUpper();

        _pointNumberLabel.SetLocalizedTextFormat("BagMapping_PageOf", _currentPage, maxPage);

        // Example with 5 points in a completed game: max page is 7, page 1 shows the side view,
        // page 2 the top view, and pages 3 to 7 the individual points.
        switch (_currentPage)
        {
            case 1:
                ShowSideFinalOverview();
                break;
            case 2:
                ShowTopFinalOverview();
                break;
            default:
                ShowIndividualResults();
                break;
        }
    }

    private void ShowSideFinalOverview()
    {
        ShowHideTotalCarryToggles(true);

        _sideFinalOverview.Init(GameData);
        _individualView.gameObject.SetActive(false);
        _topFinalOverview.gameObject.SetActive(false);
        _sideFinalOverview.gameObject.SetActive(true);
        _pageIsDone = true;
    }

    private void ShowTopFinalOverview()
    {
        ShowHideTotalCarryToggles(true);

        _topFinalOverview.Init(GameData);
        _individualView.gameObject.SetActive(false);
        _sideFinalOverview.gameObject.SetActive(false);
        _topFinalOverview.gameObject.SetActive(true);
        _pageIsDone = true;
    }

    private void ShowIndividualResults()
    {
        ShowHideTotalCarryToggles(false);

        // Page 3 gives index 1 and shows SortedPoints[0] as point 1 of Count. Page 7 with 5 points
        // gives index 5 and shows SortedPoints[4].
        var index = _currentPage - 2;
        _individualView.Init(SortedPoints[index - 1], index, SortedPoints.Count, GameData.IsTotalSelected, GameData.IntendedGap, GameData.GapTolerance, () =>
        {
            _pageIsDone = true;
        });
        _sideFinalOverview.gameObject.SetActive(false);
        _topFinalOverview.gameObject.SetActive(false);
        _individualView.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns 0 with no points. An unfinished game counts one page per point, and a completed one
    /// adds the two overview pages.
    /// </summary>
    private int GetMaxPageNumber()
    {
        if (Points == null)
        {
            return 0;
        }

        if (!IsGameCompleted)
        {
            return Points.Count;
        }
        return Points.Count + 2;//2 - it is TopView and SideView of final results
    }

    private void ShowHideTotalCarryToggles(bool show)
    {
        _carryToggle.gameObject.SetActive(show);
        _totalToggle.gameObject.SetActive(show);
    }
#region Pdf Export
    private void OnExportButtonClick()
    {
        _pdfExportProgressBar.gameObject.SetActive(true);
        StartCoroutine(PdfExportProcess());
    }

    /// <summary>
    /// Locks input with the block panel, exports the game data, then screenshots every page in
    /// order. With 5 points stepsCount is 9, so progress reads 1/9 after the data export, 2/9 and
    /// 3/9 after the two overviews, 4/9 to 8/9 after each point, then 1.
    /// </summary>
    private IEnumerator PdfExportProcess()
    {
        _blockPanel.SetActive(true);

        int stepsCount = GameData.Points.Count + 4;

        var exportController = new BmPdfExportController();
        yield return StartCoroutine(exportController.ExportGameData(GameData));

        UpdateExportProgress(1f/stepsCount);

        // Screenshots start from page 1. The one-second wait lets the redrawn side view settle
        // before it is captured.
        if (_currentPage != 1)
        {
            ResetPageNumber();
            UpdateView();
            yield return _waitOneSecond;
        }

        //final side
        Texture2D screenshot = null;

        // Needs an object tagged CameraUI that carries WidgetScreenshotUGUI.
        var screenshotTool = GameObject.FindGameObjectWithTag("CameraUI").GetComponent<WidgetScreenshotUGUI>();

        var pageNumber = 1;//first page is already exported in ExportGameData()

        // Once a page image has been handed over, the callback drops the captured texture
        // references and unloads unused assets, so textures do not pile up across pages.
        var exportImageAction = new System.Action<Texture2D, int, float>((image, page, progress) =>
        {
            exportController.ExportPageImage(image, page, () =>
            {
                image = null;
                screenshot = null;

                Resources.UnloadUnusedAssets();
            });
            UpdateExportProgress(progress);
        });

        yield return StartCoroutine(MakeScreenshotOf(screenshotTool, _sideFinalOverview.GraphTransform, tex => screenshot = tex));
        exportImageAction(screenshot, pageNumber++, 2f/stepsCount);

        //final top
        OnNextPageClick();
        yield return _waitOneSecond;
        yield return StartCoroutine(MakeScreenshotOf(screenshotTool, _topFinalOverview.GraphTransform, tex => screenshot = tex));
        exportImageAction(screenshot, pageNumber++, 3f/stepsCount);

        for (var i = 0; i < GameData.Points.Count; i++)
        {
            OnNextPageClick();
            // Individual pages report completion through a callback, so capture waits for
            // _pageIsDone rather than a fixed delay.
            yield return StartCoroutine(WaitWhilePageIsDone());
            yield return StartCoroutine(MakeScreenshotOf(screenshotTool, _individualView.GraphTransform, tex => screenshot = tex));
            exportImageAction(screenshot, pageNumber++, (i + 4f) / stepsCount);
        }

        // Goes back to page 1 after the walk, before saving the document and hiding the progress
        // bar.
        ResetPageNumber();
        UpdateView();
        UpdateExportProgress(1);

        yield return _waitHalfOForSeconds;
        _blockPanel.SetActive(false);
        exportController.SaveFinalDocument();
        FinishExport();
    }

    /// <summary>
    /// Checks every half second and ends only once _pageIsDone is set.
    /// </summary>
    private IEnumerator WaitWhilePageIsDone()
    {
        while (!_pageIsDone)
        {
            yield return _waitHalfOForSeconds;
        }
    }

    /// <summary>
    /// Turns the callback-based screenshot into a coroutine. It checks at the end of each frame
    /// until the callback has fired, then passes the texture to resultAction.
    /// </summary>
    private IEnumerator MakeScreenshotOf(WidgetScreenshotUGUI screenshotComponent, RectTransform sourceTransform, System.Action<Texture2D> resultAction)
    {
        var isComplete = false;
        Texture2D texture = null;
        screenshotComponent.MakeScreenshotOf(sourceTransform, tex =>
        {
            texture = tex;
            isComplete = true;
        });

        while (!isComplete)
        {
            yield return new WaitForEndOfFrame();
        }
        resultAction(texture);
    }

    private void UpdateExportProgress(float progress)
    {
        _pdfExportProgressBar.value = progress;
    }

    private void FinishExport()
    {
        _pdfExportProgressBar.gameObject.SetActive(false);
    }
#endregion
}
