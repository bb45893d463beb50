/*
 * Shows a long collection in a ScrollRect using a fixed pool of at most _scrollItemsCount item
 * views, which are recycled as the user scrolls. Initialization creates the views and stacks them
 * along the scroll axis. OnScrollChange then compares the first or last view with a hidden spawn
 * point, and when that view has crossed it, SetNextItem moves a view from one end of the pool to
 * the other and rebinds it to a new collection index. GetNextPosition keeps a running extent
 * (_ySize or _xSize) that both places each moved view and sets the content size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class LimitedScrollRectView : MonoBehaviour
{
	[SerializeField] private GameObject _itemVerticalPrefab;
	[SerializeField] private GameObject _itemHorizontalPrefab;
	/// <summary>
	/// Pool size; also the offset used to find the collection index for a view moved back to the
	/// front.
	/// </summary>
	[SerializeField] private int _scrollItemsCount = 10;
	[SerializeField] private bool _isVertical;
	[SerializeField] private float _spacingY = 20;
	[SerializeField] private float _spacingX = 20;
	
	[Space]
	[SerializeField] private RectTransform _upSpawnPoint;
	[SerializeField] private RectTransform _rightSpawnPoint;
	[SerializeField] private RectTransform _downSpawnPoint;
	[SerializeField] private RectTransform _leftSpawnPoint;
	
	private ScrollRect _scrollRect;
	private float _ySize;
	private float _xSize;
	/// <summary>
	/// Collection index bound to the last view in the pool.
	/// </summary>
	private int _index;
	/// <summary>
	/// Views in on-screen order: element 0 is at the start of the content and the last element at
	/// the end.
	/// </summary>
	private readonly List<IScrollableItem> _scrollableRects = new List<IScrollableItem>();
	private Vector2 _lastMoveVector = Vector2.zero;
	private bool _isMoveUp = true;
	private bool _isMoveLeft = true;
	private float _visibleHeight;
	private float _visibleWidth;
	private float _lastRemovedHeight;
	private float _lastRemovedWidth;
	
	private void Awake()
	{
		_scrollRect = GetComponent<ScrollRect>();
		PrepareScrollWithOrientation();

		_scrollRect.onValueChanged.AddListener(OnScrollChange);
		
		_visibleHeight = _scrollRect.gameObject.GetComponent<RectTransform>().rect.height;
		_visibleWidth = _scrollRect.gameObject.GetComponent<RectTransform>().rect.width;

		// The spawn points only mark thresholds; their positions are still read while inactive.
		_upSpawnPoint.gameObject.SetActive(false);
		_rightSpawnPoint.gameObject.SetActive(false);
		_downSpawnPoint.gameObject.SetActive(false);
		_leftSpawnPoint.gameObject.SetActive(false);
	}

	private void PrepareScrollWithOrientation()
	{
		_scrollRect.horizontal = !_isVertical;
		_scrollRect.vertical = _isVertical;
		
		if (_isVertical)
		{
			// Vertical content is anchored to the top and stretched across the width, so a
			// sizeDelta of (0, _ySize) sets only its height. Horizontal content is anchored left
			// and stretched in height.
			_scrollRect.content.anchorMin = new Vector2(0, 1);
			_scrollRect.content.anchorMax = new Vector2(1, 1);
		}
		else
		{
			_scrollRect.content.anchorMin = new Vector2(0, 0);
			_scrollRect.content.anchorMax = new Vector2(0, 1);
		}
	}
	
	public void Initialization<T>(IScrollRectCollection<T> scrollRectCollection)
	{
		// The running extent starts at one spacing, leaving a gap before the first view.
		_ySize = _spacingY;
		_xSize = _spacingX;
		for (var i = 0; i < _scrollItemsCount; ++i)
		{
			// A collection shorter than the pool yields fewer views.
			if (i >= scrollRectCollection.Count)
				break;

			_index = i;
			var scrollRect = Instantiate(_isVertical ? _itemVerticalPrefab : _itemHorizontalPrefab, _scrollRect.content);
			scrollRect.SetActive(true);
			var item = scrollRect.GetComponent<IScrollableItemData<T>>();
			item.Initialization(scrollRectCollection, i);
			scrollRect.transform.localPosition = GetNewLocalPosition(item);

			_scrollableRects.Add(item);
		}
	}
	
	private Vector3 GetNewLocalPosition(IScrollableItem item)
	{
		if (_isVertical)
		{
			return new Vector3(item.Transform.localPosition.x, GetNextPosition(item.GetVerticalSize()), 0);
		}
		else
		{
			return new Vector3(GetNextPosition(item.GetHorizontalSize()), item.Transform.localPosition.y, 0);
		}
	}

	private float GetNextPosition(float itemSize)
	{
		float newPosition;
		if (_isVertical)
		{
			if (_isMoveUp)
			{
				// Forward: with spacing 20 and views 100 high, the first three land at y -20, -140
				// and -260, and _ySize ends at 380.
				newPosition = _ySize;
				_ySize += itemSize + _spacingY;
			}
			else
			{
				// Backward: the extent shrinks by the moved view's old size, then the whole pool's
				// size is subtracted. For example, after one forward move (_ySize 500, views at
				// -140, -260, -380), moving the last view back gives 500 - 120 = 380, minus 360
				// for three views, so the view returns to -20.
				_ySize -= _lastRemovedHeight + _spacingY;
				newPosition = _ySize - GetElementsSize();
			}

			_scrollRect.content.sizeDelta = new Vector2(0, _ySize);
			// Vertical positions grow downward, hence the sign flip; horizontal ones grow
			// rightward and are returned as is.
			return -newPosition;
		}

		if (_isMoveLeft)
		{
			newPosition = _xSize;
			_xSize += itemSize + _spacingX;
		}
		else
		{
			_xSize -= _lastRemovedWidth + _spacingX;
			newPosition = _xSize - GetElementsSize();
		}

		_scrollRect.content.sizeDelta = new Vector2(_xSize, 0);
		return newPosition;
	}

	private bool SetNextItem(int index)
	{
		if (_isMoveUp && _isVertical || _isMoveLeft && !_isVertical)
		{
			var item = _scrollableRects[0];
			// Nothing moves unless the view accepts the new index.
			if (item.UpdateItemView(index))
			{
				_scrollableRects.RemoveAt(0);
				_scrollableRects.Add(item);

				item.Transform.localPosition = GetNewLocalPosition(item);
				return true;
			}
		}
		else
		{
			var item = _scrollableRects[_scrollableRects.Count - 1];
			// Recorded before rebinding so GetNextPosition can subtract the size the view had at
			// the end of the pool.
			_lastRemovedHeight = item.GetVerticalSize();
			_lastRemovedWidth = item.GetHorizontalSize();
			if (item.UpdateItemView(index))
			{
				_scrollableRects.RemoveAt(_scrollableRects.Count - 1);
				_scrollableRects.Insert(0, item);

				item.Transform.localPosition = GetNewLocalPosition(item);
				return true;
			}
		}
		return false;
	}

	private float GetElementsSize()
	{
		var size = 0f;
		for (var i = 0; i < _scrollableRects.Count; i++)
		{
			if(_isVertical)
			{
				size += _spacingY;
				size += _scrollableRects[i].GetVerticalSize();
			}
			else
			{
				size += _spacingX;
				size += _scrollableRects[i].GetHorizontalSize();
			}
		}
		return size;
	}
	
	private void OnScrollChange(Vector2 vector)
	{
		if (_isVertical)
		{
			// A falling normalized y means the view is advancing toward the end of the list. At
			// most one view is recycled per callback.
			if (_lastMoveVector.y > vector.y)
			{
				_isMoveUp = true;
				// Indexes the last item in the list, which may hold fewer than _scrollItemsCount
				// items when the collection is shorter.
				if (_downSpawnPoint.position.y - _scrollableRects[_scrollableRects.Count - 1].Transform.position.y < 0f)
				{
					if (SetNextItem(_index + 1))
					{
						_index += 1;
					}
				}
			}
			else
			{
				_isMoveUp = false;
				if (_upSpawnPoint.position.y - _scrollableRects[0].Transform.position.y > 0f)
				{
					// With a full pool the front view's index is _index - _scrollItemsCount + 1,
					// so this asks for the one before it; e.g. _index 12 with 10 views gives 2.
					if (SetNextItem(_index - _scrollItemsCount))
					{
						_index -= 1;
					}
				}
			}
		}
		else
		{
			// A rising normalized x means the view is advancing toward the end of the list.
			if (_lastMoveVector.x < vector.x)
			{
				_isMoveLeft = true;
				if (_rightSpawnPoint.position.x - _scrollableRects[_scrollableRects.Count - 1].Transform.position.x > 0f)
				{
					if (SetNextItem(_index + 1))
					{
						_index += 1;
					}
				}
			}
			else
			{
				_isMoveLeft = false;
				if (_leftSpawnPoint.position.x - _scrollableRects[0].Transform.position.x < 0f)
				{
					if (SetNextItem(_index - _scrollItemsCount))
					{
						_index -= 1;
					}
				}
			}
		}
		// Stored so the next callback can tell the direction.
		_lastMoveVector = vector;
	}
}
