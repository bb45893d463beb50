/*
 * Displays a popup's labels and its dynamically created buttons, and runs delayed actions through
 * a coroutine on the same object. Show must come before CreateButtons or Hide, since it creates
 * the list that tracks the instantiated buttons. Hide destroys those buttons and deactivates the
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class MenuPopupUI : MonoBehaviour
{
    [SerializeField]
    private GameObject _buttonPrefab;
    public Text HeaderLabel;
    public Text ContentLabel;
    public GameObject Grid;

    private List<GameObject> _buttons;

    /// <summary>
    /// Unity stops coroutines when their GameObject is deactivated, so hiding before the delay ends
    /// means the action never runs.
    /// </summary>
    public void RunActionAfterDelay(Action action, float delay)
    {
        StartCoroutine(StartOkButtDelay(action, delay));
    }

    private IEnumerator StartOkButtDelay(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action?.Invoke();
    }

    public void Show()
    {
        _buttons = new List<GameObject>();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        // Iterating backwards lets RemoveAt drop each entry without shifting the ones still to
        // visit. Listeners are removed before Destroy, which only takes effect at the end of the
        // frame.
        for (var i = _buttons.Count - 1; i >= 0; --i)
        {
            var button = _buttons[i];
            button.GetComponent<Button>().onClick.RemoveAllListeners();
            Destroy(button);
            _buttons.RemoveAt(i);
        }

        gameObject.SetActive(false);
    }

    public void FillLabels(string header, string content)
    {
        HeaderLabel.text = header;
        ContentLabel.text = content;
    }

    public void CreateButtons(List<MenuPopupData.MenuPopupButton> buttons, Action hidePopupHandler)
    {
        if (buttons == null)
        {
            CreateButtonOkButton(hidePopupHandler);
            return;
        }

        foreach (var button in buttons)
        {
            CreateButton(button.ButtonHeader, button.ButtonHandler);
        }
    }

    private void CreateButtonOkButton(Action hidePopupHandler)
    {
        CreateButton("OK", hidePopupHandler);
    }

    /// <summary>
    /// Each button is a prefab clone parented under Grid. It is expected to have a child named Text
    /// and a Button component, and it is recorded so Hide can remove it.
    /// </summary>
    private void CreateButton(string header, Action action)
    {
        var button = Instantiate(_buttonPrefab, Grid.transform);

        var label = button.transform.Find("Text").GetComponent<Text>();
        if (label == null)
            throw new Exception("MenuPopUI::CreateButton label not found");

        label.text = header;

        var eventListener = button.GetComponent<Button>();
        if (eventListener == null)
            throw new Exception("MenuPopUI::CreateButton eventListener not found");

        eventListener.onClick.AddListener(() => { action?.Invoke(); });
        button.SetActive(true);
        _buttons.Add(button);
    }
}
