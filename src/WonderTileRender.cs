/*
 * Draws one kingdom's label on a world-map tile from a WonderData and passes clicks on as that
 * kingdom's id through onClicked, which WorldMap subscribes to. The icon is built through
 * BuilderFactory and released again in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class WonderTileRender : MonoBehaviour
{
    private const string prebuildingname = "Texture/WorldMap/worldmap_stronghold_";
    public UITexture wonderIcon;
    public UILabel wonderName;
    public UILabel kingName;
    public UISprite kingflag;
    public GameObject hotflag;
    public GameObject selfflag;
    public UILabel GroupName;

    public WonderData data;

    public Action<int> onClicked;

    public void seedData(WonderData data)
    {
        this.data = data;
        BuilderFactory.Instance.Build(wonderIcon, prebuildingname + data.wonderIcon,null,false,false,true, string.Empty);
        // Either way, the kingdom id follows a "#": the name "North" with kid 12 reads "North
        // #12".
        if (string.IsNullOrEmpty(data.wonderName))
            wonderName.text = string.Format("{0} #{1}", Utils.XLAT("id_kingdom"), data.kid);
        else
            wonderName.text = string.Format("{0} #{1}", data.wonderName, data.kid);

        kingName.text = string.Empty;
        if (data.kingName != null)
        {
            kingName.text = I2.Loc.ScriptLocalization.Get("id_king") + data.kingName;
        }

        if (!string.IsNullOrEmpty(data.GroupName))
        {
            GroupName.text = data.GroupName;
        }

        // Occupation replaces the king line with a red occupied-by message that fills in the
        // occupying kingdom's id.
        if (data.kingdomColonizedBy > 0)
        {
            var kingdom = new System.Collections.Generic.Dictionary<string, string>();
            kingdom.Add("0", data.kingdomColonizedBy.ToString());
            kingName.text = I2.Loc.ScriptLocalization.GetWithPara("kingdom_status_occupied_by", kingdom);
            kingName.color = Color.red;
        }

        kingflag.spriteName = data.FlagIconPath;
        hotflag.SetActive(data.ishot == 1);

        // Marks the tile of the kingdom that the player's city is in.
        selfflag.SetActive(PlayerData.inst.playerCityData.cityLocation.K == data.kid);

    }

    public void OnClicked()
    {
        if (onClicked != null)
            onClicked(data.kid);
    }

    public void OnDestroy()
    {
        BuilderFactory.Instance.Release(wonderIcon);
    }
}
