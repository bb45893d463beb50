/*
 * Lets the user pick a profile color from the colors listed in ColorSettings. Awake clones the
 * template swatch once per configured color. Init records the user and their current color and
 * refreshes every swatch. Clicking a swatch only changes the pending selection. Apply stores it in
 * the master user's settings, reports it through the callback and hides the picker.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.UI;

public class ColorPickerView : UIScreen
{
    [SerializeField] private ColorSettings _colorSettings;
    [SerializeField] private ColorItemView _colorItemView;
    [SerializeField] private Button _applyButton;

    private User _selectedUser;
    private Color _userColor;
    private Color _selectedColor;
    private Action<Color> _onUserChangeColor;
    private EditUserDialogView _userDialogView;

    private List<ColorItemView> _colorItemList = new List<ColorItemView>();    

    private void Awake()
    {
        _applyButton.onClick.AddListener(OnApplyClick);
        CreateColorItems();
    }

    public void Init(User user, Action<Color> onUserChangeColor, EditUserDialogView editUserDialogView)
    {
        _onUserChangeColor = onUserChangeColor;
        _selectedUser = user;
        // The color is looked up by the user's DalviRelId, the same key OnApplyClick writes with.
        _userColor = LoginManager.MasterUser.Settings.GetUserColor(user.DalviRelId);
        _selectedColor = _userColor;
        _userDialogView = editUserDialogView;

        foreach (var item in _colorItemList)
        {
            item.UpdateView(_userColor, LoginManager.MasterUser.Settings.IsColorUsed(item.ItemColor));
        }
    }

    private void CreateColorItems()
    {
        for (var i = 0; i < _colorSettings.ProfileColors.Count; i++)
        {
            // Clones are placed under the template's parent. The template itself is not added to
            // the list.
            var item = Instantiate(_colorItemView, _colorItemView.transform.parent);
            var color = _colorSettings.ProfileColors[i];
            item.Initialize(color, OnColorClick);
            _colorItemList.Add(item);
        }
    }

    private void OnApplyClick()
    {
        LoginManager.MasterUser.Settings.SetUserColor(_selectedUser.DalviRelId, _selectedColor);

        _onUserChangeColor?.Invoke(_selectedColor);
        Hide();
    }

    private void OnColorClick(Color color)
    {
        foreach (var item in _colorItemList)
        {
            // The user's current color is excluded from the used check. Without this, that swatch
            // would show as used once another color is clicked.
            bool isUsed = item.ItemColor != _userColor && LoginManager.MasterUser.Settings.IsColorUsed(item.ItemColor);
            item.UpdateView(color, isUsed);
        }

        _selectedColor = color;
    }

    public override void Show()
    {
        gameObject.SetActive(true);
    }

    public override void Hide()
    {
        // Lets the edit dialog hide again. This reference stays null until Init has been called.
        if (_userDialogView != null)
        {
            _userDialogView.canHideScreen = true;
        }
        
        gameObject.SetActive(false);
    }
}
