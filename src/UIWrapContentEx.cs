/*
 * Extends NGUI's UIWrapContent so it recycles children laid out in a grid of rowNum lanes of
 * fixed-size cells, instead of a single line. Children are placed by list index, and each update
 * works out an item's data index from its position and passes it to onInitializeItem. WrapContent
 * moves children that leave the panel by the whole grid span to the other side. It keeps within
 * minIndex and maxIndex, and it stops once the last index has been shown while scrolling forward,
 * until the view moves back.
 */
using System;
using UnityEngine;


public class UIWrapContentEx : UIWrapContent
{
    //record last update index
    private int _lastUpdateRealIndex;

    /// <summary>
    /// The scroll view position at the last item update; WrapContent compares against it to detect
    /// scrolling back toward the start.
    /// </summary>
    private Vector3 _lastScrollViewPos;

    /// <summary>
    /// The number of lanes across the scroll direction: rows when horizontal, columns when
    /// vertical. It is used as a divisor, so it must be at least 1.
    /// </summary>
    public int rowNum = 1;

    public int itemWidth = 100;

    public int itemHeight = 100;



    protected override void ResetChildPositions()
    {
        for (int i = 0, imax = mChildren.Count; i < imax; ++i)
        {
            Transform t = mChildren[i];
            // Horizontal layout fills each column top to bottom, and vertical layout fills each
            // row left to right. With rowNum 3 and 100-unit cells, child 7 goes to (200, -100)
            // horizontally or (100, -200) vertically.
            t.localPosition = mHorizontal ? new Vector3(i / rowNum * itemWidth, -(i % rowNum) * itemHeight, 0f) : new Vector3((i % rowNum) * itemWidth, -(i / rowNum) * itemHeight, 0f);
            UpdateItem(t, i);
        }
    }

