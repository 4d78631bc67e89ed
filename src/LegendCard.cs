/*
 * Shows one legend recruitment card and handles its recruit and info buttons. SeedData must run
 * before either click handler, because both read _data, and it caches the dragon_lair level and
 * the player's silver. The card's click handlers use those cached values. A click checks the level
 * requirement, then silver, then legend count and slots, in that order, and only then sends the
 * Legend:recruit request. On success, RecruiteCallBack shows a toast and reports the card's
 * wrapIndex and realIndex through recruiteSuccess.
 */
using UnityEngine;
using System.Collections;
using System;
using UI;
using I2.Loc;

public class LegendCard : MonoBehaviour
{
    /// <summary>
    /// Config values for one card: image and name go to the widgets, and reqLvl and reqCoin are
    /// kept for the click checks.
    /// </summary>
    public class Data
    {
        public int configId;
        public string image;
        public string name;
        public int reqLvl;
        public int reqCoin;
    }

    public UITexture	card;
    public UILabel		reqLvlLbl;
    public UILabel		reqCoinLbl;
    public GameObject	infoBtn;

    private LegendCard.Data _data;
    /// <summary>
    /// Filled in by SeedData and not refreshed afterwards, so OnCardClicked compares against the
    /// values from the last seeding.
    /// </summary>
    private int				curLvl;
    private long			silver;
    /// <summary>
    /// Passed back unchanged through recruiteSuccess so the owner can tell which card recruited.
    /// </summary>
    public int              wrapIndex;
    public int              realIndex;
    public Action<GameObject, int, int> recruiteSuccess;

    public void SeedData(LegendCard.Data data)
    {
        _data = data;
        BuilderFactory.Instance.HandyBuild(card, data.image, null, true, false, string.Empty);
        BuildingController tavernbuilding = CitadelSystem.inst.GetBuildingByType("dragon_lair");
        // Without a dragon_lair building, curLvl keeps its earlier value, which is 0 on a card
        // that was never seeded.
        if (null != tavernbuilding) {
            curLvl = tavernbuilding.mBuildingItem.mLevel;
        }
        // The label named for level shows the card's name and turns red while the lair level is
        // below reqLvl.
        reqLvlLbl.text = data.name;
        if (curLvl < data.reqLvl) {
            reqLvlLbl.color = Color.red;
        } else {
            reqLvlLbl.color = Color.white;
        }
        silver = (long)PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER);
        // NGUI color markup shows the required amount in red when silver is short; the text reads
        // required/owned.
        if (data.reqCoin > silver) {
            reqCoinLbl.text = "[ff0000]"  +Utils.FormatShortThousands(data.reqCoin) + "[-]/" + Utils.FormatShortThousandsLong(silver);
        } else {
            reqCoinLbl.text = Utils.FormatShortThousands(data.reqCoin) + "/" + Utils.FormatShortThousandsLong(silver);
        }

		// The info button is hidden only when the image is the locked-card texture path.
		if("Texture/Legend/Image/card_hero_locked" == data.image)
		{
			infoBtn.SetActive(false);
		}
		else
		{
			infoBtn.SetActive(true);
		}
    }

    public void Clear()
    {
        BuilderFactory.Instance.Release(card);
    }

    public void Reset()
    {
        transform.localPosition = Vector3.zero;
    }

    public void OnCardClicked()
    {
		// A level shortfall ends the click silently; a silver shortfall opens the silver resource
		// flow instead of recruiting.
		if (curLvl < _data.reqLvl) 
        {
            return;
        }

        if (silver < _data.reqCoin)
        {
            GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.SILVER);
            return;
        }

        // At the legend cap, a full slot count only shows a toast; otherwise the player is offered
        // more slots.
        if (DB.DBManager.inst.DB_Legend.IsMaxLegendCount())
        {
            if (DB.DBManager.inst.DB_Legend.IsMaxSlot())
            {
                UIManager.inst.toast.Show(ScriptLocalization.Get("legend_max_slot", true));
                return;
            }
            GetMoreLegendDlg.GetMoreSlotDialogParamer p = new GetMoreLegendDlg.GetMoreSlotDialogParamer();
            UIManager.inst.OpenPopup("GetMoreLegend", p);
            return;

        }
        Hashtable postData = new Hashtable();
        postData.Add("city_id", PlayerData.inst.cityId);
        postData.Add("building_id", CityManager.inst.mTavern.mID);
        postData.Add("legend_config_id", _data.configId);
        postData.Add("uid", PlayerData.inst.uid);

        MessageHub.inst.GetPortByAction("Legend:recruit").SendRequest(postData, RecruiteCallBack, true);
    }

    private void RecruiteCallBack(bool success, object result)
    {
		if(success)
		{
	        string toast = ScriptLocalization.Get("toast_summon_success", true);
			// reqLvlLbl.text holds the card name set by SeedData, so the toast names the recruited
			// legend.
			toast = string.Format(toast, reqLvlLbl.text);
	        UIManager.inst.toast.Show(toast);
            if (recruiteSuccess != null)
            {
                recruiteSuccess(this.gameObject, wrapIndex, realIndex);
            }
		}
    }

    public void OnInfoClicked()
    {
        LegendRecruitDlg.LegendRecruitDlgParameter param = new LegendRecruitDlg.LegendRecruitDlgParameter();
        param.legendConfigId = _data.configId;
        UIManager.inst.OpenDlg("Legend/LegendRecruitDlg",
            param
            ,true,true,true);
    }
}
