/*
 * Shows a popup for one alliance. OnOpen reads the alliance id from its parameter and writes label
 * text built from that id. OnCloseBtnClicked closes the popup through UIManager and then destroys
 * its own GameObject. The id field is set only in OnOpen.
 */
using UnityEngine;
using UI;
using DB;

public class LeaderBoardAllianceInfo : Popup
{
    public class LeaderBoardAllianceInfoParameter : Popup.PopupParameter
    {
        public long allianceID;
    }

    public UITexture allianceTexture_Flag;              //联盟Icon
    public UITexture allianceTexture_Shield;              //联盟Icon
    public UITexture allianceTexture_Pattern;              //联盟Icon
    public UITexture crown;

    public UILabel allianceName;
    public UILabel alliancePower;
    public UILabel allianceMember;
    public UILabel allianceRank;

    public UIButton messageBtn;
    public UIButton highloardBtn;
    public UIButton membersBtn;

    public UILabel announcement; 

    private const string ALLIANCE_FLAG = "TextureAtlas/Symbols/Flags/ring_f";
    private const string ALLIANCE_SHIELD = "TextureAtlas/Symbols/Shield/s_1";
    private const string ALLIANCE_PATTERN = "TextureAtlas/Symbols/Pattern/p_1";
    private const string CROWN_PATH = null;

    private long id;

    private void Clear()
    {
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        Clear();
        base.OnOpen(orgParam);
        // Callers must pass a LeaderBoardAllianceInfoParameter. With any other type the as-cast
        // gives null, and reading allianceID then fails.
        LeaderBoardAllianceInfoParameter param = orgParam as LeaderBoardAllianceInfoParameter;
        id = param.allianceID;

        allianceName.text = string.Format("LOL ALLIANCE_{0}", id);
        alliancePower.text = 2223456.ToString();
        allianceMember.text=string.Format("Happy Member {0}", id);
        allianceRank.text=string.Format("{0}/{1}", 18.ToString(), 50.ToString());

        announcement.text =string.Format("Annoucement{0}",id);
    }
    
    public void OnMessageBtnClicked()
    {
    }

    public void OnHighLordBtnClicked()
    {

    }

    public void OnMembersBtnClicked()
    {

    }

    public void OnCloseBtnClicked()
    {
        Clear();
        // The popup is closed by its ID before its GameObject is destroyed, so each later opening
        // needs a new instance.
        UIManager.inst.ClosePopup(ID);
        UnityEngine.GameObject.Destroy(this.gameObject);
    }
}
