/*
 * One swatch in the color picker. Initialize sets its color and click callback. UpdateView shows
 * the selected label when the swatch matches the user's color; otherwise it shows the used label
 * according to the flag passed in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ColorItemView : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private GameObject _selectedLabel;
    [SerializeField] private GameObject _usedLabel;
    [SerializeField] private Button _button;

    public Color ItemColor { get; private set; }

    public void Initialize(Color color, Action<Color> onClick)
    {
        ItemColor = color;
        gameObject.SetActive(true);
        _image.color = color;
        // Each Initialize call adds one more listener. The lambda captures the color, so the
        // callback receives this swatch's color.
        _button.onClick.AddListener(() => onClick?.Invoke(color));
    }

    public void UpdateView(Color userColor, bool used)
    {
        _selectedLabel.SetActive(ItemColor == userColor);
        if (ItemColor == userColor)
        {
            _selectedLabel.SetActive(true);
            _usedLabel.SetActive(false);
            return;
        }

        _usedLabel.SetActive(used);
    }
}
