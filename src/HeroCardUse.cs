/*
 * Uses a hero card by sending the item id to Legend:openHeroCard and, on success, shows the
 * recruited hero in the lucky draw dialog. HeroRecruitPayload parses the response and only the
 * first payload entry is shown. A failed request or an empty payload opens nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;

public class HeroCardUse : ItemBaseUse
{
    public HeroCardUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public HeroCardUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    protected override void CustomUse(Action<bool, object> resultHandler)
    {
        Hashtable postData = new Hashtable();
        postData.Add("item_id", Info.internalId);
        MessageHub.inst.GetPortByAction("Legend:openHeroCard").SendRequest(postData, (bool ret, object data) =>
        {
            if (ret)
            {
                HeroRecruitPayload recruitPayload = new HeroRecruitPayload();
                recruitPayload.Initialize(data);
                List<HeroRecruitPayloadData> heroPayload = recruitPayload.GetPayloadData();
                if (heroPayload != null && heroPayload.Count > 0 && heroPayload[0] != null)
                {
                    HeroRecruitLuckyDrawDialog.Parameter tParameter = new HeroRecruitLuckyDrawDialog.Parameter();
                    tParameter.heroPayload = heroPayload[0];
                    // The dialog opens without its button and with a fresh gold recruit data
                    // object.
                    tParameter.showButton = false;
                    tParameter.heroRecruitData = new HeroRecruitDataGold();
                    UIManager.inst.OpenDlg("HeroCard/HeroRecruitLuckyDrawDialog", tParameter, true, true, true);
                }
            }
        }, true);
    }
}