    protected override void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem != null)
        {
            // The row and column are read back from the position, so the index follows where a
            // wrapped child now sits. Vertically, (100, -200) with rowNum 3 gives row 2 and column
            // 1, so the real index is 3*2+1 = 7.
            int row = Mathf.Abs(Mathf.RoundToInt(item.localPosition.y / itemHeight));
            int column = Mathf.Abs(Mathf.RoundToInt(item.localPosition.x / itemWidth));
            int realIndex = 0;
            if (mHorizontal)
            {
                realIndex = rowNum * column + row;
            }
            else
            {
                realIndex = rowNum * row + column;
            }

            _lastUpdateRealIndex = realIndex;
            _lastScrollViewPos = mScroll.transform.localPosition;
            onInitializeItem(item.gameObject, index, realIndex);
        }
    }

    public override void SortBasedOnScrollMovement()
    {
        if (!CacheScrollView()) return;

        // First, we need to build a list of the active children
        mChildren.Clear();
        // Unlike the base class, the active children keep their hierarchy order and are not sorted
        // by position, because ResetChildPositions lays them out by list index.
        for (int i = 0; i < mTrans.childCount; ++i)
        {
            Transform t = mTrans.GetChild(i);
            if (!t.gameObject.activeInHierarchy)
            {
                continue;
            }

            mChildren.Add(t);
        }

        ResetChildPositions();
    }

    public override void WrapContent()
    {
        if (mScroll == null)  return;

        // Moving back toward the start (x growing or y falling) clears the end marker so that
        // wrapping resumes.
        if (mHorizontal && mScroll.transform.localPosition.x > _lastScrollViewPos.x || !mHorizontal && mScroll.transform.localPosition.y < _lastScrollViewPos.y)
        {
            _lastUpdateRealIndex = 0;
        }
        
        // With a range set, once an item whose real index is at least maxIndex minus minIndex has
        // been initialized, the view is held to its bounds and nothing moves. A range of 0..49
        // stops after index 49.
        if (minIndex != maxIndex && _lastUpdateRealIndex >= maxIndex - minIndex)
        {
            mScroll.restrictWithinPanel = true;
            mScroll.InvalidateBounds();
            return;
        } 

        
        // Half the span of all lines: 12 children, rowNum 3 and a height of 100 give 4 lines, so
        // extents is 200 and a jump is 400. Integer division drops a partial line, so 13 children
        // still count as 4.
        float extents = (mHorizontal ? itemWidth : itemHeight) * (mChildren.Count/rowNum) * 0.5f;

        Vector3[] corners = mPanel.worldCorners;
        for (int i = 0; i < 4; ++i)
        {
            Vector3 v = corners[i];
            v = mTrans.InverseTransformPoint(v);
            corners[i] = v;
        }

        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
        bool allWithinRange = true;
        float ext2 = extents * 2f; 
         
        if (mHorizontal)
        {
            float min = corners[0].x - itemWidth;
            float max = corners[2].x + itemWidth;

            for (int i = 0, imax = mChildren.Count; i < imax; ++i)
            {
                Transform t = mChildren[i];
                float localPosRef = t.localPosition.x - center.x;
                // A child more than half the span behind the center moves by the whole span, but
                // only if the lane at its new position lies in minIndex..maxIndex; equal bounds
                // mean no limit.
                if (localPosRef < -extents)
                {
                    Vector3 pos = t.localPosition;
                    pos.x += ext2;
                    localPosRef = pos.x - center.x;
                    int realIndex = Mathf.RoundToInt(pos.x / itemWidth);
                    if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else
                    {
                        // A blocked move leaves the child where it is and sets restrictWithinPanel
                        // at the end, so the view springs back at that edge.
                        allWithinRange = false;
                    }
                }
                else if (localPosRef > extents)
                {
                    Vector3 pos = t.localPosition;
                    pos.x -= ext2;
                    localPosRef = pos.x - center.x;
                    int realIndex = Mathf.RoundToInt(pos.x / itemWidth);
                    if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else
                    {
                        allWithinRange = false;
                    }
                }
                else if (mFirstTime)
                {
                    UpdateItem(t, i);
                }

                if (cullContent)
                {
                    localPosRef += mPanel.clipOffset.x - mTrans.localPosition.x;
                    // A pressed child keeps its active state, so an item under the finger is not
                    // hidden mid-touch.
                    if (!UICamera.IsPressed(t.gameObject))
                    {
                        NGUITools.SetActive(t.gameObject, (localPosRef > min) && (localPosRef < max), false);
                    }
                }
            }
        }
        else
        {
            float min = corners[0].y - itemHeight;
            float max = corners[2].y + itemHeight;

            for (int i = 0, imax = mChildren.Count; i < imax; ++i)
            {
                Transform t = mChildren[i];
                //Object has been destroyed (scene changed), skip it
                if (t == null) continue;

                float localPosRef = t.localPosition.y - center.y;

                 //wrap content forward
                if (localPosRef < -extents) //under scope
                {
                    Vector3 pos = t.localPosition;
                    pos.y += ext2;
                    localPosRef = pos.y - center.y;
                    int realIndex = Mathf.RoundToInt(pos.y / itemHeight);
                    if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else
                    {
                        allWithinRange = false;
                    }
                }
                else if (localPosRef > extents)
                {
                    Vector3 pos = t.localPosition;
                    pos.y -= ext2;
                    localPosRef = pos.y - center.y;
                    int realIndex = Mathf.RoundToInt(pos.y / itemHeight);
                    if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else
                    {
                        allWithinRange = false;
                    }
                }
                else if (mFirstTime)
                {
                    UpdateItem(t, i);
                }

                if (cullContent)
                {
                    localPosRef += mPanel.clipOffset.y - mTrans.localPosition.y;
                    if (!UICamera.IsPressed(t.gameObject))
                    {
                        NGUITools.SetActive(t.gameObject, (localPosRef > min) && (localPosRef < max), false);
                    }
                }
            }
        }
        mScroll.restrictWithinPanel = !allWithinRange;
        mScroll.InvalidateBounds(); 
    }

    public void RemoveScrollView()
    {
        // With no scroll view, WrapContent returns at its first check.
        mScroll = null; 
    }

}
