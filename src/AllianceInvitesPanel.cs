/*
 * Displays one alliance's summary row and reports button presses to listeners, each receiving the
 * alliance id stored by SetDetails.
 */
using UnityEngine;
using System;

public class AllianceInvitesPanel : MonoBehaviour {
    public UISprite mAllianceIcon;
    public UILabel mAllianceTAG;
    public UILabel mAllianceName;
    public UILabel mAllianceLevel;
    public UILabel mMembers;
    public UILabel mAlliancePower;
    public UILabel mAllianceGiftLevel;
    public UILabel mMessage;

    public Action<int> onInviteAcceptPressed;
    public Action<int> onInviteDenyPressed;
    public Action<int> onRevokeBtnPressed;
    public Action<int> onMessageBtnPressed;

    /// <summary>
    /// -1 until SetDetails runs; that value is what handlers receive if a button is pressed first.
    /// </summary>
    private int _allianceID = -1;

    public void SetDetails(int allianceID, int allianceIcon, string tag, string name, int level, int members, int maxMembers, long power, int giftLevel, string message) {
        _allianceID = allianceID;
        // The sprite name is built from the number, e.g. 3 gives "shield_3". With 12 of 50
        // members, the members label is the localized text followed by "12/50".
        mAllianceIcon.spriteName = "shield_" + allianceIcon.ToString();
        mAllianceTAG.text = "(" + tag + ")";
        mAllianceName.text = name;
        mAllianceLevel.text = I2.Loc.ScriptLocalization.Get("id_level", true) + " " + level.ToString();
        mMembers.text = I2.Loc.ScriptLocalization.Get("alliance_members", true) +
                        members.ToString() + "/" + maxMembers.ToString();
        mAlliancePower.text = Utils.FormatThousands(power.ToString());
        mAllianceGiftLevel.text = giftLevel.ToString();
        mMessage.text = message;
    }

    public int GetID() {
        return _allianceID;
    }

    /// <summary>
    /// Each button handler does nothing when no listener is attached.
    /// </summary>
    public void OnAcceptBtnPressed() {
        if (onInviteAcceptPressed != null) {
            onInviteAcceptPressed(_allianceID);
        }
    }

    public void OnDenyBtnPressed() {
        if (onInviteDenyPressed != null) {
            onInviteDenyPressed(_allianceID);
        }
    }

    public void OnRevokeBtnPressed() {
        if (onRevokeBtnPressed != null) {
            onRevokeBtnPressed(_allianceID);
        }
    }

    public void OnMessageBtnPressed() {
        if (onMessageBtnPressed != null) {
            onMessageBtnPressed(_allianceID);
        }
    }
}
