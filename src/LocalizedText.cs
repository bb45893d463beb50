/*
 * Fills a UI Text from LocalizationManager by key, optionally formatted with arguments. Rendering
 * happens on enable, on language change and when a new key is set. For languages other than
 * English it turns on best fit, and for English it restores the original font settings.
 * LetterSpacing is enabled only for English. After each render it measures the best-fit font size
 * into CurrentFontSize and raises OnTextChanged, which LocalizationGroup uses to align sizes.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
    [SerializeField] private string _localizationKey;

    /// <summary>
    /// Raised after every render, once CurrentFontSize is updated.
    /// </summary>
    public Action OnTextChanged;

    private Text _text;
    /// <summary>
    /// Null selects a plain lookup and non-null selects string.Format. SetNewLocalization chooses
    /// its path from this.
    /// </summary>
    private object[] _args;
    private int _originFontSize;
    private bool _originResizeBestFit;
    private bool _isInitialized;

    public int CurrentFontSize { get; private set; }

    private void Awake()
    {
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }

        // Captured once, before any changes. Used to restore English settings and to reset the
        // best-fit maximum before each render.
        _originFontSize = _text.fontSize;
        _originResizeBestFit = _text.resizeTextForBestFit;
        CurrentFontSize = _originFontSize;
    }

    private void OnEnable()
    {
        LocalizationManager.OnLocalizationChanged += SetNewLocalization;
        SetNewLocalization();
    }

    private void OnDisable()
    {
        LocalizationManager.OnLocalizationChanged -= SetNewLocalization;
    }

    private void SetFontSettings()
    {
        if (LocalizationManager.CurrentLocalization != LocalizationManager.Localization.English)
        {
            // Applies only when best fit is off: the range becomes original size minus 10 up to
            // the original. For example, size 24 gives 14 to 24.
            if (!_text.resizeTextForBestFit)
            {
                _text.resizeTextMaxSize = _originFontSize;
                _text.resizeTextMinSize = _originFontSize - 10;
                _text.resizeTextForBestFit = true;
            }
        }
        else
        {
            // Restores the captured flag, so best fit turned on above is turned off again for
            // English.
            _text.resizeTextForBestFit = _originResizeBestFit;
            _text.fontSize = _originFontSize;
        }
    }

    private void SetNewLocalization()
    {
        SetFontSettings();

        if (_args == null)
        {
            Localize();
        }
        else
        {
            LocalizeFormat();
        }

        var letterSpacingComponent = GetComponent<LetterSpacing>();
        if (letterSpacingComponent != null)
        {
            // Letter spacing stays on only for English.
            letterSpacingComponent.enabled = LocalizationManager.CurrentLocalization == LocalizationManager.Localization.English;
        }
    }

    /// <summary>
    /// Clears the arguments so that later language changes use the plain Localize path.
    /// </summary>
    public void UpdateLocalization(string locKey)
    {
        _localizationKey = locKey;
        _args = null;
        Localize();
    }

    public void UpdateLocalizationFormat(string locKey, params object[] args)
    {
        _localizationKey = locKey;
        _args = args;
        LocalizeFormat();
    }

    /// <summary>
    /// WARNING: This method destroys this component!
    /// </summary>
    public void ResetLocalization()
    {
        _localizationKey = string.Empty;
        _args = null;

        // Removes only this component. The Text keeps the string it last showed.
        Destroy(this);
    }

    /// <summary>
    /// Called by LocalizationGroup. The cap lasts until the next render resets the maximum to the
    /// original size.
    /// </summary>
    public void SetMaxFontSize(int size)
    {
        _text.resizeTextMaxSize = size;
    }

    private void Localize()
    {
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }

        // Resetting the maximum first stops an earlier group cap from limiting the new
        // measurement.
        _text.resizeTextMaxSize = _originFontSize;

        if (!string.IsNullOrEmpty(_localizationKey))
        {
            _text.text = LocalizationManager.GetLocalizedString(_localizationKey);
        }
        else
        {
            _text.text = "";
        }

        SetCurrentFontSize();
        OnTextChanged?.Invoke();
    }

    private void LocalizeFormat()
    {
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }

        _text.resizeTextMaxSize = _originFontSize;

        if (!string.IsNullOrEmpty(_localizationKey) && _args != null)
        {
            try
            {
                // Placeholders such as {0} in the translation are filled from the arguments. A
                // missing key is used as the format string itself.
                _text.text = string.Format(LocalizationManager.GetLocalizedString(_localizationKey), _args);
            }
            catch (Exception e)
            {
                // If formatting throws, the text keeps its previous content and the arguments are
                // logged as "(a, b)".
                StringBuilder argsString = new StringBuilder("(");
                for (int i = 0; i < _args.Length; i++)
                {
                    argsString.Append(_args[i]);
                    if (i != _args.Length - 1)
                    {
                        argsString.Append(", ");
                    }
                }
                argsString.Append(")");
                AppLog.Log($"Exception during LocalizeFormat. LocalizationKey = {_localizationKey}, args: {argsString}");
                AppLog.LogException(e);
            }
        }
        else
        {
            _text.text = "";
        }

        SetCurrentFontSize();
        OnTextChanged?.Invoke();
    }

    private void SetCurrentFontSize()
    {
        // Text layout is regenerated at scale factor 1 for the current rect size. The generator's
        // chosen best-fit size is read back, so group members compare unscaled sizes.
        _text.cachedTextGenerator.Invalidate();
        Vector2 relSize = _text.rectTransform.rect.size;
        TextGenerationSettings setting = _text.GetGenerationSettings(relSize);
        setting.scaleFactor = 1f;
        _text.cachedTextGenerator.Populate(_text.text, setting);
        CurrentFontSize = _text.cachedTextGenerator.fontSizeUsedForBestFit;
    }
}
