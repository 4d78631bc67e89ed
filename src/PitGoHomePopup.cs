/*
 * Offers a return home from the event area. The leave cost from the payload decides between a free
 * button with a remaining-count label and a gold button whose state depends on the player's
 * balance. Pressing the button sends a leave request and, on success, marks the game for a Lite
 * restart.
 */
using System.Collections.Generic;
using UI;
using I2.Loc;
using UnityEngine;

public class PitGoHomePopup : Popup {
    [SerializeField] private UIButton _btnGoHomeFree;
    [SerializeField] private UIButton _btnGoHomeUseGold;

    [SerializeField] private UILabel _labelCostGold;
    [SerializeField] private UILabel _labelFreeTimes;

    [SerializeField] private UILabel _description;

    public override void OnShow(UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        UpdateUI();
    }

    private void UpdateUI() {
        int goHomeCost = PitExplorePayload.Instance.GetLeavePitCost();
        // A cost of zero or less counts as free: the free button and counter show and the gold
        // button hides.
        NGUITools.SetActive(_btnGoHomeFree.gameObject, goHomeCost <= 0);
        NGUITools.SetActive(_btnGoHomeUseGold.gameObject, goHomeCost > 0);
        NGUITools.SetActive(_labelFreeTimes.gameObject,  goHomeCost <= 0);

        var param = new Dictionary<string, string>();
        // The description shows the maximum number of free returns, while the free label below
        // shows the current count.
        param.Add("0", PitExplorePayload.Instance.MaxFreeBackCount.ToString());
        _description.text = ScriptLocalization.GetWithPara("event_fire_kingdom_return_home_description", param);

        if(goHomeCost <= 0) {
            param = new Dictionary<string, string>();
            param.Add("0", PitExplorePayload.Instance.FreeBackCount.ToString());
            _labelFreeTimes.text = ScriptLocalization.GetWithPara("event_fire_kingdom_free_return_home_num", param);
        } else {
            _labelCostGold.text = Utils.FormatThousands(goHomeCost.ToString());
            // Example: a cost of 200 against a balance of 150 makes the label red and disables the
            // button.
            if(PlayerData.inst.hostPlayer.Currency >= goHomeCost) {
                _labelCostGold.color = Color.white;
                _btnGoHomeUseGold.isEnabled = true;
            } else {
                _labelCostGold.color = Color.red;
                _btnGoHomeUseGold.isEnabled = false;
            }
        }
    }

    public void OnButtonGoHomeClicked() {
        // Sends no payload; a failed request leaves the popup as it is.
        MessageHub.inst.GetPortByAction("Abyss:leave").SendRequest(null, (bool ret, object data) => {
            if(ret) {
                GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Lite);
            }
        });
    }

    public void OnButtonCloseClicked() {
        UIManager.inst.ClosePopup(ID);
    }
}
