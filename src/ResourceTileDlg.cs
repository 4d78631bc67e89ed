/*
 * Dialog that shows the local player's gathering march on a resource tile: the tile title, the
 * tile's remaining amount, the amount gathered so far, the base and bonus rates, the troop count
 * and the remaining time. OnShow takes the tile coordinate from its Parameter, refreshes once and
 * subscribes to Oscillator's per-second event so FreshPanel reruns every tick. Each refresh
 * rereads the tile from the active mode's map data and the march from DBManager, and closes the
 * dialog if the march is not the player's gathering march. OnHide undoes the subscription and
 * releases the banner textures built in OnShow.
 */
using System.Collections.Generic;
using DB;
using I2.Loc;
using System;
using UnityEngine;

public class ResourceTileDlg : UI.Dialog
{
    #region UI Define
    [Serializable]
    protected class Panel
    {
        public UILabel title;
        public Transform MarchContainer;
        public UILabel marchTitle;
        public UISprite resourceIcon;
        public UILabel resourceTotlaCount;
        public UILabel gatherdCount;
        public UILabel gatherSpeed;
        public UILabel gatherSpeedBounes;
        public UILabel troopCount;
        public UILabel getherTime;
        public MarchDetailPopUp marchDetail;
        public GameObject buttonAddBounes;

        public Transform NoMarchContainer;
        public UITexture TT_noMarchTexture1;
        public UITexture TT_noMarchTexture2;
        public UILabel noMarchSubTitle1;
        public UILabel noMarchSubTitle2;
        public UILabel noMarchDes1;
        public UILabel noMarchDes2;
    }

    /// <summary>
    /// location persists between refreshes, while tileData and marchData are reloaded by every
    /// FreshPanel call.
    /// </summary>
    protected class Data
    {
        public Coordinate location;
        public TileData tileData;
        public MarchData marchData;
    }

    [SerializeField] Panel panel;
    #endregion

    /// <summary>
    /// Carries the map coordinate of the tile to show.
    /// </summary>
    public class Parameter : UI.Dialog.DialogParameter
    {
        public Coordinate location;
    }

    Data _data = new Data();

    #region Override
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter param = orgParam as Parameter;
        // Any other parameter type skips the first refresh, and later ticks reuse whatever
        // location was stored before.
        if (param != null)
        {
            _data.location = param.location;
            FreshPanel();
        }

