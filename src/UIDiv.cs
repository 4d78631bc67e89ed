/*
 * A UITable that flows children left to right, starting a new row when the next child plus twice
 * padding.x would pass Xbound. Each row is as tall as its tallest child, and rows counts the rows
 * made. A first pass stores each child's scale-adjusted bounds, and a second pass places each
 * child. For any pivot other than TopLeft, every child, or its SpringPosition target, is then
 * shifted by that pivot's fraction of the total bounds. Reposition runs this and then applies the
 * panel constraint and the onReposition callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDiv : UITable
{
	public int Xbound = 500;
	public int rows = 1;
	protected override void RepositionVariableSize (List<Transform> children)
	{
		rows = 1;
		float x = 0f;
		float y = 0f;
		float maxYOfCurrentRow = 0f;
		
		Bounds[] bounds = new Bounds[children.Count];
		
		int cellIndexX = 0;
		int cellIndexY = 0;
		
		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, !hideInactive);
			
			Vector3 localScale = t.localScale;
			// Scaling min and max by localScale makes widths reflect the child's scale, e.g. a
			// 100-wide child at scale 0.5 counts as 50.
			b.min = Vector3.Scale(b.min, localScale);
			b.max = Vector3.Scale(b.max, localScale);
			bounds[i] = b;
			
			if (++cellIndexX >= columns && columns > 0)
			{
				cellIndexX = 0;
				cellIndexY++;
			}
		}
		
		cellIndexX = 0;
		cellIndexY = 0;
		
		Vector2 pivotOffset = NGUIMath.GetPivotOffset(cellAlignment);
		
		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			Bounds b = bounds[i];
			// m and e are copies of b, so the Lerp terms below reduce to zero and pos.x is x +
			// extents.x - center.x + padding.x.
			Bounds m = b;
			Bounds e = b;

			//Check is this Ele width is too large, lets add to next row
			if (x + m.size.x + padding.x * 2 > Xbound)
			{
				cellIndexX = 0;
				cellIndexY++;
				rows++;
				//We are gonna start to next line
				x = 0;
				//We are making y larger
				y += maxYOfCurrentRow + padding.y * 2;
				
				Vector3 pos = t.localPosition;
                
				pos.x = x + b.extents.x - b.center.x;
				pos.x -= Mathf.Lerp(0f, b.max.x - b.min.x - m.max.x + m.min.x, pivotOffset.x) - padding.x;
				
				if (direction == Direction.Down)
				{
					pos.y = -y - b.extents.y - b.center.y;
					pos.y += Mathf.Lerp(b.max.y - b.min.y - e.max.y + e.min.y, 0f, pivotOffset.y) - padding.y;
				}
				else
				{
					pos.y = y + b.extents.y - b.center.y;
					pos.y -= Mathf.Lerp(0f, b.max.y - b.min.y - e.max.y + e.min.y, pivotOffset.y) - padding.y;
				}
				
				t.localPosition = pos;
				
				x += m.size.x + padding.x * 2;
				// The wrapped child opens the new row, so its height resets the running row
				// maximum.
				maxYOfCurrentRow = bounds[i].size.y;
			}else
			{
				Vector3 pos = t.localPosition;
				
				// E.g. a 100-wide child centered at 0 with padding 5 at x 0 sits at 55, and x
				// advances to 110.
				pos.x = x + b.extents.x - b.center.x;
				pos.x -= Mathf.Lerp(0f, b.max.x - b.min.x - m.max.x + m.min.x, pivotOffset.x) - padding.x;
				if (direction == Direction.Down)
				{
					pos.y = -y - b.extents.y - b.center.y;
					pos.y += Mathf.Lerp(b.max.y - b.min.y - e.max.y + e.min.y, 0f, pivotOffset.y) - padding.y;
				}
				else
				{
					pos.y = y + b.extents.y - b.center.y;
					pos.y -= Mathf.Lerp(0f, b.max.y - b.min.y - e.max.y + e.min.y, pivotOffset.y) - padding.y;
				}
				
				t.localPosition = pos;
				x += m.size.x + padding.x * 2;
				maxYOfCurrentRow = Mathf.Max(maxYOfCurrentRow, bounds[i].size.y);
			}	
		}
		if (pivot != UIWidget.Pivot.TopLeft)
		{
			pivotOffset = NGUIMath.GetPivotOffset(pivot);
			
			float totalWidth;
			float totalHeight;

			Bounds probabounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
			// E.g. pivot Center and bounds 400×200 give totalWidth 200 and totalHeight -100, so
			// children move left 200 and up 100.
			totalWidth = Mathf.Lerp(0f, probabounds.size.x, pivotOffset.x);
			totalHeight = Mathf.Lerp(-probabounds.size.y, 0f, pivotOffset.y);

			Transform trans = transform;
			// This covers every direct child, including ones GetChildList left out of the layout.
			for (int i = 0; i < trans.childCount; ++i)
			{
				Transform t = trans.GetChild(i);
				
				SpringPosition sp = t.GetComponent<SpringPosition>();
				
				if (sp != null)
				{
					sp.target.x -= totalWidth;
					sp.target.y -= totalHeight;
				}
				else
				{
					Vector3 pos = t.localPosition;
					pos.x -= totalWidth;
					pos.y -= totalHeight;
					t.localPosition = pos;
				}
			}
		}
	}

	[ContextMenu("Execute")]
	public override void Reposition() {
		if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this))
			Init();

		mReposition = false;
		Transform myTrans = transform;
		List<Transform> children = GetChildList();

		// With no children nothing moves, but the panel constraint and onReposition still run.
		if (children.Count > 0)
			RepositionVariableSize(children);

		if (keepWithinPanel && mPanel != null)
		{
			mPanel.ConstrainTargetToBounds(myTrans, true);
			UIScrollView sv = mPanel.GetComponent<UIScrollView>();
			if (sv != null) sv.UpdateScrollbars(true);
		}

		if (onReposition != null) onReposition();
	}
}
