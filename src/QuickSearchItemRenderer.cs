/*
 * One row of the nearby-search popup. SetData stores the search result and tab index, then redraws
 * at once. On tab 0, a resource_type 9 entry shows its encounter config's monster image, level and
 * name. Any other combination shows a fixed camp texture with the result's level and a localized
 * tile name. In both cases the K, X and Y labels show the location. OnGotoClick closes popups,
 * moves the map to the result and highlights its tile; when the tile is not yet loaded, it waits
 * for OnEnterKingdomBlock.
 */
using UI;
using UnityEngine;

public class QuickSearchItemRenderer : MonoBehaviour {

	//檢視物件
	public GameObject m_MonsterIcon;
	public GameObject m_GveIcon;
	public UILabel m_ItemName;
	public UILabel m_K;
	public UILabel m_X;
	public UILabel m_Y;
	public Icon m_Icon0;
	public Icon m_Icon1;
	

    /// <summary>
    /// Kept so OnGotoClick and OnGotoLocationOver can read the location after SetData.
    /// </summary>
    private DB.QuickSearchResultDB m_SearchedItem;
	private int selectedTabIndex;
	
    // Here we are applying the software design pattern Wrapper or Adapter,
    // that is acting as a bridge between the view object and
    // the model object
    public void SetData(int selectedIndex, DB.QuickSearchResultDB results) 
    {
        m_SearchedItem = results;
        selectedTabIndex = selectedIndex;
        UpdateUI();
    }

    /// <summary>
    /// 每個 Item 包裹著的任務資訊
    /// </summary>
    public DB.QuickSearchResultDB SearchedItem
    {
        get { return m_SearchedItem; }
	}
    
	/// <summary>
    /// 更新 Popup UI
	/// </summary>
	public void UpdateUI()
	{
        if (m_SearchedItem != null)
		{
			// set searched data
			// 此為怪物
			if (selectedTabIndex == 0 && m_SearchedItem.resource_type == 9 )
			{
				WorldEncounterData data = ConfigManager.inst.DB_WorldEncount.GetData(m_SearchedItem.resource_id);
				// If the encounter config is absent, the icon, monster marker and name keep their
				// previous state.
				if (data != null)
				{
					IconData iconData = new IconData(data.MonsterImage);
					m_Icon0.FeedData(iconData);
			        m_MonsterIcon.SetActive(true);
                    m_ItemName.text = string.Format("Lv.{0} {1}", data.level, data.Name);
                }
			}
			else
			{
                IconData iconData = new IconData("Texture/Daily_reward/tiles_monstercamp2");

                m_Icon1.FeedData(iconData);
                m_GveIcon.SetActive(true);
                m_ItemName.text = string.Format("Lv.{0} {1}", m_SearchedItem.resource_level, I2.Loc.ScriptLocalization.Get("gve_tile_name", true));
            }

			m_K.text = m_SearchedItem.location.K.ToString();
			m_X.text = m_SearchedItem.location.X.ToString();
			m_Y.text = m_SearchedItem.location.Y.ToString();
		}
	}
	
    public void OnGotoClick()
    {
		UIManager.inst.CloseAllPopup();
        TileData tile = PVPMapData.MapData.GetReferenceAt(m_SearchedItem.location);

        // A block refresh is requested when the tile is not loaded or holds a different resource
        // id than the search result.
        if (tile == null || (tile != null && tile.ResourceId != m_SearchedItem.resource_id))
            Utils.RefreshBlock(m_SearchedItem.location);

        if (tile == null)
        {
            // The handler is attached before moving so it runs once the block arrives;
            // OnGotoLocationOver detaches it first, so it runs once per click.
            PVPMapData.MapData.OnEnterKingdomBlock += OnGotoLocationOver;
            PVPSystem.Instance.Map.GotoLocation(m_SearchedItem.location, false);
        }
        else
        {
            PVPSystem.Instance.Map.GotoLocation(m_SearchedItem.location, false);
            // The tile is already loaded, so the highlight is placed right away without waiting
            // for an event.
            OnGotoLocationOver();
        }
    }
    
    public void OnGotoLocationOver()
    {
        PVPMapData.MapData.OnEnterKingdomBlock -= OnGotoLocationOver;
        TileData tile = PVPMapData.MapData.GetReferenceAt(m_SearchedItem.location);
        Vector3 pos;
        Vector3 scale;
        if (m_SearchedItem.resource_type == 15) // 15 = gve ucid
        {
            // GVE tiles get a 2x highlight shifted down by half a tile height; both cases move the
            // highlight 150 lower on z than the tile.
            pos = new Vector3(tile.Position.x, tile.Position.y - PVPMapData.MapData.PixelsPerTile.y / 2, tile.Position.z - 150);
            scale = new Vector3(2f, 2f, 1f);
        }
        else
        {
            pos = new Vector3(tile.Position.x, tile.Position.y, tile.Position.z - 150);
            scale = Vector3.one;
        }
        PVPSystem.Instance.Map.ShowHighlight(pos, scale);
    }    
}
