/*
 * Tracks shown panels in one static list, in the order they were shown, and forwards Show and Hide
 * to an IShowable on the same object if there is one.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlideInAndOutPanel : MonoBehaviour
{
    private static readonly List<SlideInAndOutPanel> _activePanels = new List<SlideInAndOutPanel>();
    private IShowable _showable;

	public static void HideAll()
	{
		// Each Hide removes one entry, so the count drops on every pass and panels close newest
		// first.
		while (_activePanels.Count > 0)
		{
			_activePanels[_activePanels.Count - 1].Hide();
		}
	}

    private void Awake()
    {
        _showable = GetComponent<IShowable>();
    }

    private void OnDestroy()
    {
        _activePanels.Remove(this);
    }

    public void Show()
    {
        _activePanels.Add(this);
        _showable?.Show();
	}

    public void Hide()
    {
        _activePanels.Remove(this);
        _showable?.Hide();
	}
}
