/*
 * Fills one reward cell with the icon and localized name of the item found by the reward's
 * internal ID. An unknown ID leaves the cell unchanged.
 */
using UnityEngine;

public class GveBossRewardRenderer : MonoBehaviour
{
    public UITexture m_ItemIcon;
    public UILabel m_ItemName;

    public void SetData(Reward.RewardsValuePair reward)
    {
        ItemStaticInfo build = ConfigManager.inst.DB_Items.GetItem(reward.internalID);
        if (build != null)
        {
            BuilderFactory.Instance.HandyBuild(m_ItemIcon, build.ImagePath, null);
            m_ItemName.text = build.LocName;
        }
    }

}
