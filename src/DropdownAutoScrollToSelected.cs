/*
 * On each enable, offsets the list content by selected index times row height, e.g. index 3 with
 * 30-unit rows gives 90.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropdownAutoScrollToSelected : MonoBehaviour
{
	[SerializeField] private Dropdown _dd;
	[SerializeField] private ScrollRect _templateScroll;
	[SerializeField] private RectTransform _itemRectTransform;

	private void OnEnable()
	{
		var moveY = _dd.value * _itemRectTransform.rect.height;
		_templateScroll.content.anchoredPosition = new Vector2(0, moveY);
	}
}
