/*
 * Tints each dropdown row with its club type's color when the row's label names a known club.
 */
using System.Collections.Generic;
using UnityEngine.UI.Modified;

public class UserClubSelectionDropdown : ModifiedDropdown
 {
     protected override DropdownItem AddItem(OptionData data, bool selected, DropdownItem itemTemplate,
         List<DropdownItem> items
     )
     {
         DropdownItem item = base.AddItem(data, selected, itemTemplate, items);
         ClubInfo clubInfo = Club.GetClubInfoByName(item.text.text);
         // If the name lookup returns the default ClubInfo, the label is not a known club, so the
         // row keeps the template's image color.
         if (!clubInfo.Equals(default(ClubInfo)))
         {
             item.image.color = Club.GetClubColorByType(clubInfo.ClubType);
         }
         return item;
     }
 }
