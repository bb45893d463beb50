/*
 * Keeps a stack of UI images so that only the most recently enabled one is visible, and closing
 * the top one shows the one beneath again. Closing the top image also runs the queued finish
 * callbacks. When nothing usable remains beneath, it first runs the last-finish callbacks. Each
 * callback list is cleared after it runs, so every registration fires once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public static class BlurManager
{
    static BlurManager()
    {
        _blurredImages = new Stack<Image>();
        _onFinishBlurActions = new List<Action>();
        _onLastFinishBlurActions = new List<Action>();
    }

    //Private members
    private static Stack<Image> _blurredImages;
    private static List<Action> _onFinishBlurActions;
    private static List<Action> _onLastFinishBlurActions;
    
    private static bool firstFinishBlurAction;
    
    //Public methods
    public static void EnableBlur(Image image)
    {
        // The Peek check uses Unity's object truth test, so a destroyed image on top is skipped
        // rather than touched.
        if (_blurredImages.Count > 0 && _blurredImages.Peek())
        {
            _blurredImages.Peek().enabled = false;
        }

        image.enabled = true;
        _blurredImages.Push(image);
    }

    public static void DisableBlurForLastImage(Image image)
    {
        // A lower blur closed out of order only leaves the stack, so it is not shown again when
        // the blurs above it close.
        if (_blurredImages.Count == 0 || image != _blurredImages.Peek())
        {
            // Stack enumerates top-first and its constructor pushes in enumeration order, so
            // Reverse keeps the order: a stack of A, B, C (C on top) without B rebuilds as A, C.
            // This path returns early, so no callbacks run.
            _blurredImages = new Stack<Image>(_blurredImages.Where(blurredImage => blurredImage != image).Reverse());
            return;
        }
        
        _blurredImages.Pop().enabled = false;

        if (_blurredImages.Count > 0 && _blurredImages.Peek())
        {
            _blurredImages.Peek().enabled = true;
        }
        else
        {
            // Last-finish callbacks run before the general finish callbacks.
            InvokeActionsOnLastFinishBlur();
        }
        
        InvokeActionsOnFinishBlur();
    }

    private static void InvokeActionsOnFinishBlur()
    {
        if (_onFinishBlurActions.Count == 0)
            return;

        // Count is re-read on every pass, so actions added by a running callback also run before
        // the clear.
        for (int i = 0; i < _onFinishBlurActions.Count; i++)
        {
            _onFinishBlurActions[i]?.Invoke();
            // A first-finish registration puts its action first; it runs and the rest are dropped.
            if (firstFinishBlurAction)
            {
                firstFinishBlurAction = false;
                _onFinishBlurActions.Clear();
                return;
            }
        }
        
        _onFinishBlurActions.Clear();
    }
    
    private static void InvokeActionsOnLastFinishBlur()
    {
        if (_onLastFinishBlurActions.Count == 0)
            return;

        for (int i = 0; i < _onLastFinishBlurActions.Count; i++)
        {
            _onLastFinishBlurActions[i]?.Invoke();
        }
        
        _onLastFinishBlurActions.Clear();
    }

    public static void AddActionOnFinishBlur(Action action)
    {
        _onFinishBlurActions.Add(action);
    }
    
    public static void AddActionOnLastFinishBlur(Action action)
    {
        _onLastFinishBlurActions.Add(action);
    }

    public static void AddActionOnFirstFinishBlur(Action action)
    {
        // The flag is shared by the whole list, not tied to this action.
        firstFinishBlurAction = true;
        _onFinishBlurActions.Insert(0, action);
    }
}
