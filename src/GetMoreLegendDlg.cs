/*
 * Shows a popup that offers the next legend slot. On open it takes the current slot count plus one
 * as the slot on offer. If that slot is beyond the configured total, or if gold is below the
 * stored price field, it shows a message and hides the get button; otherwise it reads the slot's
 * gold price from config. Pressing get checks gold again and posts an unlock request for the
 * dragon_lair building. The reply closes the popup and runs the refresh callback taken from the
 * open parameter.
 */
using System.Collections.Generic;
using DB;
using UI;
using I2.Loc;

public class GetMoreLegendDlg : Popup
{
    public UILabel m_ItemName;
    public UILabel m_Description;
    public UILabel m_Price;
    public UIButton m_GetButton;
   
    private int maxSlots;
    private int buyprice;
    public UpdateHandler RefreshHandler;
    public delegate void UpdateHandler();


    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // The slot on offer is the current count plus one: with 3 slots owned the popup offers
        // slot 4, and it refuses when that number exceeds the configured total.
        int slotindex = DBManager.inst.DB_Legend.GetSlotNum();
        slotindex++; //next slot
        UserData userinfo = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
        long goldnum = userinfo.currency.gold;
        maxSlots = ConfigManager.inst.DB_LegendSlots.GetTotalNum();
        if (slotindex > maxSlots)
        {
            m_Description.text = string.Format("We can't build more slots!");
            m_Description.fontSize = 72;
            m_GetButton.gameObject.SetActive(false);
            return;
        }

        if (goldnum < buyprice)
        {
            m_Description.text = string.Format("We need more Gold!");
            m_Description.fontSize = 72;
            m_GetButton.gameObject.SetActive(false);
            return;
        }

        // The slot number selects the config row, so slot 4 reads "legend_slot_4"; that row's Gold
        // becomes the price the get button is checked against.
        string inBuilingename = string.Format("legend_slot_{0}", slotindex.ToString());
        LegendSlotInfo legendinfo = ConfigManager.inst.DB_LegendSlots.GetLegendSlotInfo(inBuilingename);
        buyprice = legendinfo.Gold;

        // The refresh callback is only taken on this path; the two early returns above leave the
        // field as it was.
        GetMoreSlotDialogParamer paramer = orgParam as GetMoreSlotDialogParamer;
        RefreshHandler = paramer.RefreshHandler;
        m_Price.text = buyprice.ToString();
    }

    /// <summary>
    /// Returns the parsed "slot_num" value found among the current city's map entries. The break
    /// only leaves the inner loop, so a later entry overrides an earlier one, and 0 means no entry
    /// had it.
    /// </summary>
    int GetTotalNum()
    {
        List<CityMapData> bdata = DBManager.inst.DB_CityMap.GetByUid_CityId(PlayerData.inst.uid, PlayerData.inst.cityId);
        int buildingNum = 0;
        foreach (CityMapData cdata in bdata)
        {
            List<InBuildingData> inbuildingdatas = cdata.inBuildingData;

            for (int i = 0; i < inbuildingdatas.Count; i++)
            {
                if (inbuildingdatas[i].type == "slot_num")
                {
                    buildingNum = int.Parse(inbuildingdatas[i].value);
                    break;
                }
            }
        }
        return buildingNum;
    }

    void UnlockLegendSlot()
    {
        BuildingController bc = CitadelSystem.inst.GetBuildingByType("dragon_lair");
        System.Collections.Hashtable postData = new System.Collections.Hashtable();
        postData.Add("city_id", PlayerData.inst.cityId);
        postData.Add("building_id", bc.mBuildingItem.mID);
        postData.Add("uid", PlayerData.inst.uid);
        MessageHub.inst.GetPortByAction("Legend:unlockTavernSlot").SendRequest(postData, UNLOCKCALLBACK);
    }

    public void OnGetButtonPressed()
    {
        UserData userinfo = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
        long goldnum = userinfo.currency.gold;

        if (goldnum < buyprice)
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("We need more gold!", true));
            return;
        }
        UnlockLegendSlot();
    }

    /// <summary>
    /// Success only adds a toast; the popup closes and the refresh callback runs whether or not the
    /// request succeeded.
    /// </summary>
    void UNLOCKCALLBACK(bool success, object result)
    {
        if (success)
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_unlocktravernslot_success", true));
        }
        OnCloseBtnPress();
        if (RefreshHandler != null)
        {
            RefreshHandler();
        }
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }

    public void OnCloseBtnPress()
    {
        UIManager.inst.CloseTopPopup();
    }

    public class GetMoreSlotDialogParamer : PopupParameter
    {
        public UpdateHandler RefreshHandler;
    }
}
