/*
 * Sets a banner's level and name for encounter, festival visit NPC and GVE camp tiles, reading
 * config data only when the tile's type, resource id or level changes. Such a change sets
 * m_UpdateAnchor, and the next Update moves the circle beside the name and, for GVE camps, lowers
 * the whole banner.
 */
using UnityEngine;
using DB;
using I2.Loc;

public class PVPEncounterBanner : SpriteBanner
{
	public UISpriteMesh m_Circle;
	
	private TileType m_TileType = TileType.None;
	private long m_ResourceId = 0;
	private int m_Level = 0;
	private bool m_UpdateAnchor = false;

	public override void OnFinalize ()
	{
		base.OnFinalize ();
		
		// Clearing the cached keys makes the next UpdateUI reload data even when a reused banner
		// receives the same tile.
		m_TileType = TileType.None;
		m_ResourceId = 0;
		m_Level = 0;
		m_UpdateAnchor = false;
	}
	
	public override void UpdateUI(TileData tile)
	{
		base.UpdateUI (tile);
		if (m_TileType != tile.TileType || m_ResourceId != tile.ResourceId || m_Level != tile.Level) {
			m_TileType = tile.TileType;
			m_ResourceId = tile.ResourceId;
			m_Level = tile.Level;
			
			if (tile.TileType == TileType.Encounter) {
				WorldEncounterData war = ConfigManager.inst.DB_WorldEncount.GetData (tile.ResourceId);
				if (war != null) {
					this.Level = war.level;
					this.Name = ScriptLocalization.Get (war.Name, false); 
				} else {
					// Level and Name keep their previous values when the encounter config is
					// missing.
					D.error ("Bad world encounter data! " + tile.Location.ToString ());
				}
			} else if (tile.TileType == TileType.EventVisitNPC) {
				FestivalVisitInfo festivalVisit = ConfigManager.inst.DB_FestivalVisit.GetData (tile.ResourceId);
				if (festivalVisit != null) {
					this.Level = (1).ToString();
					this.Name = festivalVisit.LOC_Name;
				}
			} else if (tile.TileType == TileType.GveCamp) {
				this.Level = tile.Level.ToString ();
				this.Name = ScriptLocalization.Get ("gve_tile_name", true);
			}
			
			m_UpdateAnchor = true;
		}
	}
	
	void Update () {
		if (m_UpdateAnchor) {
			m_UpdateAnchor = false;
			
			if (m_NameRenderer) {
				var bounds = m_NameRenderer.bounds;
				//除了x，其他两个坐标数据不会根据物体自身的状态缩放、旋转等改变
				Vector3 center = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z); 
				//将transform的position转换成local的position
				center = m_NameLabel.transform.InverseTransformPoint(center); 
				// Moving the circle half its width left of the name's left edge puts it just
				// before the text.
				center.x = center.x - 0.5f * m_Circle.width;
				m_Circle.transform.localPosition = center;
			}
			
			if (m_TileType == TileType.GveCamp) {
				Vector3 pos = transform.localPosition;
				pos.y -= 80f;
				transform.localPosition = pos;
			}
		}
	}
}
