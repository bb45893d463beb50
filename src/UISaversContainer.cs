/*
 * Runs save or restore on every listed saver in list order, so a restore returns values from the
 * last save. The editor context menu fills the list from child objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISaversContainer : MonoBehaviour
{
    [SerializeField]
	private List<BaseUIValueSaver> _uiValueSavers;

	public void SaveUISavers()
    {
        foreach (var saver in _uiValueSavers)
        {
            saver.SaveValue();
        }
    }

    public void ReturnUISavers()
    {
        foreach (var saver in _uiValueSavers)
        {
            saver.ReturnValue();
        }
    }

    [ContextMenu("Get all savers")]
    private void GetAllSavers()
    {
        if (_uiValueSavers == null)
        {
            _uiValueSavers = new List<BaseUIValueSaver>();
        }
        // Passing true includes inactive children.
        var savers = GetComponentsInChildren<BaseUIValueSaver>(true);
		if (savers.Length > 0)
        {
            // Adds to any existing entries without clearing them, then calls GetBaseComponent on
            // the whole list.
            _uiValueSavers.AddRange(savers);
            foreach (var valueSaver in _uiValueSavers)
            {
                valueSaver.GetBaseComponent();
            }
        }
    }
}
