/*
 * Recycles a fixed set of grid children so a scroll list appears endless. Awake turns on soft
 * clipping for the enclosing panel, keeps the scroll view within the panel, and stores the cell
 * size and arrangement. Each LateUpdate then moves the item that scrolled out of view at one end
 * to one cell past the other end, keeping _itemList in on-screen order.
 */
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class LoopScrollView : MonoBehaviour
{
	/// <summary>
	/// x and y are the cell width and height; z is 1 only for horizontal grids and w is 1 only for
	/// vertical ones, so the offset moves along one axis.
	/// </summary>
	Vector4 _posParam;
	Transform	_cachedTransform;
	System.Collections.Generic.List<UIWidget>	_itemList = new System.Collections.Generic.List<UIWidget>();

	void Awake()
	{
		_cachedTransform = transform;
		var p = transform.GetComponentInParent<UIPanel>();
		if(p)
		{
			p.clipping = UIDrawCall.Clipping.SoftClip;
		}
		var sv = transform.GetComponentInParent<UIScrollView>();
		if(sv)
		{
			sv.restrictWithinPanel = true;
		}
		UIGrid	uiGrid = GetComponent<UIGrid>();
		_posParam = new Vector4(uiGrid.cellWidth, uiGrid.cellHeight,
			(uiGrid.arrangement == UIGrid.Arrangement.Horizontal) ? 1 : 0,
			(uiGrid.arrangement == UIGrid.Arrangement.Vertical) ? 1 : 0);
	}

	void Start()
	{
		CheckChildCount();
	}

	void LateUpdate()
	{
		if(_itemList.Count > 1)
		{
			int toIndex = -1;
			int fromIndex = -1;
			int	d = 0;
			var b0 = _itemList[0].isVisible;
			var b1 = _itemList[_itemList.Count - 1].isVisible;
			// An item moves only when exactly one end item is visible.
			if(b0 == b1)
			{
				return;
			}
			else if(b0)
			{
				toIndex = _itemList.Count - 1;
				fromIndex = 0;
				d = -1;
			}
			else if(b1)
			{
				toIndex = 0;
				fromIndex = _itemList.Count - 1;
				d = 1;
			}
			if(toIndex > -1)
			{
				var toItem = _itemList[toIndex];
				// Example: in a horizontal grid with cellWidth 100, the first item at x 0 is
				// visible and the last is hidden, so d is -1. The last item moves to x -100 and is
				// inserted at the front.
				var offset = new Vector3(d * _posParam.x * _posParam.z, -d * _posParam.y * _posParam.w, 0.0f);
				toItem.cachedTransform.localPosition = _itemList[fromIndex].cachedTransform.localPosition + offset;
				_itemList.RemoveAt(toIndex);
				_itemList.Insert(fromIndex, toItem);
			}
		}
		else
		{
			CheckChildCount();
		}
	}

	void CheckChildCount()
	{
		if (_itemList.Count != _cachedTransform.childCount)
		{
			_itemList.Clear();
			for (int i = 0; i < _cachedTransform.childCount; i++)
			{
				var child = _cachedTransform.GetChild(i);
				var widget = child.GetComponent<UIWidget>();
				_itemList.Add(widget);
			}
		}
	}
}
