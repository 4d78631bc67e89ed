/*
 * Runs an auto-rotating carousel of store packages with pager knobs. MyWrapContent moves a child
 * by a full loop length when it drifts more than half a loop from the panel centre, but only if
 * its new slot lies within minIndex..maxIndex. IAPStoreRotator rebuilds panels and knobs from a
 * package list. In Update it counts to five seconds, then tweens the wrap content 860 units left
 * over one second, wrapping every frame while the tween runs; dragging, or having two or fewer
 * packages, stops it. When UICenterOnChild centres an item, the label and knob follow it, and the
 * checked knob picks the package for the detail popup.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class MyWrapContent : UIWrapContent
{
    public override void WrapContent()
    {
        // extents is half the total length of all children. Example: itemSize 200 and 5 children
        // give extents 500 and ext2 1000, so a child 520 left of centre jumps 1000 to the right.
        float extents = itemSize * mChildren.Count * 0.5f;
        Vector3[] corners = mPanel.worldCorners;

        for (int i = 0; i < 4; ++i)
        {
            Vector3 v = corners[i];
            // Panel corners are converted into this transform's local space so they can be
            // compared with the children's localPosition.
            v = mTrans.InverseTransformPoint(v);
            corners[i] = v;
        }

        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
        bool allWithinRange = true;
        float ext2 = extents * 2f;

        if (mHorizontal)
        {
            float min = corners[0].x - itemSize;
            float max = corners[2].x + itemSize;

            for (int i = 0, imax = mChildren.Count; i < imax; ++i)
            {
                Transform t = mChildren[i];
                float distance = t.localPosition.x - center.x;

                if (distance < -extents)
                {
                    Vector3 pos = t.localPosition;
                    pos.x += ext2;
                    distance = pos.x - center.x;

                    // realIndex is the slot the child would take after the jump. With itemSize 200
                    // and pos.x -400 it is -2.
                    int realIndex = Mathf.RoundToInt(pos.x / itemSize);

                    // minIndex == maxIndex means no limit. Otherwise a jump outside the range is
                    // skipped and allWithinRange is cleared.
                    if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else allWithinRange = false;
                }
                else if (distance > extents)
                {
                    Vector3 pos = t.localPosition;
                    pos.x -= ext2;
                    distance = pos.x - center.x;
                    int realIndex = Mathf.RoundToInt(pos.x / itemSize);

                    if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else allWithinRange = false;
                }
                else if (mFirstTime) UpdateItem(t, i);

                if (cullContent)
                {
                    distance += mPanel.clipOffset.x - mTrans.localPosition.x;
                }
            }
        }
        else
        {
            // The vertical branch mirrors the horizontal one on the y axis.
            float min = corners[0].y - itemSize;
            float max = corners[2].y + itemSize;

            for (int i = 0, imax = mChildren.Count; i < imax; ++i)
            {
                Transform t = mChildren[i];
                float distance = t.localPosition.y - center.y;

                if (distance < -extents)
                {
                    Vector3 pos = t.localPosition;
                    pos.y += ext2;
                    distance = pos.y - center.y;

                    int realIndex = Mathf.RoundToInt(pos.y / itemSize);

                    if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else allWithinRange = false;
                }
                else if (distance > extents)
                {
                    Vector3 pos = t.localPosition;
                    pos.y -= ext2;
                    distance = pos.y - center.y;
                    int realIndex = Mathf.RoundToInt(pos.y / itemSize);

                    if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else allWithinRange = false;
                }
                else if (mFirstTime) UpdateItem(t, i);

                if (cullContent)
                {
                    distance += mPanel.clipOffset.y - mTrans.localPosition.y;
                }
            }
        }

        // If a child could not wrap because of the index range, the scroll view restricts itself
        // within the panel so it cannot run past the limited ends.
        mScroll.restrictWithinPanel = !allWithinRange;
    }
}

public class IAPStoreRotator : MonoBehaviour
{
    /// <summary>
    /// Seconds to wait before the next automatic step.
    /// </summary>
    const float ROTATOR_INTERVAL = 5f;

    public UILabel m_PackageName;

    public GameObject m_PackagePrefab;
    public UIWrapContent m_WrapContent;
    public UICenterOnChild m_Center;
    public UIGrid m_PackageGrid;
    public UIScrollView m_PackageScrollView;

    public GameObject m_KnobPrefab;
    public UIGrid m_KnobGrid;

    List<IAPStorePackage> m_Packages;
    /// <summary>
    /// Accumulates deltaTime. It is reset to 0 when a step starts or the rotator stops.
    /// </summary>
    float m_RotatorSeconds = 0;
    /// <summary>
    /// True while a step tween runs, so Update calls WrapContent each frame to move children that
    /// scroll out.
    /// </summary>
    bool m_Rotating;
    TweenPosition m_TweenPosition;

    List<IAPStorePackagePanel> m_ItemPackageList = new List<IAPStorePackagePanel>();
    List<UIToggle> m_KnobList = new List<UIToggle>();

    public void SetPackageList(List<IAPStorePackage> packages)
    {
        m_Packages = packages;
        UpdateItemPackages();
    }

    public void OnShowPackageDetail()
    {
        var param = new IAPBuyConfirmPopup.Parameter();
        param.package = m_Packages[GetSelectedIndex()];
        UIManager.inst.OpenPopup("IAPBuyConfirmPopup", param);
    }

    /// <summary>
    /// Also disables any running tween, leaving the content where it stopped.
    /// </summary>
    void StopRotator()
    {
        m_RotatorSeconds = 0;
        m_Rotating = false;

        if (m_TweenPosition)
            m_TweenPosition.enabled = false;
    }

    void Update()
    {
        // With two or fewer packages the carousel never rotates on its own.
        if (m_Packages == null || m_Packages.Count <= 2)
        {
            StopRotator();
            return;
        }

        if (m_PackageScrollView.isDragging == true)
        {
            StopRotator();
            return;
        }

        // The counter restarts as the tween starts and keeps counting during it, so the one-second
        // tween is part of the next five-second interval. Each step moves the content 860 units
        // left of where it currently is.
        if(m_RotatorSeconds > ROTATOR_INTERVAL)
        {
            m_RotatorSeconds = 0;
            Vector3 vPos = m_WrapContent.transform.localPosition;
            vPos.x -= 860;
            m_TweenPosition = TweenPosition.Begin(m_WrapContent.gameObject, 1f, vPos, false);
            m_TweenPosition.SetOnFinished(OnTweenFinished);
            m_Rotating = true;
        }
        else
        {
            m_RotatorSeconds += Time.deltaTime;
        }

        if (m_Rotating)
        {
            m_WrapContent.WrapContent();
        }
    }

    /// <summary>
    /// Recenter snaps the scroll view to the nearest child; OnCenter, set as onCenter in
    /// UpdateItemPackages, then updates the label and knob.
    /// </summary>
    private void OnTweenFinished()
    {
        m_Rotating = false;
        m_Center.Recenter();
    }

    void ClearItemPackages()
    {
        foreach (UIToggle item in m_KnobList)
        {
            item.gameObject.SetActive(false);
            item.transform.parent = null;
            UnityEngine.Object.Destroy(item.gameObject);
        }

        m_KnobList.Clear();

        foreach (IAPStorePackagePanel item in m_ItemPackageList)
        {
            item.gameObject.SetActive(false);
            item.transform.parent = null;
            UnityEngine.Object.Destroy(item.gameObject);
        }

        m_ItemPackageList.Clear();
    }

    /// <summary>
    /// The rotator is stopped and old views destroyed before the wrap content is reset to zero and
    /// rebuilt. Knobs and panels are created in package order, so index i means the same package in
    /// m_Packages, m_KnobList and m_ItemPackageList.
    /// </summary>
    void UpdateItemPackages()
    {
        StopRotator();
        ClearItemPackages();

        m_WrapContent.transform.localPosition = Vector3.zero;

        for (int i = 0; i < m_Packages.Count; i++)
        {
            GameObject knobObj = UnityEngine.Object.Instantiate<GameObject>(m_KnobPrefab);
            knobObj.SetActive(true);
            knobObj.transform.parent = m_KnobGrid.transform;
            knobObj.transform.localScale = Vector3.one;
            UIToggle knob = knobObj.GetComponent<UIToggle>();
            m_KnobList.Add(knob);
        }

        m_KnobGrid.Reposition();

        for (int i = 0; i < m_Packages.Count; i++)
        {
            IAPStorePackage package = m_Packages[i];

            GameObject itemObj = UnityEngine.Object.Instantiate<GameObject>(m_PackagePrefab);
            itemObj.SetActive(true);
            itemObj.transform.parent = m_WrapContent.transform;
            itemObj.transform.localScale = Vector3.one;
            IAPStorePackagePanel itemRenderer = itemObj.GetComponent<IAPStorePackagePanel>();
            itemRenderer.SetData(package);
            m_ItemPackageList.Add(itemRenderer);
        }

        // Rebuilds the wrap content's child list from the new panels before centring is hooked up.
        m_WrapContent.SortBasedOnScrollMovement();
        m_Center.onCenter = OnCenter;
        m_PackageGrid.Reposition();
        m_PackageScrollView.ResetPosition();
    }

    /// <summary>
    /// An object not found among the panels falls back to index 0, which is then used for both the
    /// name label and the knob.
    /// </summary>
    void OnCenter(GameObject go)
    {
        IAPStorePackagePanel centeredObject = go.GetComponent<IAPStorePackagePanel>();
        int idx = m_ItemPackageList.IndexOf(centeredObject);
        if (idx < 0)
            idx = 0;
        IAPStorePackage package = m_Packages[idx];

        m_PackageName.text = ScriptLocalization.Get(package.group.name, true);

        // update knob
        m_KnobList[idx].Set(true);
    }

    /// <summary>
    /// Returns the first checked knob, or -1 when none is on. OnShowPackageDetail uses the result
    /// directly as an index into m_Packages, so a knob must be checked by then.
    /// </summary>
    int GetSelectedIndex()
    {
        for (int i = 0; i < m_KnobList.Count; ++i)
        {
           if (m_KnobList[i].value == true)
               return i;
        }

        return -1;
    }
}