        // The textures built here are released in OnHide, so each show must be paired with a hide
        // to keep the builds balanced.
        BuilderFactory.Instance.Build(panel.TT_noMarchTexture1, "Texture/GUI_Textures/Banner_Instrucitons_Occupy_Res_Tiles");
        BuilderFactory.Instance.Build(panel.TT_noMarchTexture2, "Texture/GUI_Textures/Banner_Instrucitons_Grab_Res_Tiles");
        // C# events keep one entry per subscription, so a second show without a hide in between
        // would run FreshPanel twice per tick.
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        BuilderFactory.Instance.Release(panel.TT_noMarchTexture1);
        BuilderFactory.Instance.Release(panel.TT_noMarchTexture2);
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }
    #endregion

    /// <summary>
    /// PitMode reads the pit map; every other game mode reads the PVP map.
    /// </summary>
    public DynamicMapData CurrentMapData
    {
        get {
            if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PitMode)
            {
                return PitMapData.MapData;
            }
            else
            {
                return PVPMapData.MapData;
            }
        }
    }

    #region UI Callback
    //fresh panel while on second event changed
    public void FreshPanel()
    {
        // The tile and its march are looked up again on each call, so changes in the map or march
        // tables appear within a second.
        _data.tileData = CurrentMapData.GetTileAt(_data.location);
        _data.marchData = DBManager.inst.DB_March.Get(_data.tileData.MarchID);
        Dictionary<string, string> para = new Dictionary<string, string>();
        // The generic resource titles take the tile level under the "num" key, while the pit title
        // below uses the key "0".
        para.Add("num", _data.tileData.Level.ToString());
        switch (_data.tileData.TileType)
        {
            case TileType.Resource1:
                {
                    panel.title.text = ScriptLocalization.GetWithPara("kingdom_gather_farm_title", para, true);
                }
                break;
            case TileType.Resource2:
                {
                    panel.title.text = ScriptLocalization.GetWithPara("kingdom_gather_sawmill_title", para, true);
                }
                break;
            case TileType.Resource3:
                {
                    panel.title.text = ScriptLocalization.GetWithPara("kingdom_gather_mine_title", para, true);
                }
                break;
            case TileType.Resource4:
                {
                    panel.title.text = ScriptLocalization.GetWithPara("kingdom_gather_house_title", para, true);
                }
                break;
            case TileType.PitMine:
                {
                    Dictionary<string, string> dicPara = new Dictionary<string, string>();
                    dicPara.Add("0", _data.tileData.Level.ToString());//pit event
                    panel.title.text = ScriptLocalization.GetWithPara("event_fire_kingdom_dragon_nest_level_title", dicPara, true);
                }
                break;
        }


        // The dialog closes if there is no march, if another player owns it, or if it is no longer
        // gathering. Because this runs every tick, the dialog closes by itself once gathering
        // ends; the title has already been written by then.
        if((null == _data.marchData) || _data.marchData.ownerUid != PlayerData.inst.uid || (_data.marchData != null && _data.marchData.state != MarchData.MarchState.gathering))
        {
            UIManager.inst.CloseDlg();
        }
        else
        {
            panel.NoMarchContainer.gameObject.SetActive(false);
            panel.MarchContainer.gameObject.SetActive(true);

            switch (_data.tileData.TileType)
            {
                case TileType.Resource1:
                    {
                        panel.marchTitle.text = ScriptLocalization.GetWithPara("kingdom_gather_farm_title", para, true);
                    }
                    break;
                case TileType.Resource2:
                    {
                        panel.marchTitle.text = ScriptLocalization.GetWithPara("kingdom_gather_sawmill_title", para, true);
                    }
                    break;
                case TileType.Resource3:
                    {
                        panel.marchTitle.text = ScriptLocalization.GetWithPara("kingdom_gather_mine_title", para, true);
                    }
                    break;
                case TileType.Resource4:
                    {
                        panel.marchTitle.text = ScriptLocalization.GetWithPara("kingdom_gather_house_title", para, true);
                    }
                    break;
                case TileType.PitMine:
                    {
                        Dictionary<string, string> dicPara = new Dictionary<string, string>();
                        dicPara.Add("0", _data.tileData.Level.ToString());//pit event
                        panel.marchTitle.text = ScriptLocalization.GetWithPara("event_fire_kingdom_dragon_nest_level_title", dicPara, true);
                    }
                    break;

            }

            panel.resourceIcon.spriteName = GetSpriteNameByTileType(_data.tileData.TileType);
            panel.resourceTotlaCount.text = _data.tileData.Value.ToString();

            // The troops' carrying load is integer-divided by the per-resource config value to get
            // a resource amount. It is then capped by the tile's remaining value. For example, a
            // load of 12000 with a divisor of 4 gives 3000, and a tile holding 2500 caps it at
            // 2500.
            int load = _data.marchData.CalculateTroopLoad();
            switch (_data.tileData.TileType)
            {
                case TileType.Resource1:
                    load /= ConfigManager.inst.DB_GameConfig.GetData("food_load").ValueInt;
                    break;
                case TileType.Resource2:
                    load /= ConfigManager.inst.DB_GameConfig.GetData("wood_load").ValueInt;
                    break;
                case TileType.Resource3:
                    load /= ConfigManager.inst.DB_GameConfig.GetData("ore_load").ValueInt;
                    break;
                case TileType.Resource4:
                    load /= ConfigManager.inst.DB_GameConfig.GetData("silver_load").ValueInt;
                    break;
                case TileType.PitMine:
                    load /= ConfigManager.inst.DB_GameConfig.GetData("abyss_load").ValueInt;
                    break;
            }
            load = Mathf.Min(load, _data.tileData.Value);
            int leftTime = _data.marchData.endTime - NetServerTime.inst.ServerTimestamp;
            // Elapsed time is a float, so the fraction is not truncated before scaling. For
            // example, 900 s of a 3600 s march with load 2500 gives (int)(0.25 * 2500) = 625.
            float timeCostByNow = NetServerTime.inst.ServerTimestamp - _data.marchData.startTime;
            int gatheredCount = (int)(timeCostByNow / _data.marchData.timeDuration.duration * load);

            panel.gatherdCount.text = Utils.FormatThousands(gatheredCount.ToString());
            float baseGatherRate = GetBaseGatherRate();

            // The rate per second defaults to load spread over the march duration. A "gather_rate"
            // entry in the battle log replaces it, and the result is never allowed below the
            // configured base rate.
            float gatherSpeed = _data.marchData.timeDuration.oneOverTimeDuration * load;
            if (null != _data.marchData.battleLog && _data.marchData.battleLog.ContainsKey("gather_rate"))
            {
                gatherSpeed = float.Parse(_data.marchData.battleLog["gather_rate"].ToString());
            }

            if ((gatherSpeed == 0) || (gatherSpeed < baseGatherRate))
            {
                gatherSpeed = baseGatherRate;
            }
            // Rates are per second and shown per hour. For example, a base of 0.5 and a speed of
            // 0.75 show 1800/h, and the bonus (0.25 * 3600 + 0.5) truncates to 900, the +0.5
            // rounding it to the nearest whole number.
            panel.gatherSpeed.text = string.Format("{0}/h", Utils.FormatThousands((baseGatherRate * 3600).ToString()));
            panel.gatherSpeedBounes.text = string.Format("+ {0}/h", Utils.FormatThousands(((int)((gatherSpeed - baseGatherRate) * 3600 + 0.5f)).ToString()));
            panel.troopCount.text = _data.marchData.troopsInfo.totalCount.ToString();
            panel.getherTime.text = Utils.FormatTime(_data.marchData.endTime - NetServerTime.inst.ServerTimestamp, false, false);
            // The march detail popup is reopened with this march id on every refresh.
            panel.marchDetail.Open(new MarchDetailPopUp.Parameter()
            {
                marchId = _data.marchData.marchId
            });
            //pit not add speed bounus
            if (_data.tileData.TileType == TileType.PitMine)
            {
                // Pit mines hide both the bonus rate and the boost button; other tile types show
                // them again, since a refresh can follow any tile.
                panel.gatherSpeedBounes.gameObject.SetActive(false);
                panel.buttonAddBounes.SetActive(false);
            }
            else
            {
                panel.gatherSpeedBounes.gameObject.SetActive(true);
                panel.buttonAddBounes.SetActive(true);
            }
        }
    }

    public void OnSecond(int serverTime)
    {
        FreshPanel();
    }

    /// <summary>
    /// Builds a statistics template id from the tile type and level, so a Resource2 tile at level 3
    /// looks up "lumber_camp_kingdom_3". Pit mines take their rate from the abyss config by
    /// resource id instead. Unknown types fall back to the level 1 farm entry. A missing entry
    /// returns 0, which turns off the base-rate floor in FreshPanel.
    /// </summary>
    float GetBaseGatherRate()
    {
        string templateId;
        switch (_data.tileData.TileType)
        {
            case TileType.Resource1:
                templateId = "farm_kingdom_" + _data.tileData.Level;
                break;
            case TileType.Resource2:
                templateId = "lumber_camp_kingdom_" + _data.tileData.Level;
                break;
            case TileType.Resource3:
                templateId = "mine_kingdom_" + _data.tileData.Level;
                break;
            case TileType.Resource4:
                templateId = "estate_kingdom_" + _data.tileData.Level;
                break;
            case TileType.PitMine:
                AbyssMineInfo abyssInfo = ConfigManager.inst.DB_AbyssMine.GetData(_data.tileData.ResourceId);
                if(abyssInfo != null)
                {
                    return abyssInfo.pickingRate;
                }
                else
                {
                    D.error(string.Format("can not find template for abyss: {0}", _data.tileData.ResourceId));
                    return 0f;
                }
            default:
                templateId = "farm_kingdom_1";
                break;
        }

        Tile_StatisticsInfo data = ConfigManager.inst.DB_Tile_Statistics.GetData(templateId);
        if (null != data)
        {
            return data.Gathering_Rate;
        }

        return 0;
    }

    /// <summary>
    /// Icon per resource tile type; any other type shows the food icon.
    /// </summary>
    string GetSpriteNameByTileType(TileType type)
    {
        switch (type)
        {
            case TileType.Resource1:
                return "food_icon";
            case TileType.Resource2:
                return "wood_icon";
            case TileType.Resource3:
                return "ore_icon";
            case TileType.Resource4:
                return "sliver_icon";
            case TileType.PitMine:
                return "dragon_fossil_icon";
            default:
                return "food_icon";
        }
    }

    public void OnBoostButtonClick()
    {
        
        // Opens the boost item list filtered to the general category and the gather speed subtype.
        BoostsItemsDlg.BoostListDialogParameter param = new BoostsItemsDlg.BoostListDialogParameter();
        param.Type = BoostCategory.general;
        param.SubType = BoostType.gatherspeed;
        UIManager.inst.OpenDlg("Boost/Boosts_Items", param);
    }

    public void OnBackButtonClick()
    {
        // Back returns to the previous dialog, while the close button below closes this one.
        UIManager.inst.BackToPreDlg();
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.CloseDlg();
    }

    /// <summary>
    /// Rebinds the panel fields by child path under this transform. A path that does not exist
    /// makes Find return null, and reading gameObject from it throws. The two no-march textures are
    /// not bound here and must be assigned in the inspector.
    /// </summary>
    public void Reset()
    {
        GameObject go = transform.Find("Container/Background/Title_Label").gameObject;
        panel.title = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer").gameObject;
        panel.MarchContainer = go.transform;

        go = transform.Find("Container/MarchContainer/Content/Dialog_Screen_Small_L/Dialog_Small_L/Title_Label").gameObject;
        panel.marchTitle = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/ResAmount/ResIcon").gameObject;
        panel.resourceIcon = go.GetComponent<UISprite>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/ResAmount/ResValue").gameObject;
        panel.resourceTotlaCount = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/Gathered/Value").gameObject;
        panel.gatherdCount = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/GatherSpeed/Value1").gameObject;
        panel.gatherSpeed = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/GatherSpeed/Value2").gameObject;
        panel.gatherSpeedBounes = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/TroopAmount/TroopValue").gameObject;
        panel.troopCount = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/GatherRemainingTime/Value").gameObject;
        panel.getherTime = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/MarchDetailPopUp").gameObject;
        panel.marchDetail = go.GetComponent<MarchDetailPopUp>();

        go = transform.Find("Container/NoMarchContainer").gameObject;
        panel.NoMarchContainer = go.transform;

        go = transform.Find("Container/NoMarchContainer/Occupy Farm/TitleName").gameObject;
        panel.noMarchSubTitle1 = go.GetComponent<UILabel>();

        go = transform.Find("Container/NoMarchContainer/Occupy Farm/text").gameObject;
        panel.noMarchDes1 = go.GetComponent<UILabel>();

        go = transform.Find("Container/NoMarchContainer/Grab Farm/TitleName").gameObject;
        panel.noMarchSubTitle2 = go.GetComponent<UILabel>();

        go = transform.Find("Container/NoMarchContainer/Grab Farm/text").gameObject;
        panel.noMarchDes2 = go.GetComponent<UILabel>();

        go = transform.Find("Container/MarchContainer/Content/TopInfo/GatherSpeed/Btn_Add_Green").gameObject;
        panel.buttonAddBounes = go;
    }
    #endregion
}
