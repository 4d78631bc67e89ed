/*
 * Reads battle and report fields out of a war-related mail's body table and opens the report popup
 * chosen by the mail type. The read-only properties look up body keys on every access, parsing
 * numbers with zero or empty-string fallbacks. Several of them call IsAttacker to decide whether
 * the player's own side is stored under "attacker" or "defender", so the opponent's data can be
 * taken from the other key. Display is the single entry point: a switch over type calls one
 * private opener, which passes the report data and this mail to UIManager.inst.OpenPopup.
 * base.Display runs afterwards in every case.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;


public class WarMessage : AbstractMailEntry
{
    /// <summary>
    /// Prefers top-level k, x and y in body, then the same keys under body["default"]. Returns an
    /// empty string when body is null or neither place holds "k".
    /// </summary>
    public string Cordinate()
    {
        if ((body != null) && body.ContainsKey("k"))
        {
            string k = body["k"].ToString();
            string x = body["x"].ToString();
            string y = body["y"].ToString();
            return MapUtils.GetCoordinateString(k, x, y);
        }
        else if ((body != null) && body.ContainsKey("default") && (body["default"] as Hashtable).ContainsKey("k"))
        {
            Hashtable defaultHash = body["default"] as Hashtable;
            string k = defaultHash["k"].ToString();
            string x = defaultHash["x"].ToString();
            string y = defaultHash["y"].ToString();
            return MapUtils.GetCoordinateString(k, x, y);
        }
        return string.Empty;
    }

    public int k
    {
        get
        {
            // Reads only the top-level "k", unlike Cordinate. An unparsable value yields 0 because
            // TryParse writes 0 on failure.
            int k = 0;
            int.TryParse(body["k"].ToString(), out k);
            return k;
        }
    }

    public int x
    {
        get
        {
            // Same parsing as k: 0 when "x" does not parse.
            int x = 0;
            int.TryParse(body["x"].ToString(), out x);
            return x;
        }
    }

    public int y
    {
        get
        {
            // Same parsing as k: 0 when "y" does not parse.
            int y = 0;
            int.TryParse(body["y"].ToString(), out y);
            return y;
        }
    }

    public string content
    {
        get
        {
            // A null body shows a placeholder string instead of the text.
            if (body == null)
            {
                return "Loading...";
            }
            // Returns null when "text" is missing or is not a string.
            return body["text"] as string;
        }
        set
        {
            // Creates the key before assigning to it.
            if (!body.ContainsKey("text"))
            {
                body.Add("text", string.Empty);
            }

            body["text"] = value;

            // Listeners are notified only after the new text is stored, so they read the updated
            // value.
            if (mailUpdated != null) mailUpdated();
        }
    }

    public string Portrait
    {
        // A missing key gives an empty string rather than null; the next three getters follow the
        // same rule.
        get { return body.ContainsKey("portrait") ? body["portrait"].ToString() : string.Empty; }
    }

    public string Acronym
    {
        // Reads "acronym" from the top level of body, not from a side's alliance table.
        get { return body.ContainsKey("acronym") ? body["acronym"].ToString() : string.Empty; }
    }

    public string Name
    {
        // Top-level "name", separate from OpponentName, which reads it from the opponent's side
        // table.
        get { return body.ContainsKey("name") ? body["name"].ToString() : string.Empty; }
    }

    public string Power
    {
        // Returned as the stored text, not parsed; the power-change properties below do the
        // numeric work.
        get { return body.ContainsKey("power") ? body["power"].ToString() : string.Empty; }
    }

    public bool Won
    {
        get
        {
            long winnerUID = -1;
            long.TryParse(body["winner_uid"] as string, out winnerUID);
            // True only when "winner_uid" is a string that parses to the player's uid.
            return winnerUID != -1 && winnerUID == PlayerData.inst.uid;
        }
    }

    public bool IsAttacker
    {
        get
        {
            // The player counts as attacker only when "attacker" is a table whose "uid" is a
            // string parsing to PlayerData.inst.uid. Any other shape returns false, which makes
            // the properties below read the player as the defender.
            Hashtable hash = body["attacker"] as Hashtable;
            if (hash != null)
            {
                long uid = -1;
                if (long.TryParse(hash["uid"] as string, out uid))
                {
                    return uid == PlayerData.inst.uid;
                }
            }
            return false;
        }
    }

    public string OpponentName
    {
        get
        {
            // Takes the name from the side opposite the player. It stays empty when that side's
            // table is missing, and becomes null when its "name" is not a string.
            string opponentName = string.Empty;
            if (IsAttacker)
            {
                Hashtable hash = body["defender"] as Hashtable;
                if (hash != null)
                {
                    opponentName = hash["name"] as string;
                }
            }
            else
            {
                Hashtable hash = body["attacker"] as Hashtable;
                if (hash != null)
                {
                    opponentName = hash["name"] as string;
                }
            }
            return opponentName;
        }
    }

    public string OpponentAllianceName
    {
        get
        {
            // Returns null when the opposite side or its "alliance" table is missing; otherwise
            // returns the alliance "name" as a string.
            if (IsAttacker)
            {
                Hashtable hash = body["defender"] as Hashtable;
                if (hash != null)
                {
                    Hashtable allianceHash = hash["alliance"] as Hashtable;
                    // A side without an alliance table gives null here, not the empty string
                    // OpponentName would give.
                    if (allianceHash == null) return null;
                    return allianceHash["name"].ToString();
                }
            }
            else
            {
                Hashtable hash = body["attacker"] as Hashtable;
                if (hash != null)
                {
                    Hashtable allianceHash = hash["alliance"] as Hashtable;
                    if (allianceHash == null) return null;
                    return allianceHash["name"].ToString();
                }
            }
            return null;
        }
    }

    public string OpponentAllianceTag
    {
        get
        {
            // Same lookup as OpponentAllianceName but reads the alliance "acronym".
            if (IsAttacker)
            {
                Hashtable hash = body["defender"] as Hashtable;
                if (hash != null)
                {
                    Hashtable allianceHash = hash["alliance"] as Hashtable;
                    if (allianceHash == null) return null;
                    return allianceHash["acronym"].ToString();
                }
            }
            else
            {
                Hashtable hash = body["attacker"] as Hashtable;
                if (hash != null)
                {
                    Hashtable allianceHash = hash["alliance"] as Hashtable;
                    if (allianceHash == null) return null;
                    return allianceHash["acronym"].ToString();
                }
            }
            return null;
        }
    }

    public int UserPowerChange
    {
        get
        {
            // IsAttacker picks the player's own side. A missing or unparsable start or end power
            // counts as 0.
            Hashtable hash = IsAttacker ? body["attacker"] as Hashtable : body["defender"] as Hashtable;

            int startPower = 0;
            if (hash != null && hash.ContainsKey("start_power"))
            {
                // The ContainsKey guard keeps ToString away from a missing key; in that case
                // startPower simply stays 0.
                int.TryParse(hash["start_power"].ToString(), out startPower);
            }

            int endPower = 0;
            if (hash != null && hash.ContainsKey("end_power"))
            {
                int.TryParse(hash["end_power"].ToString(), out endPower);
            }

            // For example, start_power 1200 and end_power 900 give -300, a loss.
            return endPower - startPower;
        }
    }

    public int OpponentPowerChange
    {
        get
        {
            // Mirror of UserPowerChange for the other side. A missing "start_power" with end_power
            // 500 reports +500.
            Hashtable hash = IsAttacker ? body["defender"] as Hashtable : body["attacker"] as Hashtable;

            int startPower = 0;
            if (hash != null && hash.ContainsKey("start_power"))
            {
                int.TryParse(hash["start_power"].ToString(), out startPower);
            }

            int endPower = 0;
            if (hash != null && hash.ContainsKey("end_power"))
            {
                int.TryParse(hash["end_power"].ToString(), out endPower);
            }

            return endPower - startPower;
        }
    }

    public Dictionary<string,long> Resource()
    {
        // Collects only food, silver, ore and wood from body["resource"] and ignores any other
        // key. A missing "resource" gives an empty dictionary.
        Dictionary<string, long> resourceDic = new Dictionary<string, long>();
        if (body.ContainsKey("resource"))
        {
            Hashtable hash = body["resource"] as Hashtable;
            if (hash.ContainsKey("food"))
            {
                // long.Parse throws on a value that is not an integer, so every listed amount must
                // be numeric.
                resourceDic.Add("food", long.Parse(hash["food"].ToString()));
            }
            if (hash.ContainsKey("silver"))
            {
                resourceDic.Add("silver", long.Parse(hash["silver"].ToString()));
            }
            if (hash.ContainsKey("ore"))
            {
                resourceDic.Add("ore", long.Parse(hash["ore"].ToString()));
            }
            if (hash.ContainsKey("wood"))
            {
                resourceDic.Add("wood", long.Parse(hash["wood"].ToString()));
            }

        }
        return resourceDic;
    }

    public override void Display()
    {
        // Each mail type maps to one opener, and several types share a popup. Any type not listed
        // falls to the generic other-report popup.
        switch (type)
        {
            case MailType.MAIL_TYPE_ALLIANCE_SYS_INVITE_TELEPORT:
                OpenSystemInviteTeleport();
                break;
            case MailType.MAIL_TYPE_PVE_BATTLE_REPORT:
                OpenMonsterReport();
                break;
            case MailType.MAIL_TYPE_DIG_TREASURE_COMPLETE:
                OpenDigReport();
                break;
            case MailType.MAIL_TYPE_PVP_BATTLE_REPORT:
            case MailType.MAIL_TYPE_RALLY_BATTLE_REPORT:
            case MailType.MAIL_TYPE_ANNI_BATTLE_REPORT:
                OpenWarReport();
                break;
            case MailType.MAIL_TYPE_PVP_SCOUT_REPORT:
                OpenScoutReport();
                break;
            // These notice-style types use the same generic popup as the default branch.
            case MailType.MAIL_TYPE_PVP_BE_SCOUTED_REPORT:
            case MailType.MAIL_TYPE_PVP_BE_RALLIED:
            case MailType.MAIL_TYPE_PVP_RALLY_CANCEL:
            case MailType.MAIL_TYPE_PVP_ENCAMP_BACK:
            case MailType.MAIL_TYPE_ALLIANCE_REINFORCE_ARRIVED:
            case MailType.MAIL_TYPE_ALLIANCE_CANCEL_RALLY:
            case MailType.MAIL_TYPE_ALLIANCE_GVE_CANCEL_RALLY:
            case MailType.MAIL_TYPE_PVE_MISS_TARGET:
            case MailType.MAIL_TYPE_GVE_MISS_TARGET:
            case MailType.MAIL_TYPE_VISIT_NPC_MISS_TARGET:
                OpenOtherReport();
                break;
            case MailType.MAIL_TYPE_GATHERING_REPORT:
                OpenGatherReport();
                break;
            case MailType.MAIL_TYPE_ALLIANCE_REFUSE:
            case MailType.MAIL_TYPE_ALLIANCE_KICKOUT:
                OpenAllianceIOReport();
                break;
            case MailType.MAIL_TYPE_ALLIANCE_TELEPORT:
                OpenTeleportInviteReport();
                break;
            case MailType.MAIL_TYPE_SYSTEM_FIRST_BLOOD:
                OpenFirstBloodReport();
                break;
            case MailType.MAIL_TYPE_ALLIANCE_DONATION:
                OpenAllianceDonationReport();
                break;
            case MailType.MAIL_TYPE_GVE_BATTLE_REPORT:
                OpenGVEReportReport();
                break;
            case MailType.MAIL_TYPE_GVE_REWARDS_REPORT:
                OpenGVERewardsReport();
                break;
            // Reward-style mails from several features share the activity rewards popup.
            case MailType.MAIL_TYPE_SYSTEM_INTEGRAL_REWARD:
            case MailType.MAIL_TYPE_ALLIANCE_FIRST_JOIN:
            case MailType.MAIL_TYPE_ALLIANCE_PAYMENT_PACKAGE:
            case MailType.MAIL_TYPE_SYSTEM_KNIGHT_STAGE_REWARD:
            case MailType.MAIL_TYPE_SYSTEM_KNIGHT_PERSON_RANK:
            case MailType.MAIL_TYPE_SYSTEM_KNIGHT_ALLIANCE_RANK:
            case MailType.MAIL_TYPE_VISIT_NPC_REPORT:
                OpenActivityRewardsReport();
                break;
            case MailType.MAIL_TYPE_ALLIANCE_TRADE_ARRIVED:
                OpenAllianceTradeReport();
                break;
            case MailType.MAIL_TYPE_DISASTROUS_REPORT:
                OpenDisastrousReport();
                break;
            case MailType.MAIL_TYPE_ALLIANCE_HIGHLORD:
                OpenAllianceLordChangeReport();
                break;
            case MailType.MAIL_TYPE_SYSTEM_FRESHER_ITEMS:
            case MailType.MAIL_TYPE_SYSTEM_VIP_TRY:
                OpenFresherRewardsReport();
                break;
            case MailType.MAIL_TYPE_KNIGHT_REPORT:
                OpenKnightReport();
                break;
            case MailType.MAIL_TYPE_ALLIANCE_HOSPITAL_DEMOLISH:
            case MailType.MAIL_TYPE_ALLIANCE_HOSPITAL_DISAPPEAR:
                OpenAllianceHospitalReport();
                break;
            case MailType.MAIL_TYPE_RAB_BATTLE_REPORT:
                OpenAllianceBossReport();
                break;
            case MailType.MAIL_TYPE_KINGDOM_BOSS_BATTLE_REPORT:
                OpenKingdomBossReport();
                break;
            case MailType.MAIL_TYPE_ALLIANCE_BOSS_FINISH:
                OpenAllianceBossResult();
                break;
            case MailType.MAIL_TYPE_SYSTEM_ALLIANCE_BOSS_REWARD:
                OpenAllianceBossRewardResult();
                break;
            case MailType.MAIL_TYPE_DRAGON_ALTER_RESULT:
                OpenDragonAlterResult();
                break;
            case MailType.MAIL_TYPE_SYSTEM_PAYMENT_PACKAGE_SUCCESS:
            case MailType.MAIL_TYPE_SYSTEM_PAYMENT_GOLD_SUCCESS:
                OpenIAPSuccessReport();
                break;
            case MailType.MAIL_TYPE_SYSTEM_PAYMENT_DAILY_PACKAGE_WITH_SUBSCRIPTION_SUCCESS:
            case MailType.MAIL_TYPE_SYSTEM_PAYMENT_DAILY_PACKAGE_NO_SUBSCRIPTION_SUCCESS:
                OenIAPDailySuccessReport();
                break;
            case MailType.MAIL_TYPE_FESTIVAL_EVENT_REPORT:
                OpenFestivalBossReport();
                break;
            case MailType.MAIL_TYPE_SYSTEM_EXCALIBUR_RECEIVE:
            case MailType.MAIL_TYPE_SYSTEM_EXCALIBUR_DISAPPEAR:
                OpenExcaliburReport();
                break;
            case MailType.MAIL_TYPE_SYSTEM_ARTIFACT_DROP:
                OpenArtifactReport();
                break;
            case MailType.MAIL_TYPE_SYSTEM_AUCTION_NORMAL:
            case MailType.MAIL_TYPE_SYSTEM_AUCTION_HIDDEN:
                OpenAuctionRewardsReport();
                break;
            case MailType.MAIL_TYPE_SYSTEM_TRADING_HALL_NOTIFY:
                OpenTradingHallReport();
                break;
            case MailType.MAIL_TYPE_SYSTEM_TRADING_HALL_EXPIRE:
                OnTradingHallExpiredReport();
                break;
            default:
                OpenOtherReport();
                break;
        }

        // Runs after the opener in every case, including when the donation opener only shows a
        // toast and opens nothing.
        base.Display();
    }

    private void OpenTradingHallReport()
    {
        // Wraps data["data"] under a "data" key; the openers that follow use the same wrapping
        // unless noted otherwise.
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("TradingHall/TradingHallMailPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OnTradingHallExpiredReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        // Same wrapping as the notify opener, with the expired-listing popup.
        UIManager.inst.OpenPopup("TradingHall/TradingHallExpiredMailPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenAuctionRewardsReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("Activity/AuctionRewardsPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenArtifactReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("Report/AritfactReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenExcaliburReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("Report/ExcaliburReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenIAPSuccessReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        // Shared by the package and gold purchase mail types.
        UIManager.inst.OpenPopup("Mail/IAPSuccessPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OenIAPDailySuccessReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        // Handles both daily-package types, with and without subscription.
        UIManager.inst.OpenPopup("Mail/IAPDailySuccessPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenFresherRewardsReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        // Used for both the fresher-items and VIP-trial mail types.
        UIManager.inst.OpenPopup("Activity/FresherRewardsPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenAllianceLordChangeReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("AllianceMail/AllianceLordChangePopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenAllianceTradeReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("AllianceMail/AllianceTradePopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenActivityRewardsReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        // Same popup that SystemMessage opens for integral-reward mails.
        UIManager.inst.OpenPopup("Activity/ActivityRewardsPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenFestivalBossReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("Report/FestivalBossReport", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenAllianceDonationReport()
    {
        // Donation mails are gated by the "alliance_donate_min_level" config. With no such entry,
        // the popup opens without a level check.
        GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("alliance_donate_min_level");
        if (gameConfigInfo != null)
        {
            int needLevel = gameConfigInfo.ValueInt;
            // For example, with needLevel 10 and a stronghold at level 8, a toast shows the number
            // 10 and the method returns without opening a popup.
            if (needLevel > CityManager.inst.mStronghold.mLevel)
            {
                Dictionary<string, string> para = new Dictionary<string, string>();
                para.Add("num", needLevel.ToString());

                // The "num" parameter fills the required level into the localized toast text.
                string text = ScriptLocalization.GetWithPara("toast_item_requirement_tip", para, true);
                UIManager.inst.toast.Show(text, null);
                return;
            }
        }

        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("AllianceMail/AllianceDonationPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenFirstBloodReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("Report/FirstKillReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenGVEReportReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("Report/GVEWarReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenGVERewardsReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("Report/GVERewardsPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenTeleportInviteReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("AllianceMail/TeleportInvitePopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenAllianceIOReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("AllianceMail/AllianceIOPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenSystemInviteTeleport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("AllianceMail/SystemTeleportInvitePopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }


    private void OpenMonsterReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("Report/MonsterReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }


    private void OpenDigReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        // Uses the treasure map popup's own Parameter type, with the usual wrapped data.
        UIManager.inst.OpenPopup("Report/TreasureMapReportPopup", new TreasureMapReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenScoutReport()
    {
        // Passes data["data"] itself as the table, not wrapped, cast to Hashtable so that any
        // other value becomes null.
        UIManager.inst.OpenPopup("ScoutReportPopup", new ScoutReportPopup.Parameter
        {
            hashtable = data["data"] as Hashtable,
            mail = this
        });
    }

    private void OpenAllianceHospitalReport()
    {
        // Reuses ScoutReportPopup.Parameter for the hospital popup, with the same unwrapped data.
        UIManager.inst.OpenPopup("AllianceHospitalMailPopup", new ScoutReportPopup.Parameter
        {
            hashtable = data["data"] as Hashtable,
            mail = this
        });
    }

    private void OpenKingdomBossReport()
    {
        // The boss and altar openers from here to the dragon altar also pass data["data"] directly
        // instead of wrapping it.
        UIManager.inst.OpenPopup("Report/KingdomBossReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = data["data"] as Hashtable,
            mail = this
        });
    }

    private void OpenAllianceBossReport()
    {
        UIManager.inst.OpenPopup("Report/AllianceBossReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = data["data"] as Hashtable,
            mail = this
        });
    }

    private void OpenAllianceBossResult()
    {
        UIManager.inst.OpenPopup("Report/AllianceBossResultReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = data["data"] as Hashtable,
            mail = this
        });
    }

    private void OpenAllianceBossRewardResult()
    {
        UIManager.inst.OpenPopup("Report/AllianceBossRewardsMailPopup", new BaseReportPopup.Parameter
        {
            hashtable = data["data"] as Hashtable,
            mail = this
        });
    }

    private void OpenDragonAlterResult()
    {
        UIManager.inst.OpenPopup("Report/DragonAltarReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = data["data"] as Hashtable,
            mail = this
        });
    }

    private void OpenWarReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        // Shared by the PvP, rally and anniversary battle report types.
        UIManager.inst.OpenPopup("Report/WarReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenKnightReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        // Addressed by popup name alone, without a folder prefix.
        UIManager.inst.OpenPopup("FallenKnightReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenDisastrousReport()
    {
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        UIManager.inst.OpenPopup("Report/DisastrousReportPopup", new BaseReportPopup.Parameter
        {
            hashtable = paras,
            mail = this
        });
    }

    private void OpenOtherReport()
    {
        // Fallback for the default branch and the notice-style types; passes data["data"]
        // directly.
        UIManager.inst.OpenPopup("Mail/OtherReportPopup", new BaseReportPopup.Parameter()
        {
            hashtable = data["data"] as Hashtable,
            mail = this
        });
    }

    private void OpenGatherReport()
    {
        // The only opener that hands over the whole body table rather than data["data"].
        UIManager.inst.OpenPopup("Mail/GatherReportPopup", new BaseReportPopup.Parameter()
        {
            hashtable = body,
            mail = this
        });
    }

    private void OpenReinforceReport()
    {
    }

    private void OpenRallyReport()
    {
    }
}
