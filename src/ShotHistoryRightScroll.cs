/*
 * Runs the delete-button column, which is filled only in the scene named "DrivingRangePC". In
 * other scenes no items are created, so the list can be shorter than the left column's. ShowItem
 * ignores indices past the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShotHistoryRightScroll : MonoBehaviour
{
    [SerializeField]
    private GameObject _deleteButtonPrefab;
    [SerializeField]
    private GameObject _avgItem;

    private readonly List<GameObject> _items = new List<GameObject>();

    public Action<int> OnDeleteShotAction;

    public void CreateDeleteButton(int number)
    {
        if (!SceneManager.GetActiveScene().name.Equals("DrivingRangePC"))
        {
            return;
        }

        var deleteItem = Instantiate(_deleteButtonPrefab, _deleteButtonPrefab.transform.parent);
        deleteItem.SetActive(true);
        _items.Add(deleteItem);

        var deleteButton = deleteItem.GetComponentInChildren<UnityEngine.UI.Button>();
        // The handler reports the shot number captured at creation, not the button's current
        // index. After a deletion the two can differ.
        deleteButton.onClick.AddListener(() => { OnDeleteShotButtonClick(number); } );
        deleteButton.gameObject.SetActive(true);
    }

    public void UpdateAvgItem()
    {
        _avgItem.transform.SetAsLastSibling();
    }

    private void OnDeleteShotButtonClick(int number)
    {
        OnDeleteShotAction?.Invoke(number);
    }

    public void ShowItem(int idx, bool show)
    {
        if (idx >= _items.Count)
        {
            return;
        }

        _items[idx].gameObject.SetActive(show);
    }

    public void DeleteItem(int idx)
    {
        // Unlike ShowItem, this has no range check, so an out-of-range index throws.
        Destroy(_items[idx].gameObject);
        _items.RemoveAt(idx);
    }

    public void ClearItems()
    {
        foreach (var item in _items)
        {
            Destroy(item.gameObject);
        }

        _items.Clear();
    }
}
