/*
 * Tells the player that every challenge of a trial group is complete. OnOpen stores the group id
 * from the parameter, and OnShow writes the group's localized name into the description. Both
 * buttons only close the popup.
 */
using UI;
using UnityEngine;

public class MerlinTrialsLevelCompletePopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public int groupId;
    }

    public UILabel _descrption;

    private int _groupId;

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);
        _groupId = (orgParam as Parameter).groupId;    
    }

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        InitUI();
    }

    private void InitUI()
    {
        MerlinTrialsGroupInfo groupInfo = ConfigManager.inst.DB_MerlinTrialsGroup.Get(_groupId);
        // The group's localized name fills placeholder "0" of the description text.
        _descrption.text = Utils.XLAT("trial_challenge_all_complete_description", "0", groupInfo.LocName);
    }

    public void OnCloseClick()
    {
        Close();
    }

    public void OnConfirmClick()
    {
        Close();
    }

    void Close()
    {
        UIManager.inst.ClosePopup(this.ID);
    }
}
