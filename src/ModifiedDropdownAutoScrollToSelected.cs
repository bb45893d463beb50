/*
 * On each enable, moves the ModifiedDropdown list content by selected index times item height,
 * e.g. index 2 with 40-unit items gives 80.
 */
using UnityEngine;
using UnityEngine.UI.Modified;

public class ModifiedDropdownAutoScrollToSelected : MonoBehaviour
{
	[SerializeField] private ModifiedDropdown _dd;
	[SerializeField] private UnityEngine.UI.ScrollRect _templateScroll;
	[SerializeField] private RectTransform _itemRectTransform;

	private void OnEnable()
	{
		var moveY = _dd.value * _itemRectTransform.rect.height;
		_templateScroll.content.anchoredPosition = new Vector2(0, moveY);
	}
}
