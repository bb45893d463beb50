/*
 * Keeps a set of localized texts at one shared size. When any member's text changes, it waits one
 * frame, takes the smallest best-fit size among them and caps every member's maximum size at that
 * value. For example, sizes 24, 20 and 22 leave all three capped at 20.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocalizationGroup : MonoBehaviour
{
    [SerializeField] private List<LocalizedText> _groupItems;

    private void Awake()
    {
        foreach (var item in _groupItems)
        {
            item.OnTextChanged += OnTextChanged;
        }
    }

    private void OnDestroy()
    {
        foreach (var item in _groupItems)
        {
            item.OnTextChanged -= OnTextChanged;
        }
    }

    private void OnTextChanged()
    {
        StartCoroutine(ChangeFontSizeOnNextFrame());
    }

    private IEnumerator ChangeFontSizeOnNextFrame()
    {
        // The one-frame wait lets every member re-measure after the same change before the minimum
        // is taken.
        yield return null;

        var minSize = _groupItems.Min(item => item.CurrentFontSize);
        foreach (var item in _groupItems)
        {
            item.SetMaxFontSize(minSize);
        }
    }
}
