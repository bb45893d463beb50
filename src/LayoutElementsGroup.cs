using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A layout element and the child elements laid out inside it.
/// </summary>
public class LayoutElementsGroup : MonoBehaviour
{
    public LayoutElement ParentElement;
    [SerializeField]
    private LayoutElement[] _childElements;

    /// <summary>
    /// Unless the scene lists them, the elements are this row's children, in order.
    /// </summary>
    public LayoutElement[] ChildElements
    {
        get
        {
            if (_childElements == null || _childElements.Length == 0)
            {
                _childElements = Enumerable.Range(0, transform.childCount).Select(i => transform.GetChild(i))
                    .Select(child => child.GetComponent<LayoutElement>() ?? child.gameObject.AddComponent<LayoutElement>()).ToArray();
            }
            return _childElements;
        }
    }

    /// <summary>
    /// Counts only the child elements that are shown.
    /// </summary>
    public int GetElementsCount()
    {
        return ChildElements.Count(element => element.gameObject.activeSelf);
    }
}
