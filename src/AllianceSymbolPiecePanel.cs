/*
 * Scrolling picker for one layer of an alliance symbol. Initialize stores the sprites, the
 * starting index and a callback, and marks the panel for building. The next Update creates one
 * pooled item per sprite, tagged with its index, and centers the scroll view on the starting item.
 * After that it passes each centered item to the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllianceSymbolPiecePanel : MonoBehaviour
{
    [SerializeField]
    private UIWrapContent m_WrapContent;

    [SerializeField]
    private UIScrollView m_ScrollView;

    [SerializeField]
    private GameObject m_Renderer;

    [SerializeField]
    private UICenterOnChild m_Center;

    private Action<GameObject> m_Callback;
    private bool m_NeedUpdate = false;
    private GameObjectPool m_ItemPool = new GameObjectPool();
    private List<GameObject> m_ItemList = new List<GameObject>();
    private int m_SelectIndex = -1;
    private string[] m_Sprites;

    public void Initialize(string[] sprites, int selectedIndex, Action<GameObject> callback)
    {
        m_Callback = callback;
        // The pool is set up right away, while the items themselves are created later in Update.
        m_ItemPool.Initialize(m_Renderer, gameObject);
        m_NeedUpdate = true;
        m_SelectIndex = selectedIndex;
        m_Sprites = sprites;
    }

    private void Update()
    {
        // The flag is cleared first, so the items are built only once for each Initialize call.
        if(m_NeedUpdate)
        {
            m_NeedUpdate = false;
            UpdateData();
        }
    }
    
    private void UpdateData()
    {
        for (int i = 0; i < m_Sprites.Length; ++i)
        {
            GameObject go = m_ItemPool.AddChild(m_WrapContent.gameObject); 
            go.SetActive(true);
            UISprite sprite = go.GetComponent<UISprite>();
            sprite.spriteName = m_Sprites[i];
            AllianceSymbolPiece piece = go.GetComponent<AllianceSymbolPiece>();
            piece.index = i;
            m_ItemList.Add(go);
        }

        m_WrapContent.SortBasedOnScrollMovement();
        m_WrapContent.WrapContent();

        // Centering here calls OnCenter directly, so the callback fires once for the starting
        // selection.
        SetSelectedIndex(m_SelectIndex);

        // The center handler is hooked only after the forced centering.
        m_Center.onCenter = OnCenter;
    }

    /// <summary>
    /// selectedIndex must lie within m_ItemList, which holds one item per sprite.
    /// </summary>
    private void SetSelectedIndex(int selectedIndex)
    {
        // force change index
        GameObject go = m_ItemList[selectedIndex];
        CenterOn(go.transform);
        m_WrapContent.WrapContent();            
    }
    
    private void OnCenter(GameObject go)
    {
        if(go != null && m_Callback != null)
        {
            m_Callback(go);
        }
    }

    /// <summary>
    /// Moves the panel so the target lands on panelCenter, changing only the axes the scroll view
    /// can move along. The callback then receives the target.
    /// </summary>
    private void CenterOn(Transform target, Vector3 panelCenter)
    {
        if (target != null && m_ScrollView != null && m_ScrollView.panel != null)
        {
            Transform panelTrans = m_ScrollView.panel.cachedTransform;

            // Figure out the difference between the target's parent's local coordinates and the target's local coordinates
            Vector3 localOffset = panelTrans.InverseTransformPoint(target.position);

            // Move the entire scroll view to offset the target to world center
            Vector3 panelCenterLocalOffset = panelTrans.InverseTransformPoint(panelCenter);

            // The target's offset from the panel center, in panel-local space; subtracting it from
            // the panel position brings the target to the center.
            Vector3 localCenter = localOffset - panelCenterLocalOffset;

            if (!m_ScrollView.canMoveHorizontally)
                localCenter.x = 0f;

            if (!m_ScrollView.canMoveVertically)
                localCenter.y = 0f;

            localCenter.z = 0f;

            // Update the scroll position
            panelTrans.localPosition -= localCenter;

            OnCenter(target.gameObject);
        }
    }

    private void CenterOn(Transform target)
    {
        if (m_ScrollView != null && m_ScrollView.panel != null)
        {
            Vector3[] corners = m_ScrollView.panel.worldCorners;
            // The panel center is the midpoint of two opposite corners of the panel.
            Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
            CenterOn(target, panelCenter);
        }
    }
}
