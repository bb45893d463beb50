/*
 * Resizes the GridLayoutGroup's cells whenever children are added or removed, so the grid fills
 * the RectTransform's rect.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
[RequireComponent(typeof(RectTransform))]
public class DynamicGrid : MonoBehaviour
{
    public int col;
    public int row;

    private GridLayoutGroup _gridLayout;
    private RectTransform _transform;
    private int _rows;
    private int _cols;

    private void UpdateGrid()
    {
        if (_gridLayout == null)
        {
            _gridLayout = GetComponent<GridLayoutGroup>();
        }

        if (_transform == null)
        {
            _transform = GetComponent<RectTransform>();
        }

        // One child is left out of the count. When row is set it wins; otherwise rows round up.
        // For example, col 3 and 8 children give num 7, so 7 / 3 + 1 = 3 rows, and each cell is a
        // third of the width and height.
        var num = _transform.childCount - 1;
        
        _rows = row > 0 ? row : num / col + (((num % col) > 0)? 1:0);
        _cols = col > 0 ? col : num / row + (((num % row)>0)? 1:0);
        
        _gridLayout.cellSize = new Vector2(_transform.rect.width / _cols, _transform.rect.height / _rows);
    }
 
    private void OnTransformChildrenChanged()
    {
        UpdateGrid();
    }
}
