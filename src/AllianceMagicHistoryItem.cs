/*
 * Shows one history entry and reports back once its height is settled. SetData fills the label,
 * shows the ally or the defense background, and records that background's height. On the first
 * Update after that, the item reads the height again. If the height has changed, the item resizes
 * its own widget and shifts its collider to match. In either case InitCallBack runs a single time,
 * because isInit is then set.
 */
using UnityEngine;
using System;

public class AllianceMagicHistoryItem : MonoBehaviour {

    public UISprite normalBg;
    public UISprite defenseBg;
    public UILabel content;
    private bool isInit = false;
    /// <summary>
    /// Background height recorded by SetData; Update compares the current height against it.
    /// </summary>
    private int initSize;
    public Action<AllianceMagicHistoryItem> InitCallBack;

    public void SetData(IHistoryData data)
    {
        content.text = data.Content;
        NGUITools.SetActive(normalBg.gameObject, data.IsAlly);
        NGUITools.SetActive(defenseBg.gameObject, !data.IsAlly);
        initSize = normalBg.gameObject.activeSelf ? normalBg.height : defenseBg.height;
    }

    void Update()
    {
        if(!isInit)
        {
            int height = initSize;
            if(normalBg.gameObject.activeSelf)
            {
                height = normalBg.height;
            }
            else
            {
                height = defenseBg.height;
            }
            // The height is unchanged, so the widget and collider keep their sizes and only the
            // callback is needed.
            if(height == initSize)
            {
                if(InitCallBack != null)
                {
                    InitCallBack(this);
                }
                
                isInit = true;
                return;
            }
            
            // Growth gives a negative offset and shrinkage a positive one; for example, 100
            // growing to 140 gives interval 40 and center.y -20.
            int multi = -1;
            if(initSize > height)
            {
                multi = 1;
            }
            int interval = Mathf.Abs(initSize - height);
            
            UIWidget selfwidget = GetComponent<UIWidget>();
            selfwidget.height = height;
            
            BoxCollider collider = GetComponent<BoxCollider>();
            Vector3 center = collider.center;
            // interval / 2 is integer division, so an odd interval such as 41 moves the center by
            // 20.
            center.y = multi * (interval / 2);
            collider.center = center;
            
            initSize = height;
            if(InitCallBack != null)
            {
                InitCallBack(this);
            }
            
            isInit = true;
        }
    }
}
