/*
 * Wish well controller that shows a floating wish button above the building while the
 * WishWellPayload singleton reports gems above zero. InitBuilding loads the button template,
 * subscribes to the payload's update event and requests data. OnChanged requests again only when
 * the highest wish well level has changed. Dispose removes the subscription, and server replies
 * are decoded into the same payload whose event drives the button.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingControllerWishWell : BuildingControllerNew
{
    private const string WISH_WELL_PATH = "Prefab/City/CollectionWishUI";
    private GameObject m_Template;
    private GameObject m_WishButton;
    private int m_CurrentLevel;

    public BuildingControllerWishWell() { }

    public override void InitBuilding()
    {
        base.InitBuilding();
        m_Template = AssetManager.Instance.HandyLoad(WISH_WELL_PATH, null) as GameObject;
        
        WishWellPayload.Instance.onWishWellDataUpdated += OnWishWellDataUpdated;
        // Cached so OnChanged can tell a wish well level change apart from other building changes.
        m_CurrentLevel = CityManager.inst.GetHighestBuildingLevelFor("wish_well");
        RequestWishWellData();
    }

    public override void Dispose()
    {
        base.Dispose();
        // Unsubscribing keeps the long-lived payload singleton from calling back into a disposed
        // controller.
        WishWellPayload.Instance.onWishWellDataUpdated -= OnWishWellDataUpdated;
    }

    public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
    {
        base.AddActionButton(ref ftl);
        ftl.Add(CCBPair["wish"]);
    }

    private void OnWishWellDataUpdated()
    {
        if (WishWellPayload.Instance.gems > 0)
        {
            // Created once and reused; later updates that still report gems leave the existing
            // button as it is.
            if (!m_WishButton)
            {
                m_WishButton = GameObject.Instantiate(m_Template) as GameObject;
                m_WishButton.transform.parent = transform;
                m_WishButton.transform.localPosition = new Vector3(0, 50, -10);
                m_WishButton.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
            }
        }
        else
        {
                        if (m_WishButton)
            {
                // Deactivated and detached first because Destroy only takes effect at the end of
                // the frame, so the button disappears at once.
                m_WishButton.SetActive(false);
                m_WishButton.transform.parent = null;
                GameObject.Destroy(m_WishButton);
                m_WishButton = null;
            }
        }
    }

    private void OnHandlePayload(bool ret, object data)
    {
        if (ret)
        {
            WishWellPayload.Instance.Decode(data);
        }
    }

    void RequestWishWellData()
    {
        // level is the highest level of wish wells.
        int level = CityManager.inst.GetHighestBuildingLevelFor("wish_well");
        // No request is sent unless the highest wish well level is above zero.
        if (level > 0)
        {
            MessageHub.inst.GetPortByAction("Wishing:loadData").SendLoader(null, OnHandlePayload, true, false);
        }
    }

    public override void OnChanged()
    {
        base.OnChanged();
        int wishLevel = CityManager.inst.GetHighestBuildingLevelFor("wish_well");
        if (m_CurrentLevel != wishLevel)
        {
            m_CurrentLevel = wishLevel;
            RequestWishWellData();
        }
    }
}
