/*
 * One row in a buff section, showing a single buff. SetData fills in the name, value or
 * description and the icon by buff type, subscribes to the Oscillator's one-second event and ticks
 * once at once. Each tick refreshes the countdown and, once the server time has passed
 * finishedTime, raises onKingdomBuffFinished. It keeps raising it every second until ClearData
 * unsubscribes. Owners must call ClearData before they reuse the row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KingdomBuffSubItemRenderer : MonoBehaviour {

    public UITexture buffTexture = null;
    public UILabel buffName = null;
    public UILabel buffValue = null;
	public UILabel buffDesc = null;
    public UILabel buffFinishedTime = null;
	public UILabel buffExtInfo = null;

    public Action onKingdomBuffFinished = null;

    private KingdomBuffPayload.KingdomBuffData _buffData = null;

    public void SetData(KingdomBuffPayload.KingdomBuffData buffData) {
        _buffData = buffData;
        UpdateUI();
        // This does not remove an earlier subscription, so ClearData must run before SetData is
        // called again on a pooled row.
        AddEventHandler();
        // One tick right away shows the countdown without waiting a second.
        OnSecondEvent(0);
    }

    public void ClearData() {
        RemoveEventHandler();
    }

    private void OnSecondEvent(int time) {
		if (_buffData != null && buffFinishedTime != null) {
			buffFinishedTime.text = Utils.FormatTime (_buffData.finishedTime - NetServerTime.inst.ServerTimestamp, true, false);
			// The check is strict, so a buff ends only after the server time passes finishedTime,
			// and this fires on every tick after that.
			if (NetServerTime.inst.ServerTimestamp > _buffData.finishedTime) {
				if (onKingdomBuffFinished != null) {
                    onKingdomBuffFinished();
                }
            }
		}
    }

    private void AddEventHandler() {
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    private void RemoveEventHandler() {
        if (Oscillator.IsAvailable) {
            Oscillator.Instance.secondEvent -= OnSecondEvent;
        }
    }

    private void UpdateUI() {
		// The value and description start hidden each time; only the branch for the buff's type
		// shows its own label, so a reused row shows nothing stale there.
		if (buffValue != null) {
			NGUITools.SetActive (buffValue.gameObject, false);
		}
		if (buffDesc != null) {
			NGUITools.SetActive (buffDesc.gameObject, false);
		}

        if (_buffData == null) {
            return;
        }

        switch (_buffData.buffType) {
        case KingdomBuffPayload.KingdomBuffType.KINGDOM:
			ShowKingdomBuffDetail ();
            break;
        case KingdomBuffPayload.KingdomBuffType.ALLIANCE:
			ShowAllianceBuffDetail ();
			break;
        }
		if (buffFinishedTime != null) {
			buffFinishedTime.text = Utils.FormatTime (_buffData.finishedTime - NetServerTime.inst.ServerTimestamp, true, false);
		}
		if (buffExtInfo != null) {
			// Encoding support is on so the color tag in the text is rendered.
			buffExtInfo.supportEncoding = true;
			buffExtInfo.text = GetBuffExtInfo ();
		}
    }

	// 获取buff的扩展描述
	private string GetBuffExtInfo () {
		string result = string.Empty;
		// 受训战士描述
		if (_buffData != null) {
			var trainBuff = ConfigManager.inst.DB_KingSkill.GetByType("after_war_training");
			// The extra line is shown only for a kingdom buff whose id equals the KingdomBuffId of
			// the after_war_training king skill.
			if (trainBuff != null && trainBuff.KingdomBuffId == _buffData.buffId) {
                var userBenefitData = DB.DBManager.inst.DB_UserBenefitParam.Get(PlayerData.inst.uid);
                if (userBenefitData != null) {
                    // Used = total minus left: a total of 10 with 3 left shows "7/10", and once
                    // used reaches the total the text is wrapped in a red tag.
                    var today = userBenefitData.KingdomTrainTotal - userBenefitData.KingdomTrainLeft;
                    var total = userBenefitData.KingdomTrainTotal;
                    var dict = new Dictionary<string, string>();
                    if (today >= total) {
                        dict.Add("0", string.Format("[ff0000]{0}/{1}[-]", today, total));
						}  else {
                        dict.Add("0", string.Format("{0}/{1}", today, total));
						}
					// Fills the placeholder keyed "0" in the localized text.
					result = I2.Loc.ScriptLocalization.GetWithPara("throne_king_skill_2_limit", dict);
					}
				}
			}
		return result;
	}

	private void ShowKingdomBuffDetail() {
		KingdomBuffInfo kingdomBuffInfo = ConfigManager.inst.DB_KingdomBuff.Get (_buffData.buffId);
		// Fills the row only if the config entry exists and its benefit id above 0 is in the
		// properties table; otherwise the value label stays hidden.
		if (kingdomBuffInfo != null && kingdomBuffInfo.benefitId > 0 && ConfigManager.inst.DB_Properties.Contains(kingdomBuffInfo.benefitId)) {
			buffName.text = ConfigManager.inst.DB_Properties[kingdomBuffInfo.benefitId].Name;
			// benefitValue is a fraction: 0.25 shows as "+25%".
			buffValue.text = (_buffData.benefitValue >= 0 ? "+" : "-") + (_buffData.benefitValue * 100f) + "%";
			BuilderFactory.Instance.HandyBuild (buffTexture, kingdomBuffInfo.ImagePath);
			NGUITools.SetActive (buffValue.gameObject, true);
		}
	}

	private void ShowAllianceBuffDetail () {
		// For alliance entries the payload stores a TempleSkillInfo in buff.
		var templeSkillInfo = _buffData.buff as TempleSkillInfo;
		if (templeSkillInfo != null) {
			buffName.text = templeSkillInfo.Name;
			buffDesc.text = ConfigManager.inst.DB_TempleSkill.GetSkillDescription(templeSkillInfo.internalId);

			BuilderFactory.Instance.HandyBuild (buffTexture, templeSkillInfo.IconPath);
			NGUITools.SetActive (buffDesc.gameObject, true);
		}
	}
}
