/*
 * Shows one row of the arena leaderboard: rank, portrait, name with alliance tag, score and the
 * title image for that score. SetData stores the player's uid and score, and a click sends them in
 * a "dragonKnight:getDkCompareInfo" request. The reply then opens a comparison popup that sets the
 * local player's data beside the target's data read from the local tables by uid. Dispose releases
 * the title texture when the row is torn down.
 */
using System.Collections;
using DB;
using UI;
using UnityEngine;

public class DKArenaPlayerItem : MonoBehaviour
{
    public UILabel rank;
    public UITexture icon;
    public UITexture title;
    public UILabel userName;
    public UILabel score;

    /// <summary>
    /// Kept from SetData for the compare request and for the popup's target lookups.
    /// </summary>
    private long _uid;
    private long _allianceId;
    private long _score;

    public void SetData(DKArenaRankPlayerData data)
    {
        rank.text = data.rank.ToString();
        // The uid must be set before any click, because OnClickHandler sends it as "opp_uid".
        this._uid = data.uid;
        CustomIconLoader.Instance.requestCustomIcon(this.icon, DB.UserData.GetPortraitIconPath(data.portrait), data.icon, false);
        userName.text = data.UserName;
        score.text = data.score.ToString();
        _score = data.score;
        // The title image depends only on the score, just as it does for the player's own title in
        // the main dialog.
        var titleStr = ConfigManager.inst.DB_DKArenaTitleReward.GetTitleImage(data.score);
        BuilderFactory.Instance.Build(title, titleStr);
    }

    public void OnClickHandler()
    {
        RequestManager.inst.SendRequest("dragonKnight:getDkCompareInfo",
            Utils.Hash("opp_uid", _uid), OnGetUserDataCallBack, true);
    }

    private void OnGetUserDataCallBack(bool success, object orgData)
    {
        // A failed request opens nothing.
        if (!success) return;
        var userData = DBManager.inst.DB_DKArenaDB.GetCurrentData();
        DragonKnightPVPComparisonPopup.Parameter p = new DragonKnightPVPComparisonPopup.Parameter();
        p.source = PlayerData.inst.userData;
        p.sourceAlliance = PlayerData.inst.allianceData;
        p.sourceDK = PlayerData.inst.dragonKnightData;
        p.sourceEquipments = DB.DBManager.inst.GetInventory(BagType.DragonKnight).GetEquippedItemsByID(p.source.uid);
        p.sourceTalent1 = DBManager.inst.DB_DragonKnightTalent.GetTalentTreeTalentCount(1);
        p.sourceTalent2 = DBManager.inst.DB_DragonKnightTalent.GetTalentTreeTalentCount(2);
        p.sourceTalent3 = DBManager.inst.DB_DragonKnightTalent.GetTalentTreeTalentCount(3);
        p.sourceScore = userData.score;

        // The target's user, alliance and dragon knight records are read from the local tables by
        // the stored uid; equipment is read by the uid of that user record.
        p.target = DB.DBManager.inst.DB_User.Get(this._uid);
        p.targetAlliance = DB.DBManager.inst.DB_Alliance.Get(p.target.allianceId);
        p.targetDK = DB.DBManager.inst.DB_DragonKnight.Get(this._uid);
        p.targetEquipments = DB.DBManager.inst.GetInventory(BagType.DragonKnight).GetEquippedItemsByID(p.target.uid);
        p.targetScore = this._score;
        // Given to the popup so it can clear the target's third-party inventory and gem data.
        p.callback = (() =>
            {
                DBManager.inst.GetInventory(BagType.DragonKnight).ClearThirdPartyInventory();
                DBManager.inst.DB_Gems.ClearThirdPartyInventory();
            });
        var data = orgData as Hashtable;
        // Target talent counts come from the reply's "talent" table under keys "1", "2" and "3"; a
        // missing key leaves that field unchanged.
        if (data != null ? data.ContainsKey("talent") : false)
        {
            var talentInfo = data["talent"] as Hashtable;
            if(talentInfo != null)
            {
                DatabaseTools.UpdateData(talentInfo, "1", ref p.targetTalent1);
                DatabaseTools.UpdateData(talentInfo, "2", ref p.targetTalent2);
                DatabaseTools.UpdateData(talentInfo, "3", ref p.targetTalent3);
            }
        }
        UIManager.inst.OpenPopup("DragonKnight/DragonKnightPVPComparisonPopup", p);
    }

    public void Dispose()
    {
        // Releases the title texture built in SetData; DKArenaMainDlg calls this on every row when
        // it closes.
        BuilderFactory.Instance.Release(title);
    }
}
