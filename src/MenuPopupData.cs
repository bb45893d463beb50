/*
 * Queues popup requests and shows them one at a time through MenuPopupUI. Each Show call enqueues
 * its request and displays it right away only if the popup is not already active, and HidePopup
 * closes the current popup and pulls the next one. After its delay, each popup either hides itself
 * or gets its buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MenuPopupData
{
    public MenuPopupUI Ui;
    private Queue<MenuPopupParams> _popupQueue = new Queue<MenuPopupParams>();

    public struct MenuPopupParams
    {
        public string Header;
        public string Content;
        public float ShowButtonsDelay;
        public bool AutoHide;
        public List<MenuPopupButton> Buttons;
    }

    public struct MenuPopupButton
    {
        public string ButtonHeader;
        public Action ButtonHandler;
    }

    /// <summary>
    /// Buttons stays null here, so the popup gets a single OK button that calls HidePopup.
    /// </summary>
    public void Show(string header, string content, float showButtonsDelay = 0f, bool autoHide = false)
    {
        _popupQueue.Enqueue(new MenuPopupParams
        {
            Header = header,
            Content = content,
            ShowButtonsDelay = showButtonsDelay,
            AutoHide = autoHide,
        });

        ShowPopup();
    }

    public void Show(MenuPopupParams menuPopupParams)
    {
        _popupQueue.Enqueue(menuPopupParams);
        ShowPopup();
    }

    private void ShowPopup()
    {
        if (Ui.gameObject.activeInHierarchy)
            return;

        ShowNextMessage();
    }

    private void ShowNextMessage()
    {
        if (_popupQueue.Count <= 0)
            return;

        Ui.Show();

        var messageParams = _popupQueue.Dequeue();
        Ui.FillLabels(messageParams.Header, messageParams.Content);
        Ui.RunActionAfterDelay(() =>
        {
            if (messageParams.AutoHide)
            {
                HidePopup();
                return;
            }

            // HidePopup is wired only to the default OK button. Supplied button handlers must call
            // HidePopup themselves to advance the queue.
            Ui.CreateButtons(messageParams.Buttons, HidePopup);
        }, messageParams.ShowButtonsDelay);
    }

    public void HidePopup()
    {
        Ui.Hide();
        ShowNextMessage();
    }
}
