/*
 * Two-page horizontal pager. The arrow buttons move the selected page between 0 and 1, and each
 * change refreshes which arrow can be clicked, recolors both indicators and slides the content to
 * 0 or to minus one page width.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PageControl : MonoBehaviour
{
    [SerializeField] private RectTransform _pagesContent;
    [SerializeField] private Button _leftButton;
    [SerializeField] private Button _rightButton;
    [SerializeField] private Image _firstPageIndicator;
    [SerializeField] private Image _secondPageIndicator;
    [SerializeField] private Color _inactiveColor;
    [SerializeField] private Color _activeColor;
    [SerializeField] private AnimationCurve _moveAnimationCurve;
    [SerializeField] private float _pageWidth;

    private int _selectedPage;

    /// <summary>
    /// Listeners are added on enable and removed on disable, so repeated enabling doesn't stack
    /// handlers. Each enable also re-slides toward the current page.
    /// </summary>
    private void OnEnable()
    {
        _leftButton.onClick.AddListener(OnLeftButtonClicked);
        _rightButton.onClick.AddListener(OnRightButtonClicked);
        UpdateControlView();
    }

    private void OnDisable()
    {
        _leftButton.onClick.RemoveListener(OnLeftButtonClicked);
        _rightButton.onClick.RemoveListener(OnRightButtonClicked);
    }

    private void OnLeftButtonClicked()
    {
        // Clamping keeps the page at 0 or 1, so an extra click at either end changes nothing.
        _selectedPage = Mathf.Clamp(_selectedPage - 1, 0, 1);
        UpdateControlView();
    }

    private void OnRightButtonClicked()
    {
        _selectedPage = Mathf.Clamp(_selectedPage + 1, 0, 1);
        UpdateControlView();
    }

    private void UpdateControlView()
    {
        Debug.Log("PAGE " + _selectedPage);
        // Only the arrow that leads to the other page is clickable.
        _leftButton.interactable = _selectedPage == 1;
        _rightButton.interactable = _selectedPage == 0;
        _firstPageIndicator.color = _selectedPage == 1 ? _inactiveColor : _activeColor;
        _secondPageIndicator.color = _selectedPage == 0 ? _inactiveColor : _activeColor;
        // Stopping any running slide first keeps two coroutines from pulling the content toward
        // different targets.
        StopAllCoroutines();
        StartCoroutine(MoveTo(_selectedPage == 1 ? new Vector2(-_pageWidth, 0f) : Vector2.zero));
    }

    private IEnumerator MoveTo(Vector2 pos)
    {
        // Each frame covers a share of the remaining gap, deltaTime × 10 (about 1/6 at 60 fps),
        // which gives an ease-out. The loop ends once within 0.1 and then snaps exactly.
        while ((_pagesContent.anchoredPosition - pos).magnitude > 0.1f)
        {
            _pagesContent.anchoredPosition = Vector2.Lerp(_pagesContent.anchoredPosition, pos, Time.deltaTime * 10f);
            yield return null;
        }
        _pagesContent.anchoredPosition = pos;
    }
}
