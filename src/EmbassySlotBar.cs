/*
 * Shows one embassy reinforcement slot. Setup stores the slot index and march id and looks up the
 * march. It then shows either the dragon panel or the no-dragon panel, builds troop rows sorted by
 * tier and priority, fills the owner's name, icon and hero level, and finally collapses the
 * details. OnExpandedClick toggles the expansion and reports the new state through
 * onExpandMarkClick. The send-home button reports the march owner's uid through
 * onSendTroopsHomeClick.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmbassySlotBar : MonoBehaviour
{
    /// <summary>
    /// Set by the owner of the slot. When either is null, its click does nothing beyond the local
    /// toggle.
    /// </summary>
    public System.Action<long> onSendTroopsHomeClick;
    public System.Action<bool> onExpandMarkClick;

    [System.Serializable]
    protected class Panel
    {
        public const string STATE_LOCKED_TEXT       = "LOCKED WAR SLOT";
        public const string STATE_UNLOCKED_TEXT     = "SEND TROOPS";

        public UILabel slotIndex;
        public UILabel playerName;
        public UILabel troopCount;
        public UILabel playerLevel;
        public UITexture playerIcon;
        public UIButton BT_SendTroopsHome;

        public UIButton BT_SlotExpend;
        public TweenRotation TweenRotate_ExpendButton;
        public TweenScale TweenScale_ExpendDetals;
        public TweenScale TweenScale_ExpendDragon;
        public TweenScale TweenScale_ExpandNoDragon;

        public GameObject dragonIcon;

        public UIWidget DetailContainer;
        public UIWidget DetailsTitle;
        public EmbassySlotBarDetail DetailBarOrg;
        public UIWidget DetailBarOrgWidget;

        public DragonUIInfo dragonUIInfo;
        public GameObject noDragonInfo;
    }

    /// <summary>
    /// Because Data is a struct held in a field, the assignments in Setup write directly into that
    /// field.
    /// </summary>
    private struct Data
    {
        public int slotIndex;
        public long marchId;
        public long uid;
        public DB.MarchData marchData;
    }

    [SerializeField]
    private Panel panel;
    private List<EmbassySlotBarDetail> _details = new List<EmbassySlotBarDetail>();
    /// <summary>
    /// Starts true, so the collapse at the end of the first Setup is a real change and plays the
    /// reverse tweens, closing the panel.
    /// </summary>
    private bool _detailExpended = true;
    private Data data;

    /// <summary>
    /// Sets the detail expended or collapsed. 
    /// </summary>
    /// <value><c>true</c> if detail expended; otherwise, <c>false</c>.</value>
    public bool detailExpended
    {
        get
        {
            return _detailExpended;
        }
        set
        {
            if(value != _detailExpended)
            {
                _detailExpended = value;
                if(_detailExpended)
                {
                    panel.TweenScale_ExpendDetals.PlayForward();
                    panel.TweenRotate_ExpendButton.PlayForward();
                    panel.TweenScale_ExpendDragon.PlayForward();
                    panel.TweenScale_ExpandNoDragon.PlayForward();
                }
                else
                {
                    panel.TweenScale_ExpendDragon.PlayReverse();
                    panel.TweenScale_ExpendDetals.PlayReverse();
                    panel.TweenRotate_ExpendButton.PlayReverse();
                    panel.TweenScale_ExpandNoDragon.PlayReverse();
                }
            }
        }
    }

    public void Setup(int slotIndex, long marchId)
    {
        data.marchId = marchId;
        data.slotIndex = slotIndex;
       
        // The slot index is shown exactly as passed, with no +1 offset.
        panel.slotIndex.text = slotIndex.ToString();
        data.marchData = DB.DBManager.inst.DB_March.Get(marchId);
        // uid falls back to 0 when the march is missing. That 0 is then what the send-home
        // callback receives.
        data.uid = data.marchData != null ? data.marchData.ownerUid : 0;

        if (data.marchData != null)
        {
            // dragonUIInfo is treated as optional here, while noDragonInfo and dragonIcon are
            // toggled unconditionally.
            if (panel.dragonUIInfo != null)
            {
                NGUITools.SetActive(panel.dragonUIInfo.gameObject, data.marchData.withDragon);
            }
            NGUITools.SetActive(panel.noDragonInfo, !data.marchData.withDragon);

            NGUITools.SetActive(panel.dragonIcon, data.marchData.withDragon);
            if(data.marchData.withDragon)
            {
                // The march type picks the operation passed to the dragon display. For example,
                // reinforce gives "defend", and any unlisted type falls back to "attack".
                string operation = string.Empty;
                switch (data.marchData.type)
                {
                    case DB.MarchData.MarchType.gather:
                        operation = "gather";
                        break;
                    case DB.MarchData.MarchType.encamp:
                    case DB.MarchData.MarchType.city_attack:
                    case DB.MarchData.MarchType.encamp_attack:
                    case DB.MarchData.MarchType.gather_attack:
                    case DB.MarchData.MarchType.wonder_attack:
                    case DB.MarchData.MarchType.rally_attack:
                    case DB.MarchData.MarchType.rally:
                        operation = "attack";
                        break;
                    case DB.MarchData.MarchType.monster_attack:
                    case DB.MarchData.MarchType.world_boss_attack:
                        operation = "attack_monster";
                        break;
                    case DB.MarchData.MarchType.reinforce:
                        operation = "defend";
                        break;
                    default:
                        operation = "attack";
                        break;
                }
                if (panel.dragonUIInfo != null)
                {
                    panel.dragonUIInfo.SetDragonOwnerData(data.marchData.marchId);
                    panel.dragonUIInfo.SetDragon(data.marchData.dragonId, operation, (int)data.marchData.dragon.tendency, data.marchData.dragon.level);
                }
            }
            
            if (data.marchData.troopsInfo.troops != null)
            {
                panel.troopCount.text = Utils.ConvertNumberToNormalString(data.marchData.troopsInfo.totalCount);
                // instantiate bars
                for (int i = _details.Count + 1; i <= data.marchData.troopsInfo.troops.Count;++i )
                {
                    GameObject obj = NGUITools.AddChild(panel.DetailContainer.gameObject, panel.DetailBarOrg.gameObject);
                    obj.transform.localPosition = new Vector3(0, -i * panel.DetailBarOrgWidget.height, 0);
                    obj.name = string.Format("slot_{0}", 1000+i);
                    EmbassySlotBarDetail detail = obj.GetComponent<EmbassySlotBarDetail>();
                    _details.Add(detail);
                }

                // setup bars
                int j = 0;
                var troops = data.marchData.troopsInfo.troops;

                // Only troop types with config data get a row. Each pair holds that config and the
                // number of entries in the troop's collection.
                List<KeyValuePair<Unit_StatisticsInfo, int>> infos = new List<KeyValuePair<Unit_StatisticsInfo, int>>();
                foreach (var item in troops.Keys)
                {
                    Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData(item);
                    if (info != null)
                    {
                        infos.Add(new KeyValuePair<Unit_StatisticsInfo, int>(info, troops[item].Count));
                    }
                    // j counts every troop key, including ones skipped for missing config. Both
                    // the hiding loop and the container height use j.
                    ++j;
                }
                // Higher Troop_Tier comes first, and equal tiers are ordered by ascending
                // Priority. For example, a tier 3 troop precedes a tier 1 troop, and within one
                // tier priority 2 precedes priority 5.
                infos.Sort((KeyValuePair<Unit_StatisticsInfo, int> a, KeyValuePair<Unit_StatisticsInfo, int> b) =>
                {
                    return a.Key.Troop_Tier == b.Key.Troop_Tier ? a.Key.Priority.CompareTo(b.Key.Priority) : b.Key.Troop_Tier.CompareTo(a.Key.Troop_Tier);
                });
                for(int i = 0; i < infos.Count; ++i)
                {
                    _details[i].Setup(infos[i].Key.ID, infos[i].Value);
                    _details[i].gameObject.SetActive(true);
                }
                for (int i = j; i < _details.Count; ++i)
                {
                    _details[i].gameObject.SetActive(false);
                }

                // summary
                panel.DetailContainer.height = (int)panel.DetailsTitle.height + j * 200 + 60;
                panel.DetailContainer.transform.localScale = new Vector3(1, 0, 1);
            }

            var userData = DB.DBManager.inst.DB_User.Get(data.marchData.ownerUid);
            if(userData != null)
            {
                panel.playerName.text = userData.userName;
                CustomIconLoader.Instance.requestCustomIcon(panel.playerIcon, userData.PortraitIconPath, userData.Icon);
            }

            var heroData = DB.DBManager.inst.DB_hero.Get(data.marchData.ownerUid);
            if (heroData != null)
            {
                panel.playerLevel.text = heroData.level.ToString();
            }

            // The level label is hidden when the owner has no hero record.
            NGUITools.SetActive(panel.playerLevel.gameObject, heroData != null);
        }

        // Runs even when the march was not found, so the slot always ends collapsed.
        detailExpended = false;
    }

    public void OnExpandedClick()
    {
        detailExpended = !detailExpended;

        if (onExpandMarkClick != null)
        {
            onExpandMarkClick.Invoke(detailExpended);
        }
    }

    public void OnSendTroopsHomeClick()
    {
        if (onSendTroopsHomeClick != null)
        {
            // Reports the owner's uid rather than the march id.
            onSendTroopsHomeClick.Invoke(data.uid);
        }
    }
}
