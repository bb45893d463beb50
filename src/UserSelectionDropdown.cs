/*
 * Builds dropdown rows whose image shows an option's color, or hides the image for options without
 * one.
 */
using System.Collections.Generic;
using UnityEngine.UI.Modified;
using UnityEngine;

public class UserSelectionDropdown : ModifiedDropdown
{
    protected override DropdownItem AddItem(OptionData data, bool selected, DropdownItem itemTemplate, List<DropdownItem> items)
    {
        var item = base.AddItem(data, selected, itemTemplate, items);
        // An option left at the default color, transparent black, has its image object
        // deactivated.
        if (data.color == default(Color))
        {
            item.image.gameObject.SetActive(false);
        }
        else
        {
            // The option's red, green and blue are kept, but alpha is set to 0.
            item.image.color = new Color(data.color.r, data.color.g, data.color.b, 0);
        }
        return item;
    }
}
