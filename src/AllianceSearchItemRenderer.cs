/*
 * Holds one alliance's summary for the search list and draws it as a row. AllianceSearchItemData
 * can be filled from a server hashtable or from stored AllianceData, and both paths turn gift
 * points into a gift level through config. AllianceSearchItemRenderer shows that data and marks
 * private alliances the player has applied to. On click, it fetches alliance details before
 * opening the join/apply dialog.
 */
using System.Collections;
using UnityEngine;

public class AllianceSearchItemData
{
    public long allianceID;
    public int symbolCode;
    public string tag;
    public string name;
    public long power;
    public int memberCount;
    public int memberLimit;
    public int giftLevel;
    public string language;
    public long powerLimit;
    public int level;
    public bool isPrivate;

    public string creatorName;
    public int creatorPortrait;

    public void Decode(object data)
    {
        Hashtable ht = data as Hashtable;
        // Each key is read into its field through DatabaseTools.UpdateData. Some names differ, for
        // example acronym fills tag and member_max fills memberLimit.
        DB.DatabaseTools.UpdateData(ht, "alliance_id", ref allianceID);
        DB.DatabaseTools.UpdateData(ht, "name", ref name);
        DB.DatabaseTools.UpdateData(ht, "acronym", ref tag);
        DB.DatabaseTools.UpdateData(ht, "language", ref language);
        DB.DatabaseTools.UpdateData(ht, "symbol_code", ref symbolCode);
        DB.DatabaseTools.UpdateData(ht, "power", ref power);
        DB.DatabaseTools.UpdateData(ht, "member_count", ref memberCount);
        DB.DatabaseTools.UpdateData(ht, "member_max", ref memberLimit);
        DB.DatabaseTools.UpdateData(ht, "gift_points", ref giftLevel);
        // The same field first holds raw gift points and is then overwritten with the level those
        // points reach.
        giftLevel = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints(giftLevel);
        DB.DatabaseTools.UpdateData(ht, "power_limit", ref powerLimit);
        DB.DatabaseTools.UpdateData(ht, "level", ref level);
        int i = 0;
        // is_private arrives as an integer, and only 1 counts as private.
        DB.DatabaseTools.UpdateData(ht, "is_private", ref i);
        isPrivate = i == 1;
        DB.DatabaseTools.UpdateData(ht, "creator_name", ref creatorName);
        DB.DatabaseTools.UpdateData(ht, "creator_portrait", ref creatorPortrait);
    }

    /// <summary>
    /// Overload for stored data. The creator name comes from the stored user record, and
    /// creatorPortrait is not set here.
    /// </summary>
    public void Decode(DB.AllianceData allianceData)
    {
        this.allianceID = allianceData.allianceId;
        this.name = allianceData.allianceName;
        this.tag = allianceData.allianceAcronym;
        this.language = allianceData.language;
        this.symbolCode = allianceData.allianceSymbolCode;
        this.power = allianceData.power;
        this.memberCount = allianceData.memberCount;
        this.memberLimit = allianceData.memberMax;
        // Gift points are cast to int before the level lookup.
        this.giftLevel = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)allianceData.giftPoints);
        this.powerLimit = allianceData.powerLimit;
        this.level = allianceData.allianceLevel;
        this.isPrivate = allianceData.isPirvate;

        DB.UserData data = DB.DBManager.inst.DB_User.Get(allianceData.creatorId);
        this.creatorName = data.userName;
    }
}

public class AllianceSearchItemRenderer : MonoBehaviour
{
    public AllianceSymbol m_AllianceSymbol;
    public UILabel m_AllianceName;
    public UILabel m_LeaderName;
    public UILabel m_AllianceMembers;
    public UILabel m_AlliancePower;
    public UILabel m_AllianceLanguage;
    public UnityEngine.GameObject m_ApplyTip;

    private AllianceSearchItemData m_ItemData;

    public void SetData(AllianceSearchItemData itemData)
    {
        // The data is kept for later refreshes and clicks.
        m_ItemData = itemData;
        UpdateUI();
    }

    public void OnItemClick()
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = m_ItemData.allianceID;
        // Details are fetched first, then the dialog reads the alliance from the local alliance
        // store. Nothing opens if the request fails.
        MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(postData, (ret, data) =>
        {
            if (ret)
            {
                AllianceJoinAndApplyDialog.Parameter p = new AllianceJoinAndApplyDialog.Parameter();
                p.allianceData = DB.DBManager.inst.DB_Alliance.Get(m_ItemData.allianceID);
                UI.UIManager.inst.OpenDlg("Alliance/AllianceJoinAndApplyDialog", p, true, true);
            }
        }, true);
    }

    public void UpdateUI()
    {
        m_AllianceSymbol.SetSymbols(m_ItemData.symbolCode);
        // For example, tag ABC and name Wolves give "[ABC]Wolves", and 12 of 50 members show as
        // "12/50".
        m_AllianceName.text = string.Format("[{0}]{1}", m_ItemData.tag, m_ItemData.name);
        m_AlliancePower.text = Utils.FormatThousands(m_ItemData.power.ToString());
        m_AllianceMembers.text = m_ItemData.memberCount.ToString() + "/" +  m_ItemData.memberLimit.ToString();
        m_AllianceLanguage.text = Language.Instance.GetLanguageName(m_ItemData.language);
        m_LeaderName.text = m_ItemData.creatorName;

        bool applied = DB.DBManager.inst.DB_AllianceInviteApply.IsApplied(m_ItemData.allianceID);
        // The applied marker appears only for a private alliance that the player already has an
        // application with.
        m_ApplyTip.SetActive(m_ItemData.isPrivate && applied);
    }

    public bool IsApplied
    {
        get
        {
            // This reflects the marker's active state, so it is only current after UpdateUI has
            // run.
            return m_ApplyTip.gameObject.activeSelf;
        }
    }

    public string AllianceName
    {
        get
        {
            return m_ItemData.name;
        }
    }

    public string AllianceLanguage
    {
        get
        {
            return m_ItemData.language;
        }
    }
}
