/*
 * A screen holding one button per swing type; clicks are forwarded through OnSwingSelected to
 * whatever callback was set.
 */
using System;
using UnityEngine;

public class SwingSelectionPanel : UIScreen
{
    public Action<SwingTypes> OnSwingSelected;
    
    [SerializeField] private SwingTypeButton[] _swingButtons;

    private void Start()
    {
        foreach (var button in _swingButtons)
        {
            button.OnClick = SwingSelected;
        }
    }

    private void SwingSelected(SwingTypes swing)
    {
        OnSwingSelected?.Invoke(swing);
    }
    
    public void BlockSwingButton(SwingTypes swing, bool block)
    {
        // Buttons are indexed by enum value, so _swingButtons must be ordered to match the enum.
        var button = _swingButtons[(int)swing];
        button.SetInteractable(!block);
    }
}
