/*
 * UI button that displays one swing type and passes it to the OnClick delegate when pressed.
 * Label, fill amount and colour are refreshed each time the object is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwingTypeButton : MonoBehaviour
{
    [SerializeField] 
    private Button _button;
    [SerializeField]
    private Text _buttonText;
    [SerializeField]
    private Image _swingTypeFill;

    public SwingTypes SwingType;

    public Action<SwingTypes> OnClick;

    private void Start()
    {
        _button.onClick.AddListener(OnButtonClick);
    }

    private void OnEnable()
    {
        _buttonText.text = SwingType.GetSwingTypeString();
        // The fill grows in quarters with the enum's integer value: 0 fills 0.25 and 3 fills
        // completely.
        _swingTypeFill.fillAmount = ((int) SwingType + 1) / 4f;
        _swingTypeFill.color = SwingType.GetSwingTypeColor();
    }

    public void SetInteractable(bool enable)
    {
        _button.interactable = enable;
    }

    private void OnButtonClick()
    {
        if (OnClick != null)
        {
            OnClick(SwingType);
        }
    }
}
