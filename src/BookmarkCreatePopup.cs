/*
 * Shows a popup that turns a map tile into a new bookmark. OnShow keeps the tile's parameter and
 * location, resets the chosen type and calls UpdateUI. UpdateUI fills the coordinate labels,
 * suggests a name with GetDefaultName and turns on the first type toggle. The toggles feed
 * m_SelectedIndex through OnToggleChanged. OnCreatePressed builds a DB.Bookmark from the input
 * text, that index and the stored location, sends it with the player's uid on the
 * "Player:addBookmark" port, and closes the popup.
 */
using System.Collections;
using UI;
using DB;

public class BookmarkCreatePopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public TileData tileData;
    }

    public UILabel m_K;
    public UILabel m_X;
    public UILabel m_Y;
    public UIToggle[] m_Toggles;
    public UIInput m_Input;

    /// <summary>
    /// Set by OnShow from the caller's parameter; GetDefaultName's final fallback reads the tile
    /// from here, not from its argument.
    /// </summary>
    private Parameter m_Parameter;
    private Coordinate m_Location;

    /// <summary>
    /// -1 means no toggle was seen as on; GetBookmarkType maps it to type 0.
    /// </summary>
    private int m_SelectedIndex = -1;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_Parameter = orgParam as Parameter;
        m_Location = m_Parameter.tileData.Location;
        // Reset on every show, so a type picked in an earlier opening does not carry over.
        m_SelectedIndex = -1;

        UpdateUI();
    }

    public void UpdateUI()
    {
        m_K.text = m_Location.K.ToString();
        m_X.text = m_Location.X.ToString();
        m_Y.text = m_Location.Y.ToString();

        m_Input.value = GetDefaultName (m_Parameter.tileData);
        // The first toggle is the default type, index 0.
        m_Toggles[0].Set(true);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnToggleChanged()
    {
        m_SelectedIndex = GetSelectedIndex();
    }

    public void OnCreatePressed()
    {
        var data = new DB.Bookmark();
        data.markName = m_Input.value;
        // Type comes from the last toggle index stored by OnToggleChanged, not from reading the
        // toggles now.
        data.type = GetBookmarkType();
        data.coordinate = m_Location;

        Hashtable hash = data.Encode();
        // The server request carries the encoded bookmark plus the player's uid.
        hash.Add("uid", PlayerData.inst.uid);

        // The callback shows the success toast without reading ret or response.
        MessageHub.inst.GetPortByAction("Player:addBookmark").SendRequest(hash, (bool ret, object response) =>
        {
            ToastManager.Instance.AddBasicToast("toast_bookmark_success");
        },true);

        // The popup closes right after sending and does not wait for the reply.
        OnClosePressed();
    }

    /// <summary>
    /// Returns the index of the first toggle that is on, scanning in array order; -1 when none is
    /// on.
    /// </summary>
    private int GetSelectedIndex()
    {
        for (int i = 0; i < m_Toggles.Length; i++)
        {
            if (m_Toggles[i].value)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Picks a suggested name per tile type: fixed localized keys for resources and special tiles,
    /// the owner's name for cities and camps, and "[acronym]" plus the custom or configured name
    /// for alliance buildings. Cases that break out, or types not listed, use the tileset prefab
    /// name plus "_name" as a localization key.
    /// </summary>
    private string GetDefaultName(TileData tileData)
    {
        var userData = tileData.UserData;
        var allianceData = DBManager.inst.DB_Alliance.Get (tileData.AllianceID);
        switch (tileData.TileType) {
        case TileType.Resource1:
            return Utils.XLAT("tiles_farm_l1_01_name");
        case TileType.Resource2:
            return Utils.XLAT("tiles_lumber_l1_01_name");
        case TileType.Resource3:
            return Utils.XLAT("tiles_mine_l1_01_name");
        case TileType.Resource4:
            return Utils.XLAT("tiles_house_l1_01_name");      
        case TileType.PitMine:
            return Utils.XLAT ("event_fire_kingdom_dragon_nest_name");
        case TileType.City:
            return userData.userName_Alliance_Name;
        case TileType.GveCamp:
            return Utils.XLAT ("gve_tile_name");
        case TileType.Camp:
            return userData.userName_Alliance_Name + " " + Utils.XLAT ("PVE_PLAYERCAMP_NAME");
        case TileType.AllianceFortress:
            var fortressData = tileData.FortressData;
            if (fortressData != null)
            {
                var staticInfo = ConfigManager.inst.DB_AllianceBuildings.Get (fortressData.ConfigId);
                // The custom name wins when it is non-empty; otherwise the building config's
                // LocalName is used. For example, an alliance with acronym ABC and an unnamed
                // fortress gives "[ABC]" followed by the config name.
                return "[" + allianceData.allianceAcronym + "]" + (!string.IsNullOrEmpty (fortressData.Name) ? fortressData.Name : staticInfo.LocalName);
            }
            // A fortress tile with no fortress data falls through to the tileset name below.
            break;
        case TileType.AllianceWarehouse:
            var wareHouseData = tileData.WareHouseData;
            if (wareHouseData != null)
            {
                var staticInfo = ConfigManager.inst.DB_AllianceBuildings.Get (wareHouseData.ConfigId);
                return "[" + allianceData.allianceAcronym + "]" + (!string.IsNullOrEmpty (wareHouseData.Name) ? wareHouseData.Name : staticInfo.LocalName);
            }
            break;
        case TileType.AllianceSuperMine:
            var superMine = tileData.SuperMineData;
            if (superMine != null)
            {
                var staticInfo = ConfigManager.inst.DB_AllianceBuildings.Get (superMine.ConfigId);
                return "[" + allianceData.allianceAcronym + "]" + (!string.IsNullOrEmpty (superMine.Name) ? superMine.Name : staticInfo.LocalName);
            }
            break;
        case TileType.AllianceHospital:
            var hospitalData = tileData.HospitalData;
            if (hospitalData != null)
            {
                var staticInfo = ConfigManager.inst.DB_AllianceBuildings.Get (hospitalData.ConfigId);
                return "[" + allianceData.allianceAcronym + "]" + (!string.IsNullOrEmpty (hospitalData.Name) ? hospitalData.Name : staticInfo.LocalName);
            }
            break;
        case TileType.AlliancePortal:
            var portalData = tileData.PortalData;
            if (portalData != null)
            {
                var staticInfo = ConfigManager.inst.DB_AllianceBuildings.Get (portalData.ConfigId);
                return "[" + allianceData.allianceAcronym + "]" + (!string.IsNullOrEmpty (portalData.Name) ? portalData.Name : staticInfo.LocalName);
            }
            break;
        case TileType.AllianceTemple:
            var templeData = tileData.TempleData;
            if (templeData != null)
            {
                var staticInfo = ConfigManager.inst.DB_AllianceBuildings.Get (templeData.ConfigId);
                return "[" + allianceData.allianceAcronym + "]" + (!string.IsNullOrEmpty (templeData.Name) ? templeData.Name : staticInfo.LocalName);
            }
            break;
        case TileType.WonderTower:
            var wonderTowerData = tileData.WonderTowerData;
            // A wonder tower is only named from its own data; a missing or empty name uses the
            // tileset fallback.
            if (wonderTowerData != null && !string.IsNullOrEmpty (wonderTowerData.Name))
            {
                return wonderTowerData.Name;
            }
            break;
        case TileType.Wonder:
            return Utils.XLAT ("throne_wonder_name");
        }
        // Fallback for every case that did not return: the tile's prefab name from the PVP tileset
        // gets the "_name" suffix and is localized.
        return  Utils.XLAT(PVPMapData.MapData.Tileset[m_Parameter.tileData.TileID].PrefabName + "_name");
    }

    /// <summary>
    /// Maps toggle index 0–2 to the bookmark type with the same number; any other index, including
    /// -1, gives type 0.
    /// </summary>
    private int GetBookmarkType()
    {
        switch (m_SelectedIndex)
        {
            case 0: return 0;
            case 1: return 1;
            case 2: return 2;
        }
        return 0;
    }

    /// <summary>
    /// Maps a bookmark type 0–2 to the same toggle index; unknown types map to index 0.
    /// </summary>
    private int GetIndex(int type)
    {
        switch (type)
        {
            case 0: return 0;
            case 1: return 1;
            case 2: return 2;
        }
        return 0;
    }
}
