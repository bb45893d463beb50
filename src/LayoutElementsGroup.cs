using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A layout element and the child elements laid out inside it.
/// </summary>
public class LayoutElementsGroup : MonoBehaviour
{
    public LayoutElement ParentElement;
    public LayoutElement[] ChildElements;

    /// <summary>
    /// Counts only the child elements that are shown.
    /// </summary>
    public int GetElementsCount()
    {
        return ChildElements.Count(element => element.gameObject.activeSelf);
    }
}
