/*
 * Lists packages as banners in a scrolling grid and shows the selected one in a shared
 * IAPStorePackageRenderer. Each banner calls OnItemSelected, which passes the package and this
 * object's OnPurchaseBegin and OnPurchaseEnd to the renderer. Set both actions before SetData,
 * because SetData selects the first banner straight away. FocusPackage finds a banner by group id,
 * selects it and scrolls it to the panel centre.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IAPStorePackageSuit : IAPStoreRenderer
{
    public IAPStorePackageRenderer m_PackageRenderer;

    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;

    public GameObject m_ItemPrefab;

    public Action OnPurchaseBegin;
    public Action<int> OnPurchaseEnd;

    List<IAPStorePackageBanner> m_ItemList = new List<IAPStorePackageBanner>();

    /// <summary>
    /// Appends banners without removing existing ones, then selects m_ItemList[0], so at least one
    /// banner must exist.
    /// </summary>
    public void SetData(List<IAPStorePackage> packages)
    {
        for (int i = 0; i < packages.Count; i++)
        {
            IAPStorePackage package = packages[i];

            GameObject itemObj = UnityEngine.Object.Instantiate<GameObject>(m_ItemPrefab);
            itemObj.SetActive(true);
            itemObj.transform.parent = m_Grid.transform;
            itemObj.transform.localPosition = Vector3.zero;
            itemObj.transform.localScale = Vector3.one;
            IAPStorePackageBanner itemRenderer = itemObj.GetComponent<IAPStorePackageBanner>();
            itemRenderer.SetData(package, OnItemSelected);
            m_ItemList.Add(itemRenderer);
        }

        m_ItemList[0].Select();
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    public override void UpdateUI()
    {
        m_PackageRenderer.UpdateUI();
    }

    /// <summary>
    /// Does nothing if no banner's package group has this internalId.
    /// </summary>
    public void FocusPackage(int groudId)
    {
        var item = FindPackageItem(groudId);
        if (item)
        {
            item.Select();
            FocusChild(item.transform);
        }
    }

    void OnItemSelected(IAPStorePackage package)
    {
        m_PackageRenderer.SetData(package, OnPurchaseBegin, OnPurchaseEnd);
    }

    IAPStorePackageBanner FindPackageItem(int groupId)
    {
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            IAPStorePackageBanner child = m_ItemList[i];
            if (child != null)
            {
                IAPStorePackage rec = child.Package;
                if (groupId == rec.group.internalId)
                    return child;
            }
        }

        return null;
    }

    /// <summary>
    /// Moves the panel by the offset between the target and the panel centre, and shifts the clip
    /// offset by the same amount so the content scrolls instead of moving on screen. MoveRelative
    /// then applies the constraint offset to keep the view inside the content bounds. Example: a
    /// target 300 units right of centre gives offsetD.x = 300, panel x drops by 300 and
    /// clipOffset.x rises by 300.
    /// </summary>
    void FocusChild(Transform t)
    {
        // Find the target center position
        var corners = m_ScrollView.panel.worldCorners;
        Vector3 initPos = Vector3.Lerp(corners[0], corners[2], 0.5f);

        Vector3 toLocal = m_ScrollView.panel.transform.InverseTransformPoint(t.position);
        Vector3 fromLocal = m_ScrollView.panel.transform.InverseTransformPoint(initPos);
        Vector3 offsetD = toLocal - fromLocal;

        // Move the panel to the new center position
        m_ScrollView.panel.transform.localPosition -= offsetD;
        // Offset object's clip offset
        Vector4 clipOffset = m_ScrollView.panel.clipOffset;
        clipOffset.x += offsetD.x;
        clipOffset.y += offsetD.y;
        m_ScrollView.panel.clipOffset = clipOffset;

        // Spring the panel to limit its state
        Bounds bound = m_ScrollView.bounds;
        Vector3 constraintOffset = m_ScrollView.panel.CalculateConstrainOffset(bound.min, bound.max);
        m_ScrollView.MoveRelative(constraintOffset);
    }
}
