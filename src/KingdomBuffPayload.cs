/*
 * Holds the active buffs as a lazily created singleton. Kingdom buffs come from server replies and
 * push messages. Alliance buffs are rebuilt from the alliance magic table. Initialize hooks magic
 * create/remove events and the push port, then sends a request; Dispose undoes those hooks and
 * empties the list. Every decode replaces kingdom entries by id, rebuilds the alliance entries and
 * raises onKingdomBuffDataUpdated. Readers see the list through a getter that prunes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// 王国buff信息数据.
/// </summary>
public class KingdomBuffPayload {

	public enum KingdomBuffType {
		KINGDOM,
		ALLIANCE
	}

	/// <summary>
	/// buff holds the TempleSkillInfo for alliance entries and stays null for kingdom entries;
	/// times are compared with the server timestamp.
	/// </summary>
	public class KingdomBuffData {
		public object buff;
		public int buffId;
		public int startTime;
		public int finishedTime;
		public float benefitValue;
		public KingdomBuffType buffType;
	}

	/// <summary>
	/// Raised at the end of each decode, and again for each matching alliance magic type that is
	/// checked.
	/// </summary>
	public Action onKingdomBuffDataUpdated = null;

	private List<KingdomBuffData> _kingdomBuffDataList = new List<KingdomBuffData>();

	private static KingdomBuffPayload _instance = null;

	public static KingdomBuffPayload Instance {
		get {
			if (_instance == null) {
				_instance = new KingdomBuffPayload();
			}
			return _instance;
		}
	}

	/// <summary>
	/// This getter changes the list: it drops entries whose finishedTime is before now (one ending
	/// exactly now stays), and drops all alliance entries when the player's alliance id is 0 or
	/// less. It returns the live list itself.
	/// </summary>
	public List<KingdomBuffData> KingdomBuffDataList {
		get {
			_kingdomBuffDataList.RemoveAll((x) => {
				return NetServerTime.inst.ServerTimestamp > x.finishedTime;
			});

			if (PlayerData.inst != null && PlayerData.inst.allianceId <= 0) {
				_kingdomBuffDataList.RemoveAll((x) => {
					return x.buffType == KingdomBuffType.ALLIANCE;
				});
			}
			return _kingdomBuffDataList;
		}
	}

	public bool HasBuff {
		get {
			// Counts the list without pruning, so it can still be true while only expired entries
			// remain.
			return _kingdomBuffDataList != null && _kingdomBuffDataList.Count > 0;
		}
	}

	private void Decode(Hashtable data) {
		if (data != null) {
			var dict = data.GetEnumerator ();
			while (dict.MoveNext ()) {
                int kingdomBuffId = 0;
                int startTime = 0;
				int endTime = 0;
				float value = 0f;

				Hashtable innerData = dict.Value as Hashtable;
				// A key that isn't numeric leaves the id at 0.
				int.TryParse(dict.Key.ToString(), out kingdomBuffId);
				// Without an inner table, start and end stay 0, so the window check below drops
				// the entry.
				if (innerData != null) {
					DatabaseTools.UpdateData (innerData, "value", ref value);
					DatabaseTools.UpdateData (innerData, "start_time", ref startTime);
					DatabaseTools.UpdateData (innerData, "end_time", ref endTime);
				}

				KingdomBuffData buffData = new KingdomBuffData ();
				buffData.buffId = kingdomBuffId;
				buffData.benefitValue = value;
				buffData.startTime = startTime;
				buffData.finishedTime = endTime;
				buffData.buffType = KingdomBuffType.KINGDOM;

				// Old entries with this id go first, so a push replaces a buff. A buff outside its
				// window, or seen while the player is outside their home world, is simply removed.
				// For example, start 100, end 200: it is kept at now 150 and dropped at now 200,
				// because the end is exclusive.
				_kingdomBuffDataList.RemoveAll (x => x.buffId == kingdomBuffId);
				if (NetServerTime.inst.ServerTimestamp >= startTime && NetServerTime.inst.ServerTimestamp < endTime && PlayerData.inst.userData.world_id == PlayerData.inst.userData.current_world_id) {
					_kingdomBuffDataList.Add (buffData);
				}
			}
		}
		// Alliance entries are rebuilt after every decode, even when data is null.
		LoadAllianceMagicData ();
		if (onKingdomBuffDataUpdated != null) {
			onKingdomBuffDataUpdated ();
		}
	}

	public void RequestServerData (Action<bool, object> callback = null) {
		if (callback != null) {
			// With a callback the request goes through SendRequest and the result is passed on;
			// without one it goes through SendLoader.
			MessageHub.inst.GetPortByAction ("Wonder:getKingdomBuffList").SendRequest (null, (result, data) => {
				if (result) {
					Decode (data as Hashtable);
				}
				if (callback != null) {
					callback (result, data);
				}
			});
		} else {
			MessageHub.inst.GetPortByAction ("Wonder:getKingdomBuffList").SendLoader (null, (result, data) => {
				if (result) {
					Decode (data as Hashtable);
				}
			});
		}
    }

    private void LoadAllianceMagicData() {
        // Passes null; the handler ignores its argument and rescans all four magic types.
        OnAllianceMagicDataChanged(null);
    }

    private void OnAllianceMagicDataChanged(AllianceMagicData magicData) {
        // Alliance entries are cleared first, so magic removed from the table disappears from the
        // list.
        _kingdomBuffDataList.RemoveAll(x => x.buffType == KingdomBuffType.ALLIANCE);
		CheckAllianceMagicData("heal_speed");
        CheckAllianceMagicData("research_speed");
        CheckAllianceMagicData("building_speed");
        CheckAllianceMagicData("gather_speed");
	}

    private void CheckAllianceMagicData(string magicType) {
        // A type is added only when both a magic record and a temple skill config of that type
        // exist and the skill's Type is one of the four listed.
        var magicData = DBManager.inst.DB_AllianceMagic.GetBySkillType(magicType);
        if (magicData != null) {
            var templeSkillInfo = ConfigManager.inst.DB_TempleSkill.GetBySkillType(magicType);
            if (templeSkillInfo != null) {
                switch (templeSkillInfo.Type) {
                case "heal_speed":
                case "research_speed":
                case "building_speed":
                case "gather_speed":
                    // Replaces any earlier entry for this skill.
                    _kingdomBuffDataList.RemoveAll(x => x.buffId == templeSkillInfo.internalId);
                    // Added only while the magic timer is still running; TimerEnd is cast to int
                    // to fit finishedTime.
                    if (NetServerTime.inst.ServerTimestamp < magicData.TimerEnd) {
                        KingdomBuffData buffData = new KingdomBuffData();
                        buffData.buff = templeSkillInfo;
						buffData.buffId = templeSkillInfo.internalId;
                        buffData.finishedTime = (int)magicData.TimerEnd;
						buffData.buffType = KingdomBuffType.ALLIANCE;
                        _kingdomBuffDataList.Add(buffData);
                    }
                    // Raised once per matching type, so one rescan can raise the event up to four
                    // times.
                    if (onKingdomBuffDataUpdated != null) {
                        onKingdomBuffDataUpdated();
                    }
                    break;
                }
            }
        }
    }

	private void OnKingdomBuffPush(object data) {
		Decode (data as Hashtable);
		// After a push, the user benefit parameters are marked dirty, since the active buffs have
		// changed.
		DBManager.inst.DB_UserBenefitParam.MarkDataDirty ();
	}

	public void Initialize () {
		DBManager.inst.DB_AllianceMagic.onDataCreate += OnAllianceMagicDataChanged;
        DBManager.inst.DB_AllianceMagic.onDataRemoved += OnAllianceMagicDataChanged;
        MessageHub.inst.GetPortByAction ("kingdom_buff_update").AddEvent(OnKingdomBuffPush);

		// Initialize ends with a request that has no callback.
		RequestServerData ();
	}

	public void Dispose () {
        DBManager.inst.DB_AllianceMagic.onDataCreate -= OnAllianceMagicDataChanged;
        DBManager.inst.DB_AllianceMagic.onDataRemoved -= OnAllianceMagicDataChanged;
        MessageHub.inst.GetPortByAction ("kingdom_buff_update").RemoveEvent (OnKingdomBuffPush);
		if (_kingdomBuffDataList != null) {
			_kingdomBuffDataList.Clear ();
		}
	}
}
