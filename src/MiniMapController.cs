/*
 * Draws one kingdom tile of the mini map and the markers placed on it. MiniMapSystem takes a
 * pooled copy and calls Reset to place it on the kingdom grid. For the center tile it then calls
 * Activate and UpdateArrow, and Activate runs UpdateWorld, which plots the player's city, alliance
 * members and the main fortress through PlotFlag. Marker clones are kept in m_LandMarkList and
 * destroyed by Deactivate, which Reset also calls, so a reused pooled copy starts with no markers.
 * Grid and tile coordinates become positions through ConvertKXYToWorldPoint, scaled by
 * MiniMapSystem.Inner.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using DB;

public class MiniMapController : MonoBehaviour
{
	public GameObject MyWorld;
	public GameObject TheirWorld;
	public GameObject OtherWorld;
	public GameObject Border;
	public GameObject Location;
	public GameObject ResourceControl;
	public GameObject AllianceControl;
	public GameObject ArrowControl;
	public TextMesh[] Resources;
	public GameObject ArrowRight;
	public GameObject ArrowLeft;
	public GameObject ArrowBottom;
	public GameObject ArrowTop;
	public TextMesh RightLabel;
	public TextMesh LeftLabel;
	public TextMesh BottomLabel;
	public TextMesh TopLabel;
	public UISpriteMesh RightSprite;
	public UISpriteMesh LeftSprite;
	public UISpriteMesh BottomSprite;
	public UISpriteMesh TopSprite;

	/// <summary>
	/// Holds the marker clones created by PlotFlag; this controller owns them until Deactivate
	/// destroys them.
	/// </summary>
	List<GameObject> m_LandMarkList = new List<GameObject>();
	Vector2 m_Origin;
	int m_KingdomX;
	int m_KingdomY;
	/// <summary>
	/// Null when no active kingdom sits at these grid coordinates; PlotFlag compares each marker's
	/// kingdom against its WorldID.
	/// </summary>
	ActiveKingdom m_ActiveKingdom;

	void Start()
	{
		// Each label gets the localized level format with its 1-based index, so Resources[0] shows
		// level 1.
		for( int k = 0; k < Resources.Length; ++k )
		{
			Resources[k].text = string.Format(Utils.XLAT("kingdom_map_resource_lv"), k + 1);
		}
	}

	public void Reset( int kingdomX, int kingdomY )
	{
		m_KingdomX = kingdomX;
		m_KingdomY = kingdomY;
		m_ActiveKingdom = PVPMapData.MapData.FindKingdomByLocation( kingdomX, kingdomY );

		// Each grid step is one MiniMapSystem.Inner span, so kingdom (2, -1) gets origin (800,
		// -400).
		m_Origin = new Vector2( MiniMapSystem.Inner.x * kingdomX, MiniMapSystem.Inner.y * kingdomY );
		transform.localPosition = new Vector3( m_Origin.x, m_Origin.y, 0 );

		// Pooled copies come back with old markers and panels, so Reset returns the tile to its
		// default look.
		Deactivate();
	}

	public Vector2 Origin
	{
		get { return m_Origin; }
	}

	/// <summary>
	/// Restores the default look with only OtherWorld shown, then removes every marker clone.
	/// </summary>
	public void Deactivate()
	{
		MyWorld.SetActive( false );
		TheirWorld.SetActive( false );
		OtherWorld.SetActive( true );
		Border.SetActive( false );
		Location.SetActive( false );
		ResourceControl.SetActive( false );
		AllianceControl.SetActive( false );
		ArrowControl.SetActive( false );

		for( int k = 0; k < m_LandMarkList.Count; ++k )
		{
			GameObject go = m_LandMarkList[k];
			// Unparenting takes the clone out of this hierarchy at once, because Destroy only
			// takes effect at the end of the frame.
			go.transform.parent = null;

			Destroy( go );
		}

		m_LandMarkList.Clear();
	}

	/// <summary>
	/// Switches to the own-kingdom look only when the given kingdom sits on this controller's grid
	/// coordinates. A null or non-matching kingdom leaves the tile unchanged.
	/// </summary>
	public void MarkMyKingdom( ActiveKingdom myKingdom )
	{
		if( myKingdom != null )
		{
			if( myKingdom.KingdomX == m_KingdomX && myKingdom.KingdomY == m_KingdomY )
			{
				MyWorld.SetActive( true );
				OtherWorld.SetActive( false );
				TheirWorld.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Shows this tile as the focused kingdom, choosing MyWorld or TheirWorld by isMine, then plots
	/// its markers through UpdateWorld.
	/// </summary>
	public void Activate( bool isMine, bool showLocation )
	{
		MyWorld.SetActive( isMine );
		TheirWorld.SetActive( !isMine );
		OtherWorld.SetActive( false );
		Border.SetActive( true );
		Location.SetActive( showLocation );

		UpdateWorld();
	}

	/// <summary>
	/// An arrow is shown only when a neighbour exists and wonder data for its WorldID is found.
	/// Without the data, the arrow is hidden again and an error is logged.
	/// </summary>
	public void UpdateArrow( ActiveKingdom left, ActiveKingdom right, ActiveKingdom bottom, ActiveKingdom top )
	{
		ArrowControl.SetActive( true );
		ArrowLeft.SetActive( left != null );
		ArrowRight.SetActive( right != null );
		ArrowBottom.SetActive( bottom != null );
		ArrowTop.SetActive( top != null );

		if(left != null)
		{
			DB.WonderData wonderData = DB.DBManager.inst.DB_Wonder.Get(left.WorldID);

			if(wonderData != null)
			{
				LeftLabel.text = wonderData.LabelName;
				LeftSprite.spriteName = wonderData.FlagIconPath;
			}
			else
			{
				ArrowLeft.SetActive(false);
				D.error("[MiniMapController]UpdateArrow: Lack of server wonder data. Left - world_id = " + left.WorldID);
			}
		}

		if(right != null)
		{
			DB.WonderData wonderData = DB.DBManager.inst.DB_Wonder.Get(right.WorldID);
				
			if(wonderData != null)
			{
				RightLabel.text = wonderData.LabelName;
				RightSprite.spriteName = wonderData.FlagIconPath;
			}
			else
			{
				ArrowRight.SetActive(false);
				D.error("[MiniMapController]UpdateArrow: Lack of server wonder data. Right - world_id = " + right.WorldID);
			}
		}

		if(bottom != null)
		{
			DB.WonderData wonderData = DB.DBManager.inst.DB_Wonder.Get(bottom.WorldID);
				
			if(wonderData != null)
			{
				BottomLabel.text = wonderData.LabelName;
				BottomSprite.spriteName = wonderData.FlagIconPath;
			}
			else
			{
				ArrowBottom.SetActive(false);
				D.error("[MiniMapController]UpdateArrow: Lack of server wonder data. Botton - world_id = " + bottom.WorldID);
			}
		}

		if(top != null)
		{
			DB.WonderData wonderData = DB.DBManager.inst.DB_Wonder.Get(top.WorldID);
				
			if(wonderData != null)
			{
				TopLabel.text = wonderData.LabelName;
				TopSprite.spriteName = wonderData.FlagIconPath;
			}
			else
			{
				ArrowTop.SetActive(false);
				D.error("[MiniMapController]UpdateArrow: Lack of server wonder data. Top - world_id = " + top.WorldID);
			}
		}
	}

	public void OnResourceVisiblityChanged( bool visible )
	{
		ResourceControl.SetActive( visible );
	}

	public void OnAllianceVisiblityChanged( bool visible )
	{
		AllianceControl.SetActive( visible );
	}

    public void MoveLocation(Coordinate location)
    {
        MoveGameObject(location, Location);
    }
	
	/// <summary>
	/// The four On* handlers step one grid cell from this tile, with right as X+1 and top as Y+1 to
	/// match Load9Slices. Each hands the kingdom found there to MiniMapSystem.SwitchKingdom.
	/// </summary>
	public void OnRight()
	{
        int X = m_KingdomX + 1;
        int Y = m_KingdomY;
        ActiveKingdom targetKingdom = PVPMapData.MapData.FindKingdomByLocation(X, Y);

        MiniMapSystem.Instance.SwitchKingdom(targetKingdom);
	}
	
	public void OnLeft()
	{
        int X = m_KingdomX - 1;
        int Y = m_KingdomY;
        ActiveKingdom targetKingdom = PVPMapData.MapData.FindKingdomByLocation(X, Y);

        MiniMapSystem.Instance.SwitchKingdom(targetKingdom);
	}

	public void OnTop()
	{
        int X = m_KingdomX;
        int Y = m_KingdomY + 1;
        ActiveKingdom targetKingdom = PVPMapData.MapData.FindKingdomByLocation(X, Y);

        MiniMapSystem.Instance.SwitchKingdom(targetKingdom);
	}

	public void OnBottom()
	{
        int X = m_KingdomX;
        int Y = m_KingdomY - 1;
        ActiveKingdom targetKingdom = PVPMapData.MapData.FindKingdomByLocation(X, Y);

        MiniMapSystem.Instance.SwitchKingdom(targetKingdom);
	}

	/// <summary>
	/// The location marker follows the map's current coordinate. The flags come from the player's
	/// city, each alliance member other than the player, and the main fortress, and PlotFlag drops
	/// any that lie outside this kingdom.
	/// </summary>
	void UpdateWorld()
	{
		MoveLocation( PVPSystem.Instance.Map.CurrentKXY );

		Coordinate location = PlayerData.inst.playerCityData.cityLocation;
		PlotFlag(location, MiniMapFlag.Yourself);

		DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get( PlayerData.inst.allianceId );
		if( allianceData != null )
		{
			foreach( DB.AllianceMemberData member in allianceData.members.datas.Values )
			{
				if( member.uid != PlayerData.inst.uid )
				{
					DB.CityData city = DB.DBManager.inst.DB_City.GetByUid( member.uid );
					// Members holding the R4 or R5 title get the Leader flag; every other title
					// gets the Member flag.
					switch( member.title )
					{
					case (int)AllianceManager.Title.R4:
					case (int)AllianceManager.Title.R5:
						PlotFlag( city.cityLocation, MiniMapFlag.Leader );
						break;
					default:
						PlotFlag( city.cityLocation, MiniMapFlag.Member );
						break;
					}
				}
			}
		}

		AllianceFortressData fortressData = DB.DBManager.inst.DB_AllianceFortress.GetMyMainFortress();
		if( fortressData != null )
		{
            PlotFlag(fortressData.Location, MiniMapFlag.Fortress);
		}
	}

    /// <summary>
    /// Only coordinates whose K matches this kingdom's WorldID get a marker, so the same inputs can
    /// be plotted on any tile.
    /// </summary>
    void PlotFlag(Coordinate location, MiniMapFlag flag)
    {
        if (location.K != m_ActiveKingdom.WorldID)
            return;

        GameObject go = null;

        if (flag == MiniMapFlag.Leader)
        {
            go = GameObject.Instantiate(MiniMapSystem.Instance.Leader.gameObject) as GameObject;
        }
        else if (flag == MiniMapFlag.Member)
        {
            go = GameObject.Instantiate(MiniMapSystem.Instance.Member.gameObject) as GameObject;
        }
        else if (flag == MiniMapFlag.Yourself)
        {
            go = GameObject.Instantiate(MiniMapSystem.Instance.Yourself.gameObject) as GameObject;
        }
        else if (flag == MiniMapFlag.Fortress)
        {
            go = GameObject.Instantiate(MiniMapSystem.Instance.Fortress.gameObject) as GameObject;
        }

        if (go)
        {
            // A clone keeps the template's active state, so it is switched on explicitly.
            go.SetActive(true);

            // The player's own flag hangs on the controller itself and stays visible. Other flags
            // hang under AllianceControl and are hidden along with the alliance toggle.
            if (flag == MiniMapFlag.Yourself)
            {
                go.transform.parent = gameObject.transform;
            }
            else
            {
                go.transform.parent = AllianceControl.gameObject.transform;
            }

            // Tracked so that Deactivate destroys it; the stored X and Y keep the tile coordinates
            // on the marker.
            m_LandMarkList.Add(go);
            MiniMapLandMark landMark = go.GetComponent<MiniMapLandMark>();
            landMark.X = location.X;
            landMark.Y = location.Y;

            MoveGameObject(location, go);
        }
    }

	/// <summary>
	/// Places the object in world space and resets its rotation and scale after it has been
	/// parented.
	/// </summary>
	void MoveGameObject( Coordinate location, GameObject go )
	{
		Vector2 worldPoint = ConvertXYToWorldPoint( location.X, location.Y );
		go.transform.position = worldPoint;
		go.transform.rotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
	}

	public Vector2 ConvertXYToWorldPoint( int tileX, int tileY )
	{
		return ConvertKXYToWorldPoint(m_KingdomX, m_KingdomY, tileX, tileY);
	}

	/// <summary>
	/// Tile coordinates become a fraction of a kingdom added to the grid position, with tile Y
	/// counted downward, and the result is scaled by Inner. For kingdom (2, 1), a tile halfway
	/// along X at tile Y 0 gives x = 2.5 * 400 = 1000 and y = 1 * 400 = 400. Tile Y equal to the
	/// full TilesPerKingdom.y reaches y = 0.
	/// </summary>
	public static Vector2 ConvertKXYToWorldPoint( int kingdomX, int kingdomY, int tileX, int tileY )
	{
		float x = kingdomX + (float)tileX / PVPMapData.MapData.TilesPerKingdom.x;
		float y = kingdomY - (float)tileY / PVPMapData.MapData.TilesPerKingdom.y;

		x *= MiniMapSystem.Inner.x;
		y *= MiniMapSystem.Inner.y;

		return new Vector2( x, y );
	}
}
