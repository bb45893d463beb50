/*
 * Moves this RectTransform's anchors for the current language, on enable and after every language
 * change. It takes the first settings entry for the current localization. Only when that entry
 * reports IsCorrect are its anchors applied, the position set to the anchor point and the size set
 * to 30×30.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class LocalizedRectTansformPosition : MonoBehaviour
{

    [SerializeField] private List<LocalizetRectTransformSettings> _languageSettings;

    private RectTransform _rTrans;


    private void OnEnable()
    {
        LocalizationManager.OnLocalizationChanged += Localize;
        Localize();
    }

    private void OnDisable()
    {
        LocalizationManager.OnLocalizationChanged -= Localize;
    }

    private void Localize()
    {
        var settings = _languageSettings.FirstOrDefault(s => s.Localization == LocalizationManager.CurrentLocalization);

        // When the entry does not report IsCorrect, the RectTransform keeps whatever layout it
        // had.
        if (settings.IsCorrect)
        {
            if (_rTrans == null)
            {
                // Fetched on first use and cached.
                _rTrans = GetComponent<RectTransform>();
            }

            _rTrans.anchorMin = settings.AnchorMin;
            _rTrans.anchorMax = settings.AnchorMax;
            // A zero anchored position with a fixed 30×30 size puts the element exactly on the new
            // anchors, whatever its earlier offset.
            _rTrans.anchoredPosition = Vector2.zero;
            _rTrans.sizeDelta = new Vector2(30, 30);
        }
    }
}
