/*
 * Enforces a limit on the number of days the software may be used offline. CheckOfflineUse reads
 * the last online date and the allowed number of days from the database, counts the whole days
 * that have passed and picks one popup: a countdown for one to five days left, a last-day warning
 * at zero, or, past the limit, a blocking popup whose only button quits the application.
 * UpdateLastOnlineDate stores the current local time as the new starting point.
 */
using System.Collections.Generic;
using UnityEngine;

public static class OfflineUseController
{
    private const string WarningHeader = "OFFLINE USE";

    private const string WarningMessageDays = "You have {0} days remaining of offline use. You must connect to the Internet in order to continue using the DalviRel software. This helps us maintain security and ensure your data is able to sync.";

    private const string WarningMessageLastDay = "This is the last day you may use the software in offline mode. You must connect to the Internet in order to continue using the DalviRel software. This helps us maintain security and ensure your data is able to sync.";

    private const string WarningMessageDenied = "You must connect to the Internet in order to continue using the DalviRel software.";

    public static void CheckOfflineUse()
    {
        DatabaseManager.GetOfflineUseInfo(out var lastOnlineDate, out var offlineUseDays);
        var currentDate = System.DateTime.Now;
        var dif = currentDate - lastOnlineDate;
        // TimeSpan.Days counts whole days only, so 2 days 23 hours gives 2. Example: with 30
        // allowed days, 27 passed days leave 3 and show the countdown, while 20 passed days leave
        // 10 and show nothing.
        var passedDays = dif.Days;
        var daysRemaining = offlineUseDays - passedDays;
        if (daysRemaining <= 5 && daysRemaining > 0)
        {
            ShowDaysRemainingWarning(daysRemaining);
        }
        else if (daysRemaining == 0)
        {
            ShowLastDayWarning();
        }
        else if (daysRemaining < 0)
        {
            ShowSoftwareUnavailableWarning();
        }
    }

    public static void UpdateLastOnlineDate()
    {
        DatabaseManager.UpdateLastOnlineDate(System.DateTime.Now);
    }

    private static void ShowSoftwareUnavailableWarning()
    {
        // AutoHide is off and the only button calls Application.Quit, so the user cannot close
        // this popup and keep working.
        var buttonsList = new List<MenuPopupData.MenuPopupButton>();
        var exitButton = new MenuPopupData.MenuPopupButton
        {
            ButtonHandler = () => Application.Quit(),
            ButtonHeader = "EXIT"
        };
        buttonsList.Add(exitButton);
        var menuParams = new MenuPopupData.MenuPopupParams
        {
            AutoHide = false,
            Buttons = buttonsList,
            Content = WarningMessageDenied,
            Header = WarningHeader,
            ShowButtonsDelay = 0f
        };
        UIData.Singleton.MenuPopupData.Show(menuParams);
    }

    private static void ShowLastDayWarning()
    {
        var buttonsList = new List<MenuPopupData.MenuPopupButton>();
        var okButton = new MenuPopupData.MenuPopupButton
        {
            ButtonHandler = UIData.Singleton.MenuPopupData.HidePopup,
            ButtonHeader = "OK"
        };
        buttonsList.Add(okButton);
        var menuParams = new MenuPopupData.MenuPopupParams
        {
            AutoHide = false,
            Buttons = buttonsList,
            Content = WarningMessageLastDay,
            Header = WarningHeader,
            ShowButtonsDelay = 5f
        };
        UIData.Singleton.MenuPopupData.Show(menuParams);
    }

    private static void ShowDaysRemainingWarning(int daysRemaining)
    {
        var buttonsList = new List<MenuPopupData.MenuPopupButton>();
        var okButton = new MenuPopupData.MenuPopupButton
        {
            ButtonHandler = UIData.Singleton.MenuPopupData.HidePopup,
            ButtonHeader = "OK"
        };
        buttonsList.Add(okButton);
        var menuParams = new MenuPopupData.MenuPopupParams
        {
            AutoHide = false,
            Buttons = buttonsList,
            Content = string.Format(WarningMessageDays, daysRemaining),
            Header = WarningHeader,
            ShowButtonsDelay = 5f
        };
        UIData.Singleton.MenuPopupData.Show(menuParams);
    }
}
