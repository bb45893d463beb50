/*
 * Shows and hides a UI screen and wires its back buttons. For animated screens it moves a child
 * blurred background out so that it sits just behind the screen among its parent's children while
 * the screen is shown, then moves it back inside afterwards. Show moves the blur out, and Hide,
 * MoveBlurInsideScreen or the blur's own disable callback return it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen : MonoBehaviour
{
    [SerializeField] protected List<Button> BackButton;
    public string NameOfScreen;
    
    [SerializeField] protected bool _isAnimated;
    protected System.Action _onBack;
    protected bool _isHidden;

    public bool IsHidden => _isHidden;
    protected BlurredBackground _blur;

    protected int _previousSiblingIndex;

    public void SetBackButtonListener(System.Action onBack)
    {
        this._onBack = onBack;
        // Each listener reads _onBack when clicked, so it runs whichever action was set last.
        BackButton?.ForEach(b => b.onClick.AddListener(() => _onBack()));
    }
    public void ShowBackButton(bool show)
    {
        BackButton?.ForEach(b => b.gameObject.SetActive(show));
    }
    public void MoveBlurAboveScreen()
    {
        if (!_isAnimated) return;
        
        // The blur is found and its original sibling index saved only on the first call; later
        // calls reuse them.
        bool isSet = _blur != null;
        
        if(!isSet)
            _blur = GetComponentInChildren<BlurredBackground>(true);
        if (_blur == null) return;

        if (!isSet)
        {
            _previousSiblingIndex = _blur.transform.GetSiblingIndex();
            _blur.OnDisableMoveInside = () =>
            {
                // When the blur is disabled while this screen is active, the blur returns inside
                // the screen.
                if(gameObject.activeSelf) StartCoroutine(MoveBlurInsideScreenCoroutine(false));
            };
        }

        int ind = transform.GetSiblingIndex();
        _blur.transform.SetParent(transform.parent);
        _blur.transform.SetSiblingIndex(ind);
        _blur.gameObject.SetActive(true);
    }

    public IEnumerator MoveBlurInsideScreenCoroutine(bool deactivateBlurObject = false)
    {
        if (_blur == null || !_isAnimated) yield break;
        
        if(deactivateBlurObject)
            _blur.gameObject.SetActive(false);
        
        yield return new WaitForEndOfFrame();
        
        _blur.transform.SetParent(transform);
        // Restores the index that was saved on the first MoveBlurAboveScreen call.
        _blur.transform.SetSiblingIndex(_previousSiblingIndex);
    }

    public void MoveBlurInsideScreen(bool deactivateBlurObject = false)
    {
        if (_blur == null) return;
        _blur.DisabledManually = true;
        StartCoroutine(MoveBlurInsideScreenCoroutine(deactivateBlurObject));
    }
    
    public virtual void Show()
    {
        gameObject.SetActive(true);
        _isHidden = false;
        
        MoveBlurAboveScreen();
    }
    public virtual void Hide()
    {
        // The coroutine runs on the blur, since the screen is deactivated here.
        gameObject.SetActive(false);
        _isHidden = true;
        if (_blur != null && _blur.isActiveAndEnabled)
        {
            _blur.DisabledManually = true;
            _blur.StartCoroutine(MoveBlurInsideScreenCoroutine());
        }
    }

    /// <summary>
    /// Returns true by default, and subclasses may override it to return false.
    /// </summary>
    public virtual bool OnClose()
    {
        return true;
    }
}
