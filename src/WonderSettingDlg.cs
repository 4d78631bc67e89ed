/*
 * Dialog for viewing and changing a kingdom wonder's name, flag and city portrait. OnShow asks the
 * server for the wonder data, then Setup builds the flag and city slot grids, marks the current
 * choices and shows the king. OnSecond runs once a second from the oscillator. It calls CheckState
 * to lock or unlock each change and updates the cooldown countdowns. Every change goes through a
 * confirm popup and a server request, and the local selection ticks move only when the request
 * succeeds. Each change has a 24-hour cooldown counted from the wonder's matching last-change
 * timestamp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class WonderSettingDlg : Dialog
{
    /// <summary>
    /// Dialog state: flagIndex holds a server flag id and cityIndex a 1-based city number, with 0
    /// meaning none for both. isKing and the three change flags record whether each change is
    /// currently allowed.
    /// </summary>
    public class Data
    {
        public string kingdomName;

        public DB.WonderData wonder;

        public bool isKing;

        public int flagIndex;

        public int cityIndex;

        /// <summary>
        /// These start true so the first CheckState pass for a non-king actually applies the locked
        /// state.
        /// </summary>
        public bool changeNameFlag = true;
        public bool changeFlagFlag = true;
        public bool changeCityFlag = true;
    }
    public class Parameter : Dialog.DialogParameter
    {
        public long kingdomId;
    }

    /// <summary>
    /// Inspector-set references. The flags and citys lists are filled at runtime by SetupFlag and
    /// SetupCity.
    /// </summary>
    [System.Serializable]
    protected class Panel
    {
        public Transform transKingPlace;

        public Transform kingContainer;
        public UITexture kingPortrait;
        public UILabel kingName;

        public UISprite kingNameChecker;
        public UILabel wonder_name;

        public WonderSettingExpandTool changeNameExpand;
        public UIInput input_changeName;
        public Transform changeNameTitle;
        public UILabel changeNameCD;
        public UIButton BT_ChangeName;

        public WonderSettingExpandTool changeFlagExpand;
        public Transform changeFlagTitle;
        public UILabel changeFlagCD;
        public Transform flagRoot;
        public WonderSettingFlagSlot orgFlagSlot;
        public List<WonderSettingFlagSlot> flags;        

        public WonderSettingExpandTool changeCityExpand;
        public Transform changeCityTitle;
        public UILabel changeCityCD;
        public Transform cityRoot;
        public WonderSettingCitySlot orgCitySlot;
        public List<WonderSettingCitySlot> citys;
        /// <summary>
        /// Returns the first slot with that server id, or null when none matches.
        /// </summary>
        public WonderSettingFlagSlot GetWonderSettingFlagSlotByFlagId(int serverStoredId)
        {
            return flags.Find(p => p.serverStoredId == serverStoredId);
        }
    }

    [SerializeField]
    private Panel panel;
    /// <summary>
    /// Last text accepted by OnNameChanged, written back into the input when new text is rejected.
    /// </summary>
    protected string m_previousName = string.Empty;

    private Data data = new Data();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter parameter = orgParam as Parameter;
        if (parameter != null)
        {
            // Setup runs only when the load request succeeds. On failure the dialog is left
            // unpopulated.
            RequestManager.inst.SendRequest("wonder:loadWonderData", Utils.Hash("kingdom_id", parameter.kingdomId), delegate (bool result, object orgSrc)
            {
                if (result)
                {
                    Setup(parameter.kingdomId);
                }
            }, true);
        }

        // Subscribed even without a parameter; OnSecond returns early until data.wonder has been
        // set.
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    /// <summary>
    /// SetupFlag and SetupCity append new slot objects to the panel lists on every call.
    /// </summary>
    public void Setup(long kingdomId)
    {
        m_previousName = string.Empty;

        DB.WonderData wonder = DB.DBManager.inst.DB_Wonder.Get(kingdomId);

        var allWorldFlagInfo = ConfigManager.inst.DB_WorldFlag.GetAllWorldFlagInfo();
        SetupFlag(allWorldFlagInfo);

        // The number of city slots comes from the "world_map_wonder_max" config entry, or 1 when
        // that entry is missing.
        if (ConfigManager.inst.DB_GameConfig.GetData("world_map_wonder_max") != null)
        {
            SetupCity(ConfigManager.inst.DB_GameConfig.GetData("world_map_wonder_max").ValueInt);
        }
        else
        {
            SetupCity(1);
        }

        // The name stays marked invalid, with its button off, until OnNameChanged accepts a new
        // name.
        panel.kingNameChecker.spriteName = "red_cross";
        panel.BT_ChangeName.isEnabled = false;
        // Shows the kingdom id with a hash sign, for example "#12" for kingdom 12.
        panel.wonder_name.text = string.Format("#{0}", kingdomId);

        if (wonder != null)
        {
            data.wonder = wonder;

            panel.input_changeName.value = string.IsNullOrEmpty(wonder.Name) ? string.Empty : wonder.Name;

            // A FLAG of 0 leaves the current selection alone. Otherwise the old tick is cleared
            // before the new one is set, because slots are looked up by server id.
            if(wonder.FLAG != 0)
            {
                if(data.flagIndex != 0)
                {
                    var p = panel.GetWonderSettingFlagSlotByFlagId(data.flagIndex);
                    if(p)
                    {
                        p.Selected(false);
                    }
                }

                data.flagIndex = wonder.FLAG;

                var f = panel.GetWonderSettingFlagSlotByFlagId(data.flagIndex);
                if(f)
                {
                    f.Selected(true);
                }
            }

            if(wonder.PORTRAIT != 0)
            {
                if (data.cityIndex != 0)
                {
                    // cityIndex is 1-based, so city 3 is citys[2].
                    panel.citys[data.cityIndex - 1].Selected(false);
                }

                data.cityIndex = wonder.PORTRAIT;

                // A portrait outside 1 to the slot count is still stored, but no slot is ticked.
                if(data.cityIndex > 0 && data.cityIndex <= panel.citys.Count)
                {
                    panel.citys[data.cityIndex - 1].Selected(true);
                }
            }

            // KING_UID 0 means there is no king. The transfer area then shows only if the viewer's
            // alliance holds the wonder, the viewer created that alliance, and the state is
            // "protected".
            if (wonder.KING_UID == 0)
            {
                panel.kingContainer.gameObject.SetActive(false);

                if (wonder.KING_ALLIANCE_ID == PlayerData.inst.allianceId && PlayerData.inst.allianceData.creatorId == PlayerData.inst.uid && wonder.State == "protected")
                {
                    panel.transKingPlace.gameObject.SetActive(true);
                }
                else
                {
                    panel.transKingPlace.gameObject.SetActive(false);
                }
            }
            else
            {
                panel.transKingPlace.gameObject.SetActive(false);

                panel.kingContainer.gameObject.SetActive(true);

                DB.UserData userData = DB.DBManager.inst.DB_User.Get(wonder.KING_UID);
                if (userData != null)
                {
                    CustomIconLoader.Instance.requestCustomIcon(panel.kingPortrait, userData.PortraitIconPath, userData.Icon,false);
                    data.kingdomName = panel.kingName.text = userData.userName;
                    // Runs the per-second logic at once so permissions and countdowns appear
                    // without waiting for the next tick.
                    OnSecond(NetServerTime.inst.ServerTimestamp);
                }
            }

        }
    }

    /// <summary>
    /// second is the server timestamp in seconds.
    /// </summary>
    public void OnSecond(int second)
    {
        if(data.wonder == null)
            return;

        CheckState(second);

        if(data.isKing)
        {
            if (!data.changeNameFlag)
            {
                // Remaining time is last change + 86400 − now. For example, a last change at 1000
                // and a current time of 50000 leave 37400 seconds.
                panel.changeNameCD.text = Utils.FormatTime1((int)(data.wonder.LAST_CHANGE_NAME_TIME + 24 * 60 * 60 - second));
            }

            if (!data.changeFlagFlag)
            {
                panel.changeFlagCD.text = Utils.FormatTime1((int)(data.wonder.LAST_CHANGE_FLAG_TIME + 24 * 60 * 60 - second));
            }

            if (!data.changeCityFlag)
            {
                panel.changeCityCD.text = Utils.FormatTime1((int)(data.wonder.LAST_CHANGE_PORTRAIT_TIME + 24 * 60 * 60 - second));
            }
        }
    }

    /// <summary>
    /// isKing changes only when the king's user record is found; otherwise it keeps its last value.
    /// Each change flag acts only on a transition, so the UI is written once per state change, not
    /// every second.
    /// </summary>
    public void CheckState(int second)
    {
        DB.UserData userData = DB.DBManager.inst.DB_User.Get(data.wonder.KING_UID);
        if (userData != null)
        {
            data.isKing = userData.uid == PlayerData.inst.uid;
        }

        // For a non-king, every cooldown label is hidden and every control is disabled.
        if (!data.isKing)
        {
            if(data.changeNameFlag)
            {
                data.changeNameFlag = false;
                panel.changeNameTitle.gameObject.SetActive(false);
                panel.changeNameCD.gameObject.SetActive(false);
                panel.BT_ChangeName.isEnabled = false;
                panel.input_changeName.enabled = false;
            }

            if(data.changeFlagFlag)
            {
                data.changeFlagFlag = false;
                panel.changeFlagTitle.gameObject.SetActive(false);
                panel.changeFlagCD.gameObject.SetActive(false);
                for (int i = 0; i < panel.flags.Count; i++)
                {
                    panel.flags[i].SetEnable(false);
                }
            }

            if(data.changeCityFlag)
            {
                data.changeCityFlag = false;
                panel.changeCityTitle.gameObject.SetActive(false);
                panel.changeCityCD.gameObject.SetActive(false);
                for (int i = 0; i < panel.citys.Count; i++)
                {
                    panel.citys[i].SetEnable(false);
                }
            }   
        }
        else
        {
            // While the name is on cooldown, the title and countdown show and both the input and
            // button are disabled.
            if(second < data.wonder.LAST_CHANGE_NAME_TIME + 24 * 60 * 60)
            {
                if (data.changeNameFlag)
                {
                    data.changeNameFlag = false;
                    panel.changeNameTitle.gameObject.SetActive(true);
                    panel.changeNameCD.gameObject.SetActive(true);
                    panel.BT_ChangeName.isEnabled = false;
                    panel.input_changeName.enabled = false;
                }
            }
            else
            {
                // When the cooldown ends, the input is re-enabled, but the button stays off until
                // OnNameChanged validates a new name.
                if (!data.changeNameFlag)
                {
                    data.changeNameFlag = true;
                    panel.changeNameTitle.gameObject.SetActive(false);
                    panel.changeNameCD.gameObject.SetActive(false);
                    panel.input_changeName.enabled = true;
                }
            }

            if (second < data.wonder.LAST_CHANGE_FLAG_TIME + 24 * 60 * 60)
            {
                if (data.changeFlagFlag)
                {
                    data.changeFlagFlag = false;
                    panel.changeFlagTitle.gameObject.SetActive(true);
                    panel.changeFlagCD.gameObject.SetActive(true);
                    for (int i = 0; i < panel.flags.Count; i++)
                    {
                        panel.flags[i].SetEnable(false);
                    }
                }
            }
            else
            {
                if (!data.changeFlagFlag)
                {
                    data.changeFlagFlag = true;
                    panel.changeFlagTitle.gameObject.SetActive(false);
                    panel.changeFlagCD.gameObject.SetActive(false);
                    for (int i = 0; i < panel.flags.Count; i++)
                    {
                        panel.flags[i].SetEnable(true);
                    }
                }
            }

            if (second < data.wonder.LAST_CHANGE_PORTRAIT_TIME + 24 * 60 * 60)
            {
                if (data.changeCityFlag)
                {
                    data.changeCityFlag = false;
                    panel.changeCityTitle.gameObject.SetActive(true);
                    panel.changeCityCD.gameObject.SetActive(true);
                    for (int i = 0; i < panel.citys.Count; i++)
                    {
                        panel.citys[i].SetEnable(false);
                    }
                }
            }
            else
            {
                if (!data.changeCityFlag)
                {
                    data.changeCityFlag = true;
                    panel.changeCityTitle.gameObject.SetActive(false);
                    panel.changeCityCD.gameObject.SetActive(false);
                    for (int i = 0; i < panel.citys.Count; i++)
                    {
                        panel.citys[i].SetEnable(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs on input edits. If a name change is not allowed, the input reverts to the last accepted
    /// text.
    /// </summary>
    public void OnNameChanged()
    {
        if (!data.changeNameFlag)
        {
            panel.input_changeName.value = m_previousName;
            return;
        }
        string value = panel.input_changeName.value;
        // Square brackets become full-width brackets and newlines are removed before checking the
        // length.
        value = value.Replace("[", "【");
        value = value.Replace("]", "】");
        value = value.Replace("\n", string.Empty);
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
        // The limit is 20 UTF-8 bytes. For example, seven three-byte characters make 21 bytes, so
        // the text reverts to the previous accepted value.
        if (bytes.Length > 20)
        {
            value = m_previousName;
        }
        // The minimum is counted in characters, not bytes. Names shorter than 3 characters or
        // equal to the current name are marked invalid.
        if (value.Length < 3)
        {
            panel.kingNameChecker.spriteName = "red_cross";
            panel.BT_ChangeName.isEnabled = false;
        }
        else if (value == data.wonder.Name)
        {
            panel.kingNameChecker.spriteName = "red_cross";
            panel.BT_ChangeName.isEnabled = false;
        }
        else
        {
            panel.kingNameChecker.spriteName = "green_tick";
            panel.BT_ChangeName.isEnabled = true;
        }

        // The checked value, even one marked invalid such as a too-short name, becomes the new
        // fallback and is written back into the input.
        m_previousName = value;
        panel.input_changeName.value = value;
    }

    /// <summary>
    /// Opens the alliance member list in nominate mode so a member can be picked as the new king.
    /// </summary>
    public void TransKing()
    {
        var parameter = new AllianceOtherMemberDialog.Parameter();
        parameter.allianceData = PlayerData.inst.allianceData;
        parameter.nominate = true;
        UIManager.inst.OpenDlg("Alliance/AllianceOtherMemberDialog", parameter, true, true);
    }

    /// <summary>
    /// The input value is read when confirm is pressed, not when the popup opens. On success only a
    /// toast is shown; data.wonder.Name is not changed here.
    /// </summary>
    public void SetName()
    {
        if (IllegalWordsUtils.WarningIllegalWords(panel.input_changeName.value))
            return;
        UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter
        {
            title = I2.Loc.ScriptLocalization.Get(Utils.XLAT("id_uppercase_confirm")),
            description = I2.Loc.ScriptLocalization.Get(Utils.XLAT("throne_king_settings_change_confirm")),
            leftButtonClickEvent = null,
            rightButtonClickEvent = delegate
            {
                var parameter = new Hashtable();
                parameter.Add("kingdom_name", panel.input_changeName.value);
                RequestManager.inst.SendRequest("wonder:changeKingdomName", parameter, delegate (bool result, object data)
                {
                    if (result)
                    {
                        UIManager.inst.toast.Show(Utils.XLAT("toast_throne_name_change_success"));
                    }
                }, true);
            }
        });
    }

    /// <summary>
    /// flagIndex is the clicked slot's server id. After success the old tick is cleared and the new
    /// slot is ticked.
    /// </summary>
    public void SetFlag(int flagIndex)
    {
        UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter
        {
            title = I2.Loc.ScriptLocalization.Get(Utils.XLAT("id_uppercase_confirm")),
            description = I2.Loc.ScriptLocalization.Get(Utils.XLAT("throne_king_settings_change_confirm")),
            leftButtonClickEvent = null,
            rightButtonClickEvent = delegate
            {
                var parameter = new Hashtable();
                parameter.Add("flag", flagIndex);
                RequestManager.inst.SendRequest("wonder:changeKingdomFlag", parameter, delegate (bool result, object orgSrc)
                {
                    if (result)
                    {
                        if(data.flagIndex != 0)
                        {
                            var p = panel.GetWonderSettingFlagSlotByFlagId(data.flagIndex);
                            if (p)
                            {
                                p.Selected(false);
                            }
                        }

                        data.flagIndex = flagIndex;
                        if(data.flagIndex != 0)
                        {
                            var p = panel.GetWonderSettingFlagSlotByFlagId(data.flagIndex);
                            if (p)
                            {
                                p.Selected(true);
                            }
                        }

                        UIManager.inst.toast.Show(Utils.XLAT("toast_throne_flag_change_success"));
                    }
                }, true);
            }
        });
    }

    /// <summary>
    /// Rejects out-of-range 1-based indices before any popup is shown.
    /// </summary>
    public void SetCity(int cityIndex)
    {
        if(cityIndex < 1 || cityIndex > panel.citys.Count)
        {
            return;
        }

        UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter
        {
            title = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm"),
            description = I2.Loc.ScriptLocalization.Get("throne_king_settings_change_confirm"),
            leftButtonClickEvent = null,
            rightButtonClickEvent = delegate
            {
                var parameter = new Hashtable();
                parameter.Add("portrait", cityIndex);
                RequestManager.inst.SendRequest("wonder:changeKingdomPortrait", parameter, delegate (bool result, object orgSrc)
                {
                    if (result)
                    {
                        if (data.cityIndex != 0)
                        {
                            panel.citys[data.cityIndex - 1].Selected(false);
                        }

                        data.cityIndex = cityIndex;
                        panel.citys[data.cityIndex - 1].Selected(true);
                        UIManager.inst.toast.Show(Utils.XLAT("toast_throne_castle_change_success"));
                    }
                }, true);
            }
        });
    }

    /// <summary>
    /// The flag with ID "26" is skipped unless the player's country is "TW", and it is also skipped
    /// when the country is null.
    /// </summary>
    public void SetupFlag(List<WorldFlagInfo> allWorldFlagInfo)
    {
        int index = 0;
        for (int i = 0; i < allWorldFlagInfo.Count; i++)
        {
            WorldFlagInfo flagInfo = allWorldFlagInfo[i];
            string country = PlayerData.inst.Country;
            if (country != null)
            {
                if (!country.Equals("TW") && flagInfo.ID.Equals("26"))
                {
                    continue;
                }
            }
            else
            {
                if (flagInfo.ID.Equals("26"))
                {
                    continue;
                }
            }
            GameObject go = NGUITools.AddChild(panel.flagRoot.gameObject, panel.orgFlagSlot.gameObject);
            go.SetActive(true);
            // Six per row, 340 units apart, with rows 230 units down. Index 7 lands at (340,
            // −230). index counts only the slots actually added.
            go.transform.localPosition = new Vector3(index % 6 * 340, -(float)(index / 6) * 230, 0f);
            WonderSettingFlagSlot flagSlot = go.GetComponent<WonderSettingFlagSlot>();
            flagSlot.onButtonClick += this.SetFlag;
            flagSlot.Selected(false);
            flagSlot.Setup(flagInfo.ServerStoredId, flagInfo.SpriteName);
            panel.flags.Add(flagSlot);
            index++;
        }
        // 319 plus 230 for each extra row, counted from all flag infos including skipped ones. For
        // example, 13 infos give 319 + 2×230 = 779.
        panel.changeFlagExpand.SetDetailHeight(319 + (allWorldFlagInfo.Count - 1) / 6 * 230);
    }

    /// <summary>
    /// Slots get the numbers 1 to count, and slot i+1 loads the texture path ending in that number.
    /// </summary>
    public void SetupCity(int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject go = NGUITools.AddChild(panel.cityRoot.gameObject, panel.orgCitySlot.gameObject);
            go.SetActive(true);
            // Four per row, 520 units apart, with rows 400 units down. Slot i = 5 lands at (520,
            // −400).
            go.transform.localPosition = new Vector3(i % 4 * 520, -(float)(i / 4) * 400, 0f);
            WonderSettingCitySlot citySlot = go.GetComponent<WonderSettingCitySlot>();
            citySlot.onButtonClick += this.SetCity;
            citySlot.Selected(false);
            citySlot.Setup(i + 1, "Texture/WorldMap/worldmap_stronghold_" + (i + 1));
            panel.citys.Add(citySlot);
        }
        // 459 plus 400 per extra row. A count of 5 gives 859, and integer division makes a count
        // of 0 give 459.
        panel.changeCityExpand.SetDetailHeight(459 + (count - 1) / 4 * 400);
    }
}
