/*
 * Drives the scrolling PVP tile map. It hooks a TileCamera's zoom, tap and drag callbacks and
 * several DB change events to a DynamicMapData, and each frame it moves the map data's center to
 * the screen center, refreshes the clipped viewport and culls tiles. Taps are routed by the
 * current PVPMapMode. In Normal mode a tap either fires a UI or actor trigger or opens a circle
 * menu whose buttons depend on the tile type. Teleport, Turret and the spell modes instead build a
 * highlight or dialog prefab, which takes drags and taps until it is cancelled or confirmed back
 * to Normal. Every mode change goes through SetPVPMapMode, which tears down the old mode's objects
 * before building the new ones. Setup must be called before Update does any work, and Shutdown
 * undoes the camera and listener hooks that Setup made; the static PendingGotoRequest, ShowCircle
 * and CircleLocation let other code queue a camera jump or a circle menu that Update carries out
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

/// <summary>
/// Lives on the map root; its transform is scaled by the engine's tileMapScale in SetupCamera, and
/// all tile, highlight and circle objects created here are parented under it, so their local
/// positions are map pixel positions.
/// </summary>
public class PVPMap : MonoBehaviour
{
	/// <summary>
	/// Margin in tiles added on every side, both to the camera boundary in SetupCamera and to the
	/// clip viewport in ExpandViewport. With PixelsPerTile.x = 50 it pads 2 * 50 = 100 pixels on
	/// the left and on the right.
	/// </summary>
	private const int HOW_MUCH_TO_EXPAND_TO_ONE_SIDE = 2;

	[Tooltip ("All possible tile prefabs goes here for reference")]
	public Transform Resources;
	/// <summary>
	/// Passed to the teleport highlight as the set of city objects when teleport mode starts (read
	/// back through PVPSystem.Instance.Map).
	/// </summary>
	public Transform Cities;
	public Transform Monsters;
	public Transform Wonders;
	public Transform Terrains;
	public Transform Water;
	public Transform Fortress;
	public Transform Bannar;
	/// <summary>
	/// Set true to make the next Update recompute the center, viewport and current coordinate even
	/// if the screen center has not moved past the tolerance; Update clears it right after use.
	/// </summary>
	public bool ForceUpdate;
	/// <summary>
	/// Last clip viewport in map-local pixels, as built by GetClipViewport. Note its height is
	/// negative, because the y edges are flipped during conversion.
	/// </summary>
	public Rect Viewport;

	/// <summary>
	/// Taken from UIManager in SetupCamera; while it is null, Update returns at once and
	/// GotoLocation does not move the camera.
	/// </summary>
	private TileCamera m_TileCamera;
	/// <summary>
	/// The z = 0 plane (normal pointing back through the origin). Screen and viewport rays are
	/// intersected with it to turn touch points into world positions on the map.
	/// </summary>
	private Plane m_XYPlane = new Plane (Vector3.back, Vector3.zero);
	/// <summary>
	/// Created lazily by the first ShowHighlight call and then reused. HideHighlight only
	/// deactivates it, so it is never recreated once made.
	/// </summary>
	private GameObject m_Highlight;
	/// <summary>
	/// Empty anchor object that the circle menu is opened on. It is created once and moved onto the
	/// highlight's position each time a circle is shown.
	/// </summary>
	private GameObject m_CircleNode;
	/// <summary>
	/// Tile most recently chosen by ShowCircleAt. OnTrade, OnGveAttack and OnTakeBackFortress act
	/// on it, so they rely on a circle having been opened first.
	/// </summary>
	private TileData m_SelectedTile;
	/// <summary>
	/// Map pixel position of the screen center at the last center update. Update measures movement
	/// against it, and OnEnterKingdomBlock converts it to find the block the view is in.
	/// </summary>
	private Vector3 m_LastTarget = Vector3.zero;
	/// <summary>
	/// Coordinate of the screen center after the last center update; teleport and turret modes
	/// overwrite it with their target before moving the camera.
	/// </summary>
	private Coordinate m_CurrentKXY;
	private DynamicMapData m_MapData;

	/// <summary>
	/// One-shot request read by Update. When it is set and both the PVP system and the map data are
	/// ready, Update clears it and opens the circle at CircleLocation.
	/// </summary>
	public static bool ShowCircle;
	public static Coordinate CircleLocation;


	/// <summary>
	/// Starts at the enum's default value and is changed only by SetPVPMapMode; OnTap and OnDrag
	/// branch on it.
	/// </summary>
	private PVPMapMode m_PVPMapMode;
	/// <summary>
	/// These mode objects are instantiated when their mode is entered and destroyed when it is
	/// left, so each one is only meaningful while its mode is current.
	/// </summary>
	private TeleportHighlight m_TeleportHighlight;
	private AllianceTurretHighlight m_AllianceTurrentHighlight;
	private SingleCastSpellDialog m_SingleCastSpellDialog;
	private SingleCastSpellSelection m_SingleCastSpellSelection;
	private SpellRangeHighlight m_SpellRangeHighlight;
	/// <summary>
	/// Tile whose CurrentSpellAbleState was last set by a spell tap. It is put back to
	/// SpellAbleNone before another tile is picked and when single-spell mode is left, so at most
	/// one tile shows a spell state.
	/// </summary>
	protected TileData m_PreviousSpellTileData;

	/// <summary>
	/// Camera position saved by FocusTile and restored by BackToOriStats. isreord is true between
	/// the two calls and blocks a second FocusTile from overwriting the saved position.
	/// </summary>
	private class CameraPara
	{
		public Vector3 cwpos;
		public float zoom;
		public bool isreord;
	}

	private CameraPara m_CameraPara = new CameraPara ();



	/// <summary>
	/// Stronghold prefab names ordered by the level suffix, lv1 through lv31, 31 entries in all.
	/// </summary>
	public static readonly string[] CityPrefabNames = {
		"tiles_stronghold_lv1",
		"tiles_stronghold_lv2",
		"tiles_stronghold_lv3",
		"tiles_stronghold_lv4",
		"tiles_stronghold_lv5",
		"tiles_stronghold_lv6",
		"tiles_stronghold_lv7",
		"tiles_stronghold_lv8",
		"tiles_stronghold_lv9",
		"tiles_stronghold_lv10",
		"tiles_stronghold_lv11",
		"tiles_stronghold_lv12",
		"tiles_stronghold_lv13",
		"tiles_stronghold_lv14",
		"tiles_stronghold_lv15",
		"tiles_stronghold_lv16",
		"tiles_stronghold_lv17",
		"tiles_stronghold_lv18",
		"tiles_stronghold_lv19",
		"tiles_stronghold_lv20",
		"tiles_stronghold_lv21",
		"tiles_stronghold_lv22",
		"tiles_stronghold_lv23",
		"tiles_stronghold_lv24",
		"tiles_stronghold_lv25",
		"tiles_stronghold_lv26",
		"tiles_stronghold_lv27",
		"tiles_stronghold_lv28",
		"tiles_stronghold_lv29",
		"tiles_stronghold_lv30",
		"tiles_stronghold_lv31"
	};

	/// <summary>
	/// Prefab name for each alliance building type number, 0 through 9. GetAllianceBuildingPrefab
	/// reads it directly, and GetAllianceBuildingPrefabByBuildingId reads it after resolving a
	/// building id to its type.
	/// </summary>
	private static Dictionary<int, string> AllAllianceBuildingPrefabNames = new Dictionary<int, string> (){
		{ 0, "tiles_alliance_fortress" },
		{ 1, "tiles_alliance_turret" },
		{ 2, "tiles_alliance_storehouse" },
		{ 3, "tiles_alliance_farm" },
		{ 4, "tiles_alliance_sawmil" },
		{ 5, "tiles_alliance_mine" },
		{ 6, "tiles_alliance_house" },
		{ 7, "tiles_alliance_portal" },
		{ 8, "tiles_alliance_hospital" },
		{ 9, "tiles_alliance_dragon_altar" }
	};

	/// <summary>
	/// Resolves a building config id to its static info and maps that info's type through
	/// GetAllianceBuildingPrefab. An id with no config entry throws instead of returning a name.
	/// </summary>
	public static string GetAllianceBuildingPrefabByBuildingId(int allianceBuildingId)
	{
		AllianceBuildingStaticInfo allianceBuildingData = ConfigManager.inst.DB_AllianceBuildings.Get (allianceBuildingId);
		if (allianceBuildingData != null) {
			return GetAllianceBuildingPrefab (allianceBuildingData.type);
		} else {
			throw new Exception (string.Format ("PVPMap::GetAllianceBuildingPrefabByBuildingId({0}) -> invalid allianceBuildingId", allianceBuildingId));
		}
	}

	/// <summary>
	/// Looks the type up in AllAllianceBuildingPrefabNames; for types 0 to 9 it returns the mapped
	/// name, for example type 7 gives the portal prefab.
	/// </summary>
	public static string GetAllianceBuildingPrefab(int allianceBuildingType)
	{
		string tempName = "tiles_alliance_fortress";
		PVPMap.AllAllianceBuildingPrefabNames.TryGetValue (allianceBuildingType, out tempName);
		return tempName;
	}

	public TileData SelectedTile
	{
		get {return m_SelectedTile;}
	}

	public Coordinate CurrentKXY
	{
		get {return m_CurrentKXY;}
		set {m_CurrentKXY = value;}
	}

	/// <summary>
	/// Queued camera jump. Update waits until the map data reports kingdom K active, then calls
	/// GotoLocation with it and zeroes K, X and Y. GotoLocation stores a request here when it
	/// switches game mode, so the jump is repeated after the new world has loaded.
	/// </summary>
	public static Coordinate PendingGotoRequest = new Coordinate ();

	/// <summary>
	/// SetPVPMapMode must run first, because it creates the m_SingleCastSpellDialog and
	/// m_SpellRangeHighlight that the next lines fill. The range highlight is centered on the
	/// current screen-center coordinate.
	/// </summary>
	public void EnterMultipleSpellMode(TempleSkillInfo skillInfo)
	{
		SetPVPMapMode (PVPMapMode.MultipleSpell);
		m_SingleCastSpellDialog.SetData (skillInfo);
		WorldCoordinate targetWorldCoordinate = m_MapData.ConvertTileKXYToWorldCoordinate (m_CurrentKXY);
		m_SpellRangeHighlight.Setup (targetWorldCoordinate, skillInfo);
	}

	/// <summary>
	/// Same as the overload above, except the range highlight starts at the given location instead
	/// of the current screen center.
	/// </summary>
	public void EnterMultipleSpellMode(TempleSkillInfo skillInfo, Coordinate location)
	{
		SetPVPMapMode (PVPMapMode.MultipleSpell);
		m_SingleCastSpellDialog.SetData (skillInfo);
		WorldCoordinate targetWorldCoordinate = m_MapData.ConvertTileKXYToWorldCoordinate (location);
		m_SpellRangeHighlight.Setup (targetWorldCoordinate, skillInfo);
	}

	/// <summary>
	/// Single-spell mode creates only the dialog. The target is picked later by tapping a tile in
	/// TapInSingleSpellMode, and camera dragging stays enabled.
	/// </summary>
	public void EnterSingleSpellMode(TempleSkillInfo skillInfo)
	{
		SetPVPMapMode (PVPMapMode.SingleSpell);
		m_SingleCastSpellDialog.SetData (skillInfo);
	}

	public void EnterSingleSpellMode(KingSkillInfo skillInfo)
	{
		SetPVPMapMode (PVPMapMode.SingleSpell);
		m_SingleCastSpellDialog.SetData (skillInfo);
	}

	/// <summary>
	/// Owner data is the alliance for PLACE_FORTRESS and the player's city for every other mode.
	/// CurrentKXY is set and the camera jumps (not smoothly) to the target before the highlight is
	/// placed there, so the highlight starts on screen under the camera.
	/// </summary>
	public void EnterTeleportMode(Coordinate target, TeleportMode teleportMode, int allianceBuildingID, bool keepTargetInCenter = false)
	{
		SetPVPMapMode (PVPMapMode.Teleport);

		object teleportOwnerData = null;
		switch (teleportMode) {
		case TeleportMode.PLACE_FORTRESS:
			teleportOwnerData = PlayerData.inst.allianceData;
			break;
		default:
			teleportOwnerData = PlayerData.inst.playerCityData;
			break;
		}

		// Set before GotoLocation, so code that reads CurrentKXY sees the target even before
		// Update recomputes the center.
		CurrentKXY = target;
		GotoLocation (target, false);
		WorldCoordinate targetWorldCoordinate = m_MapData.ConvertTileKXYToWorldCoordinate (target);

		m_TeleportHighlight.Setup (teleportMode, m_MapData, PVPSystem.Instance.Map.Cities, targetWorldCoordinate, allianceBuildingID, teleportOwnerData, keepTargetInCenter);
	}

	public void EnterNormalMode()
	{
		SetPVPMapMode (PVPMapMode.Normal);
	}

	/// <summary>
	/// Mirrors EnterTeleportMode for the alliance turret highlight: switch mode, record and jump to
	/// the target, then place the highlight at the target's world coordinate.
	/// </summary>
	public void EnterPlaceTurretMode(Coordinate target, int internalID, bool keepTargetInCenter)
	{
		SetPVPMapMode (PVPMapMode.Turret);

		CurrentKXY = target;
		GotoLocation (target, false);

		m_AllianceTurrentHighlight.Setup (m_MapData.ConvertTileKXYToWorldCoordinate (target), internalID, keepTargetInCenter);
	}

	/// <summary>
	/// Works in two phases. The first switch tears down whatever the old mode built and restores
	/// camera dragging, UI input and the HUD. The second switch builds the new mode's objects.
	/// Entering the mode already active still tears it down and rebuilds it. Normal has no case in
	/// either switch, so entering Normal only performs the teardown.
	/// </summary>
	private void SetPVPMapMode(PVPMapMode pvpMapMode)
	{
		switch (m_PVPMapMode) {
		case PVPMapMode.Teleport:
			if (m_TeleportHighlight.gameObject) {
				GameObject.Destroy (m_TeleportHighlight.gameObject);
			}

			// Teleport entry turned off camera dragging and 2D UI touch, so both are turned back
			// on here.
			m_TileCamera.EnableDragging = true;
			UIManager.inst.EnableUI2DTouchAndMouse ();

			break;
		case PVPMapMode.Turret:
			if (m_AllianceTurrentHighlight.gameObject) {
				GameObject.Destroy (m_AllianceTurrentHighlight.gameObject);
			}

			m_TileCamera.EnableDragging = true;
			UIManager.inst.EnableUI2DTouchAndMouse ();
			break;

		// The range highlight must clear its selected tiles before it is destroyed, so tiles it
		// marked do not keep their marking.
		case PVPMapMode.MultipleSpell:
			if (m_SingleCastSpellDialog) {
				GameObject.Destroy (m_SingleCastSpellDialog.gameObject);
				m_SingleCastSpellDialog = null;
			}

			if (m_SpellRangeHighlight) {
				m_SpellRangeHighlight.ClearSelectedTiles ();
				GameObject.Destroy (m_SpellRangeHighlight.gameObject);
				m_SpellRangeHighlight = null;
			}

			// Multi-spell entry did not disable 2D UI input, so only dragging and the HUD
			// target-select state are restored here.
			m_TileCamera.EnableDragging = true;

			if (UIManager.inst.publicHUD) {
				UIManager.inst.publicHUD.ExitSelectTargetMode ();
			}

			UIManager.inst.ShowTimerHud ();
			break;

		case PVPMapMode.SingleSpell:
			if (m_SingleCastSpellDialog) {
				GameObject.Destroy (m_SingleCastSpellDialog.gameObject);
				m_SingleCastSpellDialog = null;
			}

			if (m_SingleCastSpellSelection) {
				GameObject.Destroy (m_SingleCastSpellSelection.gameObject);
				m_SingleCastSpellSelection = null;
			}

			// Clears the spell-able marking left on the last tapped tile, so it does not stay
			// visible after single-spell mode ends.
			if (m_PreviousSpellTileData != null) {
				m_PreviousSpellTileData.CurrentSpellAbleState = TileData.SpellAbleState.SpellAbleNone;
				m_PreviousSpellTileData = null;
			}

			if (UIManager.inst.publicHUD) {
				UIManager.inst.publicHUD.ExitSelectTargetMode ();
			}

			UIManager.inst.ShowTimerHud ();
			break;
		}


		// Stored before the build switch so that callbacks fired while building already see the
		// new mode.
		m_PVPMapMode = pvpMapMode;
		switch (m_PVPMapMode) {
		case PVPMapMode.Teleport:
			// Loads the prefab and instantiates a copy, then parents it under the map so it moves
			// and scales with the tiles.
			GameObject teleportHighlight = AssetManager.Instance.HandyLoad ("Prefab/Kingdom/TELEPORT_HIGHLIGHT",typeof(GameObject)) as GameObject;
			teleportHighlight = GameObject.Instantiate (teleportHighlight) as GameObject;
			m_TeleportHighlight = teleportHighlight.GetComponent<TeleportHighlight> ();
			m_TeleportHighlight.InitCamera (m_TileCamera);
			m_TeleportHighlight.transform.parent = this.gameObject.transform;

			// With camera dragging off, OnDrag gestures move the highlight instead of the map.
			// StopDragging clears any drag state the fresh instance might carry.
			m_TileCamera.EnableDragging = false;

			m_TeleportHighlight.StopDragging ();

			// Confirm and cancel both just return to Normal mode, and that return runs the
			// teardown above.
			m_TeleportHighlight.OnCancel = OnCancelTeleport;
			m_TeleportHighlight.OnConfirm = OnConfirmTeleport;

			// 2D UI touch is disabled while the highlight is up and re-enabled in the Teleport
			// teardown.
			UIManager.inst.DisableUI2DTouchAndMouse ();

			HideHighlight ();
			break;
		
		case PVPMapMode.Turret:
			GameObject allianceTurrentHighlight = AssetManager.Instance.HandyLoad ("Prefab/Kingdom/ALLIANCE_TURRET",typeof(GameObject)) as GameObject;
			allianceTurrentHighlight = GameObject.Instantiate (allianceTurrentHighlight) as GameObject;
			m_AllianceTurrentHighlight = allianceTurrentHighlight.GetComponent<AllianceTurretHighlight> ();

			m_AllianceTurrentHighlight.InitCamera (m_TileCamera);
			m_AllianceTurrentHighlight.transform.parent = this.gameObject.transform;
			// Local scale is reset after parenting so the turret footprint matches tile size under
			// the scaled map root.
			m_AllianceTurrentHighlight.transform.localScale = Vector3.one;
			m_TileCamera.EnableDragging = false;
			m_AllianceTurrentHighlight.StopDragging ();

			m_AllianceTurrentHighlight.OnCancel = OnCancelTeleport;
			m_AllianceTurrentHighlight.OnConfirm = OnConfirmTeleport;

			UIManager.inst.DisableUI2DTouchAndMouse ();

			HideHighlight ();
			break;

		case PVPMapMode.MultipleSpell:
			GameObject spellHighlight = AssetManager.Instance.HandyLoad ("Prefab/Kingdom/SINGLE_CAST_SPELL",typeof(GameObject)) as GameObject;
			spellHighlight = GameObject.Instantiate (spellHighlight) as GameObject;
			m_SingleCastSpellDialog = spellHighlight.GetComponent<SingleCastSpellDialog> ();
			// The spell dialog is parented to the 2D UI camera, not the map, so it stays fixed on
			// screen while the map moves.
			m_SingleCastSpellDialog.transform.parent = UIManager.inst.ui2DCamera.transform;
			m_SingleCastSpellDialog.transform.localPosition = Vector3.zero;
			m_SingleCastSpellDialog.transform.localScale = Vector3.one;

			GameObject rangeHighlight = AssetManager.Instance.HandyLoad ("Prefab/Kingdom/SPELL_RANGE",typeof(GameObject)) as GameObject;
			rangeHighlight = GameObject.Instantiate (rangeHighlight) as GameObject;
			m_SpellRangeHighlight = rangeHighlight.GetComponent<SpellRangeHighlight> ();
			m_SpellRangeHighlight.InitCamera (m_TileCamera);
			m_SpellRangeHighlight.transform.parent = this.gameObject.transform;
			m_SpellRangeHighlight.transform.localScale = Vector3.one;
			m_TileCamera.EnableDragging = false;
			m_SpellRangeHighlight.StopDragging ();

			// The range highlight reuses the teleport handlers, which both simply return to Normal
			// mode.
			m_SpellRangeHighlight.OnCancel = OnCancelTeleport;
			m_SpellRangeHighlight.OnConfirm = OnConfirmTeleport;

			if (UIManager.inst.publicHUD) {
				UIManager.inst.publicHUD.EnterSelectTargetMode ();
			}

			UIManager.inst.HideTimerHud ();

			HideHighlight ();
			break;

		case PVPMapMode.SingleSpell:
			// Only the on-screen dialog is made here. The per-tile selection marker is created by
			// each tap in TapInTempleSkill or TapInKingSkill.
			GameObject tempSpellHighlight = AssetManager.Instance.HandyLoad ("Prefab/Kingdom/SINGLE_CAST_SPELL",typeof(GameObject)) as GameObject;
			tempSpellHighlight = GameObject.Instantiate (tempSpellHighlight) as GameObject;
			m_SingleCastSpellDialog = tempSpellHighlight.GetComponent<SingleCastSpellDialog> ();
			m_SingleCastSpellDialog.transform.parent = UIManager.inst.ui2DCamera.transform;
			m_SingleCastSpellDialog.transform.localPosition = Vector3.zero;
			m_SingleCastSpellDialog.transform.localScale = Vector3.one;

			if (UIManager.inst.publicHUD) {
				UIManager.inst.publicHUD.EnterSelectTargetMode ();
			}

			UIManager.inst.HideTimerHud ();

			HideHighlight ();
			break;
		}
	}

	private void OnCancelTeleport()
	{
		EnterNormalMode ();
	}

	/// <summary>
	/// The confirmed coordinate is not used here; confirming only leaves the mode.
	/// </summary>
	private void OnConfirmTeleport(Coordinate target)
	{
		EnterNormalMode ();
	}

	/// <summary>
	/// All three DB tables share OnAllianceDataChanged, so a change to alliance, user or city data
	/// redraws the map UI. Unregister must remove the same handlers, or they would keep firing
	/// after Shutdown.
	/// </summary>
	private void RegisterListeners()
	{
		DB.DBManager.inst.DB_Alliance.onDataChanged += OnAllianceDataChanged;
		DB.DBManager.inst.DB_User.onDataChanged += OnAllianceDataChanged;
		DB.DBManager.inst.DB_City.onDataChanged += OnAllianceDataChanged;
		m_MapData.OnEnterKingdomBlock += OnEnterKingdomBlock;

	}

	private void UnregisterListeners()
	{
		DB.DBManager.inst.DB_Alliance.onDataChanged -= OnAllianceDataChanged;
		DB.DBManager.inst.DB_User.onDataChanged -= OnAllianceDataChanged;
		DB.DBManager.inst.DB_City.onDataChanged -= OnAllianceDataChanged;

		m_MapData.OnEnterKingdomBlock -= OnEnterKingdomBlock;
	}

	/// <summary>
	/// Fired by the map data when the view enters a kingdom block. It finds the block origin of the
	/// tile under the last recorded screen center and clears third-party marches cached for that
	/// block.
	/// </summary>
	private void OnEnterKingdomBlock()
	{
		Coordinate corrd = m_MapData.ConvertPixelPositionToTileKXY (m_LastTarget);
		Coordinate block_origin = BlockData.CalculateBlockOrigin (corrd, m_MapData);
		if (DB.DBManager.inst != null)
			DB.DBManager.inst.DB_March.ClearThirdPartMarch (block_origin.X, block_origin.Y);
	}

	/// <summary>
	/// The changed id is ignored; any change in the three watched tables triggers a full UpdateUI.
	/// </summary>
	private void OnAllianceDataChanged(long allianceId)
	{
		m_MapData.UpdateUI();
	}

	/// <summary>
	/// m_MapData must be set first: SetupCamera reads its dimensions and tile sizes, and
	/// RegisterListeners subscribes to its OnEnterKingdomBlock event. Calling Setup twice without
	/// Shutdown in between adds every camera callback and listener twice.
	/// </summary>
	public void Setup(DynamicMapData mapData)
	{
		m_MapData = mapData;

		SetupCamera();
		RegisterListeners ();
	}

	/// <summary>
	/// Removes the camera callbacks and DB listeners that Setup added and stops auto zoom, but
	/// keeps the map data and any mode objects.
	/// </summary>
	public void Shutdown ()
	{
		ShutdownCamera();
		UnregisterListeners ();
	}

	/// <summary>
	/// Does nothing unless both UIManager and its tile camera exist, so in that case no callbacks
	/// are registered and Update stays idle.
	/// </summary>
	private void SetupCamera()
	{
		if(UIManager.inst)
		{
			m_TileCamera = UIManager.inst.tileCamera;
			if (m_TileCamera)
			{
				float localScale = GameEngine.Instance.tileMapScale;
				// Scales the map root uniformly; ConvertCameraViewport2MapArea and
				// ConvertScreenPositionToPixelPosition undo this same scale.
				transform.localScale = new Vector3 (localScale, localScale, localScale);

				Rect boundary = m_MapData.WorldDimension;
				// WorldDimension is in kingdoms, so each edge is multiplied by PixelsPerKingdom
				// and then padded by two tiles. With xMin 0, xMax 2, 1000 pixels per kingdom and
				// 50 per tile, x runs from -100 to 2100 pixels.
				boundary.xMin = boundary.xMin * m_MapData.PixelsPerKingdom.x - HOW_MUCH_TO_EXPAND_TO_ONE_SIDE *  m_MapData.PixelsPerTile.x;
				boundary.xMax = boundary.xMax * m_MapData.PixelsPerKingdom.x + HOW_MUCH_TO_EXPAND_TO_ONE_SIDE *  m_MapData.PixelsPerTile.x;
				boundary.yMin = boundary.yMin * m_MapData.PixelsPerKingdom.y - HOW_MUCH_TO_EXPAND_TO_ONE_SIDE * m_MapData.PixelsPerTile.y;
				boundary.yMax = boundary.yMax * m_MapData.PixelsPerKingdom.y + HOW_MUCH_TO_EXPAND_TO_ONE_SIDE * m_MapData.PixelsPerTile.y;

				// The pixel bounds are then scaled into world units to match the scaled map root;
				// with scale 0.5 the x range above becomes -50 to 1050.
				boundary.xMin *= localScale;
				boundary.xMax *= localScale;
				boundary.yMin *= localScale;
				boundary.yMax *= localScale;

				m_TileCamera.Boundary = boundary;
				m_TileCamera.MapData = m_MapData;
				m_TileCamera.SetXYPlane(m_XYPlane);
				m_TileCamera.OnZoomCallback += OnZoom;
				m_TileCamera.OnTapCallback += OnTap;
				m_TileCamera.OnDragCallback += OnDrag;
				// Turns on the camera's automatic zoom; ShutdownCamera turns it off with
				// StopAutoZoom.
				m_TileCamera.SetAutoZoom();
			}
		}
	}

	private void ShutdownCamera()
	{
		if (m_TileCamera)
		{
			m_TileCamera.OnZoomCallback -= OnZoom;
			m_TileCamera.OnTapCallback -= OnTap;
			m_TileCamera.OnDragCallback -= OnDrag;
			m_TileCamera.StopAutoZoom();
		}
	}

	/// <summary>
	/// Zooming changes the visible area without moving the center, so the viewport is refreshed
	/// here instead of waiting for the center tolerance in Update.
	/// </summary>
	private void OnZoom()
	{
		Viewport = GetClipViewport();
		m_MapData.UpdateViewport (Viewport);
	}

	/// <summary>
	/// Divides by the map root's scale to turn world units back into map pixels. The y edges are
	/// swapped, so the result has y on the camera rect's top edge and a negative height. With a
	/// camera y range of 100 to 300 and scale 0.5, y becomes 600 and the height -400.
	/// </summary>
	private Rect ConvertCameraViewport2MapArea (Rect viewport)
	{
		Rect mapViewport = new Rect ();

		//convert from tile camera world viewport to map local viewport
		float mapInvScale = 1f / transform.localScale.x;

		mapViewport.xMin = viewport.xMin * mapInvScale;
		mapViewport.xMax = viewport.xMax * mapInvScale;
		mapViewport.yMin = viewport.yMax * mapInvScale;
		mapViewport.yMax = viewport.yMin * mapInvScale;

		return mapViewport;
	}

	/// <summary>
	/// Per-frame driver: handle any pending jump, track the screen center, recompute the center and
	/// viewport only after enough movement, consume a queued circle request, then cull tiles.
	/// </summary>
	private void Update ()
	{
		if (m_TileCamera == null || !GameEngine.IsAvailable || GameEngine.IsShuttingDown) {
			return;
		}

		//check if pending request exist
		if (m_MapData.IsKingdomActive (PendingGotoRequest.K)) {
			GotoLocation (PendingGotoRequest, false);

			PendingGotoRequest.K = 0;
			PendingGotoRequest.Y = 0;
			PendingGotoRequest.X = 0;
		}
			


		Vector2 screenPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		// The screen center, projected onto the z = 0 plane and divided by the map scale, becomes
		// a map pixel position.
		Vector3 target = ConvertScreenPositionToPixelPosition(screenPosition);

		// The city location marker is refreshed every frame, not only when the center update below
		// runs.
		UIManager.inst.publicHUD.CityLocationMarker.SetPosition (m_MapData, target);
		
		//update tile if only the distance of center to last center is more than a tile width or specifically forced to update
		float threshold = GetUpateTolerance ();
		if(Vector3.Distance (target, m_LastTarget) > threshold || ForceUpdate)
		{
			ForceUpdate = false;
			WorldCoordinate worldCoordinate = m_MapData.ConvertPixelPositionToWorldCoordinate(target);
			m_MapData.UpdateCenter(worldCoordinate);

			Viewport = GetClipViewport();

			m_MapData.UpdateViewport (Viewport);

			// The old coordinate is kept so the HUD can compare it with the new one when
			// refreshing the kingdom coordinate display.
			Coordinate lastLoc = m_CurrentKXY;
			m_CurrentKXY = m_MapData.ConvertWorldCoordinateToKXY(worldCoordinate);

			UIManager.inst.publicHUD.UpdateKingdomCoordinate (m_CurrentKXY, lastLoc);

			m_LastTarget = target;
		}

		// The queued circle is shown only once the PVP system and the map data are ready. The flag
		// is cleared first, so the request is used exactly once.
		if (PVPSystem.Instance.IsAvailable && m_MapData.IsLoaded && ShowCircle) {
			ShowCircle = false;
			ShowCircleAt (CircleLocation);
		}

		// Culling runs every frame, even when the center has not moved enough to refresh the
		// viewport.
		m_MapData.CullAndShow(transform);
	}

	private float GetUpateTolerance()
	{
		return 0.5f * m_MapData.PixelsPerTile.y;
	}

	/// <summary>
	/// Takes the camera's world-space viewport, converts it to map-local pixels with flipped y,
	/// then pads it by two tiles per side.
	/// </summary>
	public Rect GetClipViewport()
	{
		Rect viewport = m_TileCamera.GetViewport();
		viewport = ConvertCameraViewport2MapArea(viewport);
		viewport = ExpandViewport(viewport);

		return viewport;
	}

	/// <summary>
	/// Expands the rectangle by two tiles on each side, allowing for the negative height left by
	/// ConvertCameraViewport2MapArea. With y 600, height -400 and 50-pixel tiles, y becomes 700 and
	/// height -600, so the edges move from 600..200 to 700..100.
	/// </summary>
	private Rect ExpandViewport(Rect viewport)
	{
		float x = viewport.x;
		float y = viewport.y;
		float width = viewport.width;
		float height = viewport.height;

		x -= HOW_MUCH_TO_EXPAND_TO_ONE_SIDE * m_MapData.PixelsPerTile.x;
		y += HOW_MUCH_TO_EXPAND_TO_ONE_SIDE * m_MapData.PixelsPerTile.y;
		width += (2*HOW_MUCH_TO_EXPAND_TO_ONE_SIDE * m_MapData.PixelsPerTile.x);
		height -= (2*HOW_MUCH_TO_EXPAND_TO_ONE_SIDE * m_MapData.PixelsPerTile.y);

		viewport.x = x;
		viewport.y = y;
		viewport.width = width;
		viewport.height = height;
		return viewport;
	}

	/// <summary>
	/// Three paths. A target the player may not go to only shows a toast. If the move crosses
	/// between pit and PVP worlds, the game mode is switched under a cloud cover and the jump is
	/// also queued in PendingGotoRequest, so Update repeats it after the new world loads. Otherwise
	/// the camera moves at once. Each move hides the tile highlight, closes the touch circle and
	/// keeps a spell range highlight on the target.
	/// </summary>
	public void GotoLocation(Coordinate location, bool smoothTranslation = false)
	{
		//target is not in current kingdom, can not go.
		if (!MapUtils.CanGotoTarget (location.K)) {
			UIManager.inst.toast.Show (Utils.XLAT ("toast_kingdom_target_different_kingdom"), null);
			return;
		}

		if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PitMode
			&& !MapUtils.IsPitWorld (location.K)) {
			// Everything inside this callback runs only when the cloud cover calls it, so the game
			// mode switch and the camera move happen after the cover.
			UIManager.inst.Cloud.CoverCloud (
				() => {
				GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;

				PendingGotoRequest = location;

				if (m_TileCamera != null)
				{
					HideHighlight();

					UIManager.inst.CloseKingdomTouchCircle();

					m_TileCamera.SetTargetLookLocation(location, smoothTranslation);

					if (m_SpellRangeHighlight) {
						m_SpellRangeHighlight.SetLocation (m_MapData.ConvertTileKXYToWorldCoordinate (location));
					}
				}

				}
			);
		} else if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode
			&& MapUtils.IsPitWorld (location.K)) {
			UIManager.inst.Cloud.CoverCloud (
				() => {
				GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PitMode;

				PendingGotoRequest = location;

				if (m_TileCamera != null)
				{
					HideHighlight();

					UIManager.inst.CloseKingdomTouchCircle();

					m_TileCamera.SetTargetLookLocation(location, smoothTranslation);

					if (m_SpellRangeHighlight) {
						m_SpellRangeHighlight.SetLocation (m_MapData.ConvertTileKXYToWorldCoordinate (location));
					}
				}

			}
			);
		} else if (m_TileCamera != null) {
			HideHighlight();

			UIManager.inst.CloseKingdomTouchCircle();

			m_TileCamera.SetTargetLookLocation(location, smoothTranslation);

			if (m_SpellRangeHighlight) {
				m_SpellRangeHighlight.SetLocation (m_MapData.ConvertTileKXYToWorldCoordinate (location));
			}
		}
	}

	/// <summary>
	/// Screen point to tile coordinate: project onto the z = 0 plane, then let the map data resolve
	/// the world point. A ray that misses the plane resolves Vector3.zero instead.
	/// </summary>
	private Coordinate ConvertScreenPointToKXY(Vector2 screenPosition)
	{
		Vector3 worldPoint = ConvertScreenPositionToWorldPosition(screenPosition);
		Coordinate kxy = m_MapData.ConvertWorldPositionToTileKXY(worldPoint);

		return kxy;
	}

	/// <summary>
	/// Casts the camera ray onto the z = 0 plane. When the ray is parallel to the plane or points
	/// away from it, Raycast fails and Vector3.zero is returned.
	/// </summary>
	private Vector3 ConvertScreenPositionToWorldPosition(Vector2 point)
	{
		Ray pointer = m_TileCamera.GetComponent<Camera>().ScreenPointToRay(point);
		float distance = 0f;
		if (m_XYPlane.Raycast(pointer, out distance))
		{
			return pointer.GetPoint(distance);
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Same as the screen version, but takes a 0..1 viewport point; FocusTile uses it to map a 2D
	/// UI widget's viewport position onto the map.
	/// </summary>
	Vector3 ConvertViewportPositionToWorldPosition(Vector3 vp)
	{
		Ray pointer = m_TileCamera.GetComponent<Camera>().ViewportPointToRay(vp);
		float distance = 0f;
		if (m_XYPlane.Raycast(pointer, out distance))
		{
			return pointer.GetPoint(distance);
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Divides the world hit point by tileMapScale to get map pixels, since SetupCamera scaled the
	/// map root by that value. With scale 0.5, a world point (100, 50, 0) becomes (200, 100, 0).
	/// </summary>
	Vector3 ConvertScreenPositionToPixelPosition(Vector2 screenPosition)
	{
		float inverse = 1f / GameEngine.Instance.tileMapScale;
		Vector3 res = ConvertScreenPositionToWorldPosition(screenPosition);
		return inverse * res;
	}

	/// <summary>
	/// position is local to the map root and scale is the tile footprint in tiles. The highlight is
	/// reparented and its rotation reset on every call, so it stays aligned even if something moved
	/// it in between.
	/// </summary>
	public void ShowHighlight(Vector3 position, Vector3 scale)
	{
		if (m_Highlight == null)
		{
			m_Highlight = MapUtils.Instantiate("Prefab/Kingdom/4_TILE_HIGHLIGHT");
			m_Highlight.transform.parent = this.gameObject.transform;
			m_Highlight.transform.rotation = Quaternion.identity;
			m_Highlight.transform.localScale = Vector3.one;
		}

		m_Highlight.transform.parent = this.gameObject.transform;
		m_Highlight.transform.localPosition = position;
		m_Highlight.transform.rotation = Quaternion.identity;
		m_Highlight.transform.localScale = scale;
		m_Highlight.SetActive(true);
	}

	/// <summary>
	/// Sizes the highlight from the sizes GetMultiTileSize writes. For a non-center part of a
	/// multi-tile object the y is shifted by (h - 1) half-tiles; for h = 2 and 60-pixel tiles that
	/// is 30 pixels. The highlight is also offset 150 along z from the tile.
	/// </summary>
	private void ShowHighlight(TileData tile)
	{
		int w = 1, h = 1;
		Vector3 offset;

		if (tile.GetMultiTileSize (out w, out h) && !tile.IsCenter) {
			offset = new Vector3(tile.Position.x, tile.Position.y - (h - 1) * m_MapData.PixelsPerTile.y * 0.5f, tile.Position.z - 150f);
		} else {
			offset = new Vector3(tile.Position.x, tile.Position.y, tile.Position.z - 150f);
		}

		Vector3 scale = new Vector3(w, h, 1);
		ShowHighlight(offset, scale);
	}

	/// <summary>
	/// Only deactivates the highlight, so ShowHighlight can reuse the same object.
	/// </summary>
	public void HideHighlight()
	{
		if (m_Highlight)
		{
			m_Highlight.SetActive(false);
		}
	}

	/// <summary>
	/// Forwards the drag to whichever highlight owns input in the current mode: Started begins a
	/// drag, Updated moves it, and any other phase ends it. In Normal and SingleSpell modes the
	/// gesture is ignored here and the camera's own dragging applies.
	/// </summary>
	private void OnDrag(DragGesture gesture)
	{
		if (m_PVPMapMode == PVPMapMode.Teleport) {
			if (gesture.Phase == ContinuousGesturePhase.Started) {
				m_TeleportHighlight.StartDragging (gesture);
			} else if (gesture.Phase == ContinuousGesturePhase.Updated) {
				m_TeleportHighlight.UpdateDragging (gesture);
			} else {
				m_TeleportHighlight.StopDragging ();
			}
		} else  if (m_PVPMapMode == PVPMapMode.Turret) {
			if (gesture.Phase == ContinuousGesturePhase.Started) {
				m_AllianceTurrentHighlight.StartDragging (gesture);
			} else if (gesture.Phase == ContinuousGesturePhase.Updated) {
				m_AllianceTurrentHighlight.UpdateDragging (gesture);
			} else {
				m_AllianceTurrentHighlight.StopDragging ();
			}
		} else  if (m_PVPMapMode == PVPMapMode.MultipleSpell) {
			if (gesture.Phase == ContinuousGesturePhase.Started) {
				m_SpellRangeHighlight.StartDragging (gesture);
			} else if (gesture.Phase == ContinuousGesturePhase.Updated) {
				m_SpellRangeHighlight.UpdateDragging (gesture);
			} else {
				m_SpellRangeHighlight.StopDragging ();
			}
		}
	}

	/// <summary>
	/// Dispatches on the current mode; each mode has its own tap handler below.
	/// </summary>
	public void OnTap(TapGesture inGesture)
	{
		if (m_PVPMapMode == PVPMapMode.Normal) {
			TapInNormalMode (inGesture);
		} else if (m_PVPMapMode == PVPMapMode.Teleport) {
			TapInTeleportMode (inGesture);
		} else if (m_PVPMapMode == PVPMapMode.Turret) {
			TapInPlaceTurretMode (inGesture);
		} else if (m_PVPMapMode == PVPMapMode.SingleSpell) {
			TapInSingleSpellMode (inGesture);
		} else if (m_PVPMapMode == PVPMapMode.MultipleSpell) {
			TapInMultipleSpellMode (inGesture);
		}
	}

	/// <summary>
	/// A tap is hit-tested against the highlight's footprint in world coordinates; a tap outside it
	/// cancels the mode.
	/// </summary>
	private void TapInTeleportMode(TapGesture inGesture)
	{
		WorldCoordinate tileWorldLocation = m_MapData.ConvertWorldPositionToWorldCoordinate (m_TileCamera.GetWorldHitPoint (inGesture.Position));
		if (!m_TeleportHighlight.IsCollide (tileWorldLocation) 
			&& m_TeleportHighlight.GetTeleportMode () != TeleportMode.WORLD_TELEPORT) { //world teleport mode stays open on outside taps
			EnterNormalMode ();
		}
	}

	/// <summary>
	/// Any tap that does not land on the turret highlight leaves the mode without placing anything.
	/// </summary>
	private void TapInPlaceTurretMode(TapGesture inGesture)
	{
		WorldCoordinate tileWorldLocation = m_MapData.ConvertWorldPositionToWorldCoordinate (m_TileCamera.GetWorldHitPoint (inGesture.Position));
		if (!m_AllianceTurrentHighlight.IsCollide (tileWorldLocation)) {
			EnterNormalMode ();
		}
	}

	/// <summary>
	/// The dialog holds a temple skill or a king skill. Both handlers are called, and each returns
	/// at once when its skill is null.
	/// </summary>
	private void TapInSingleSpellMode(TapGesture inGesture)
	{		
		TempleSkillInfo skillInfo = m_SingleCastSpellDialog.GetTempleSkill ();
		TapInTempleSkill (inGesture, skillInfo);

		KingSkillInfo kingSkillInfo = m_SingleCastSpellDialog.GetKingSkill ();
		TapInKingSkill (inGesture, kingSkillInfo);
	}

	/// <summary>
	/// Every tap on a valid tile first clears the previous tile's spell state and selection marker,
	/// so a tile that fails MeetCondition leaves nothing selected. A tap on a null or invalid tile
	/// keeps the old selection. For a tile that passes, a selection marker goes on the tile and the
	/// tile's state is set to true or false by CanSpellToTargetTile; the tip text that call fills
	/// is not used here.
	/// </summary>
	private void TapInTempleSkill(TapGesture inGesture, TempleSkillInfo skillInfo)
	{
		if (skillInfo == null) {
			return;
		}

		Coordinate tileKXY = ConvertScreenPointToKXY (inGesture.Position);
		TileData tileData = m_MapData.GetReferenceAt (tileKXY);

		if (tileData != null && tileData.IsValid() && skillInfo != null) {
			if (m_PreviousSpellTileData != null) {
				m_PreviousSpellTileData.CurrentSpellAbleState = TileData.SpellAbleState.SpellAbleNone;
				m_PreviousSpellTileData = null;
			}

			if (m_SingleCastSpellSelection) {
				GameObject.Destroy (m_SingleCastSpellSelection.gameObject);
				m_SingleCastSpellSelection = null;
			}

			if (skillInfo.MeetCondition (tileData)) {
				GameObject selectionHighlight = AssetManager.Instance.HandyLoad ("Prefab/Kingdom/SINGLE_CAST_SPELL_SELECTION",typeof(GameObject)) as GameObject;
				selectionHighlight = GameObject.Instantiate (selectionHighlight) as GameObject;
				m_SingleCastSpellSelection = selectionHighlight.GetComponent<SingleCastSpellSelection> ();
				m_SingleCastSpellSelection.transform.parent = PVPSystem.Instance.Map.transform;
				// The marker is parented under the map root and placed at the tile's map pixel
				// position, so it scrolls with the tile.
				m_SingleCastSpellSelection.transform.localPosition = tileData.Position;
				m_SingleCastSpellSelection.transform.localScale = Vector3.one;
				m_SingleCastSpellSelection.SetData (skillInfo, tileData);

				string tips = string.Empty;
				bool ableToSpell = Utils.CanSpellToTargetTile (skillInfo, tileData, ref tips);
				tileData.CurrentSpellAbleState = ableToSpell ? TileData.SpellAbleState.SpellAbleTrue : TileData.SpellAbleState.SpellAbleFalse;
				m_PreviousSpellTileData = tileData;
			}
		}
	}

	/// <summary>
	/// Same selection flow as TapInTempleSkill, driven by a king skill's condition and spell check.
	/// </summary>
	private void TapInKingSkill(TapGesture inGesture, KingSkillInfo skillInfo)
	{
		if (skillInfo == null) {
			return;
		}

		Coordinate tileKXY = ConvertScreenPointToKXY (inGesture.Position);
		TileData tileData = m_MapData.GetReferenceAt (tileKXY);

		if (tileData != null && tileData.IsValid() && skillInfo != null) {
			if (m_PreviousSpellTileData != null) {
				m_PreviousSpellTileData.CurrentSpellAbleState = TileData.SpellAbleState.SpellAbleNone;
				m_PreviousSpellTileData = null;
			}

			if (m_SingleCastSpellSelection) {
				GameObject.Destroy (m_SingleCastSpellSelection.gameObject);
				m_SingleCastSpellSelection = null;
			}

			if (skillInfo.MeetCondition (tileData)) {
				GameObject selectionHighlight = AssetManager.Instance.HandyLoad ("Prefab/Kingdom/SINGLE_CAST_SPELL_SELECTION",typeof(GameObject)) as GameObject;
				selectionHighlight = GameObject.Instantiate (selectionHighlight) as GameObject;
				m_SingleCastSpellSelection = selectionHighlight.GetComponent<SingleCastSpellSelection> ();
				m_SingleCastSpellSelection.transform.parent = PVPSystem.Instance.Map.transform;
				m_SingleCastSpellSelection.transform.localPosition = tileData.Position;
				m_SingleCastSpellSelection.transform.localScale = Vector3.one;
				m_SingleCastSpellSelection.SetData (skillInfo, tileData);

				string tips = string.Empty;
				bool ableToSpell = Utils.CanSpellToTargetTile (skillInfo, tileData, ref tips);
				tileData.CurrentSpellAbleState = ableToSpell ? TileData.SpellAbleState.SpellAbleTrue : TileData.SpellAbleState.SpellAbleFalse;
				m_PreviousSpellTileData = tileData;
			}
		}
	}

	private void TapInMultipleSpellMode(TapGesture inGesture)
	{		
	}

	/// <summary>
	/// Checked in priority order. A hit on the PVP UI layer fires that object's trigger and stops.
	/// Next, unless priority selection is turned off, a city, wonder or wonder tower under the tap
	/// opens its circle. An actor hit then fires its trigger and, for a monster, opens the circle
	/// on the monster's tile. Anything else opens the circle at the tapped tile.
	/// </summary>
	private void TapInNormalMode(TapGesture inGesture)
	{
        if (m_TileCamera == null || m_TileCamera.GetComponent<Camera>() == null)
            return;
        Ray pointer = m_TileCamera.GetComponent<Camera>().ScreenPointToRay(inGesture.Position);

		RaycastHit hitInfo;
		// The layer mask 1 << layer restricts the raycast to objects on that single layer.
		if (Physics.Raycast (pointer, out hitInfo, Mathf.Infinity, 1 << GameEngine.Instance.PVPUILayer)) {
			UIEventTrigger trigger = hitInfo.collider.gameObject.GetComponent<UIEventTrigger>();

			if( null != trigger) {
				if(trigger.onClick != null) {
					// The trigger is set as current while its onClick runs and reset afterwards;
					// if another trigger is already current, the click is skipped.
					if(UIEventTrigger.current == null) {
						UIEventTrigger.current = trigger;
						EventDelegate.Execute(trigger.onClick);
						UIEventTrigger.current = null;
					}
				}
			}
			return;
		}

		if (!SettingManager.Instance.IsPrioritySelectionOff && IsSpecialBuilding (inGesture.Position)) {
			ShowCircleAt (inGesture.Position);
			return;
		}

		if (Physics.Raycast (pointer, out hitInfo, Mathf.Infinity, 1 << GameEngine.Instance.ActorLayer)) {
			UIEventTrigger trigger = hitInfo.collider.gameObject.GetComponent<UIEventTrigger> ();

			if (null != trigger) {
				if (trigger.onClick != null) {
					if (UIEventTrigger.current == null) {
						UIEventTrigger.current = trigger;
						EventDelegate.Execute (trigger.onClick);
						UIEventTrigger.current = null;
					}
				}
			}

			// Uses the monster's local position under the map root as a pixel position, so the
			// circle opens on the monster's tile instead of the raw tap point.
			PVEMonsterTile monster_tile = hitInfo.collider.gameObject.GetComponentInParent<PVEMonsterTile> ();
			if (monster_tile != null) {
				Coordinate coor = m_MapData.ConvertPixelPositionToTileKXY(monster_tile.transform.localPosition);
				ShowCircleAt (coor);
			}

			return;
		}

		ShowCircleAt (inGesture.Position);
	}

	/// <summary>
	/// True only for City, Wonder and WonderTower tiles; a null tile lookup counts as false.
	/// </summary>
	private bool IsSpecialBuilding(Vector3 screenPosition)
	{
		Coordinate kxy = ConvertScreenPointToKXY(screenPosition);
		TileData tileData = m_MapData.GetReferenceAt(kxy);
		if (tileData == null) {
			return false;
		}

		if (tileData.TileType == TileType.City) {
			return true;
		}

		if (tileData.TileType == TileType.Wonder) {
			return true;
		}

		if (tileData.TileType == TileType.WonderTower) {
			return true;
		}
		return false;
	}

	public void ShowCircleAt(Vector3 screenPosition)
	{
		Coordinate tileKXY = ConvertScreenPointToKXY(screenPosition);
		ShowCircleAt (tileKXY);
	}

	/// <summary>
	/// Reads the player's title from their own alliance membership; with no alliance or no member
	/// entry the title stays 0. Only titles 6 and 3 return true.
	/// </summary>
	private static bool CanYouInviteTeleport ()
	{
		int playerTitle = 0;

		DB.AllianceData allianceData = PlayerData.inst.allianceData;
		if(allianceData != null)
		{
			AllianceMemberData MemberData = allianceData.members.Get(PlayerData.inst.uid);
			if(MemberData != null)
			{
				playerTitle = MemberData.title;
			}
		}

		return  playerTitle == 6 || playerTitle == 3;
	}

	/// <summary>
	/// True while the player's city level is 5 or lower; level 6 gives false.
	/// </summary>
	private static bool CanBeginnerTeleport {
		get {
			return PlayerData.inst.playerCityData.level <= 5;
		}
	}

	private static bool HasBeginnnerTeleport {
		get {
			return ItemBag.Instance.GetItemCount("item_beginnertele") > 0;
		}
	}

	/// <summary>
	/// Manhattan distance from (640, 1278), ignoring the kingdom. For example (650, 1300) gives 10
	/// + 22 = 32, which is inside; (705, 1278) gives 65, which is outside.
	/// </summary>
	public static bool InHeitudi (Coordinate location)
	{
		int dlt1 = location.X - 640;
		int dlt2 = location.Y - 1278;
		return Mathf.Abs (dlt1) + Mathf.Abs (dlt2) <= 64;
	}

	/// <summary>
	/// True when the user's current world differs from their own world_id.
	/// </summary>
	public bool IsForeigner ()
	{
		return !(PlayerData.inst.userData.world_id == PlayerData.inst.userData.current_world_id);
	}

	/// <summary>
	/// Ignores null and teleporting tiles. When the circle is already open, a tap only closes it
	/// and clears the highlight. Otherwise it selects the tile, highlights it and moves the circle
	/// anchor there. It then fills the shared KingdomTouchCircle parameters with buttons for the
	/// tile type and opens the circle. Cases that break still open the circle even with no buttons
	/// added, while cases that return do not.
	/// </summary>
	public void ShowCircleAt(Coordinate location)
	{
		TileData tile = m_MapData.GetReferenceAt(location);

		if (tile != null && !tile.Teleporting) {
			// This makes a tap while the circle is open close it, instead of reopening it on the
			// new tile.
			if (KingdomTouchCircle.Instance.gameObject.activeInHierarchy) {
				HideHighlight ();
				UIManager.inst.CloseKingdomTouchCircle ();
				return;
			}

			if(!tile.IsValid()) {
				return;
			} 

			m_SelectedTile = tile;
			ShowHighlight(tile);
			if (null == m_CircleNode) {
				m_CircleNode = new GameObject("KingdomCircleMenu");
				m_CircleNode.transform.parent = this.gameObject.transform;
			}

			// The circle anchor follows the highlight that ShowHighlight just placed, so the menu
			// centers on the tile's footprint.
			m_CircleNode.transform.localPosition = m_Highlight.transform.localPosition;
			m_CircleNode.transform.localScale = Vector3.one;
			KingdomCirclePara para = KingdomTouchCircle.Instance.Para;
			para.mode = CircleMode.Tile;
			para.tData = tile;
			// Shared prebuilt buttons keyed by name; the cases below add them by key or build
			// one-off buttons with their own click delegates.
			Dictionary<string, CityCircleBtnPara> pair = KingdomCircleBtnCollection.Instance.CircleBtnPair;

			PlaySound (tile.TileType);

			// A tile type at or beyond MAX cannot be handled by this client; the user gets a
			// one-button notice and no circle.
			if (tile.TileType >= TileType.MAX) {
				MessageBoxWith1Button.Parameter parameters = new MessageBoxWith1Button.Parameter ();
				parameters.Title = ScriptLocalization.Get ("id_uppercase_confirm", true);
				parameters.Content = ScriptLocalization.Get ("old_version_cannot_do_this_description", true);
				parameters.Okay = ScriptLocalization.Get ("id_uppercase_okay", true);
				parameters.OkayCallback = null;
				UIManager.inst.OpenPopup ("MessageBoxWith1Button", parameters);
				return;
			}

			switch (tile.TileType) {
				case TileType.EventVisitNPC: 
					{
						UI.UIManager.inst.OpenDlg("FestivalVisitDlg", 
							new FestivalVisitDlg.Parameter{coordinate = location}, 
							true, 
							true, 
							true
						);
					}
					break;

				case TileType.Terrain:
				AudioManager.Instance.StopAndPlaySound ("sfx_kingdom_map_click_space");
				if (MapUtils.IsPitWorld (PlayerData.inst.playerCityData.cityLocation.K)
					&& PlayerData.inst.playerCityData.cityLocation.K != location.K) {
					// The player's city is in a pit world and this terrain is in another kingdom,
					// so no buttons are added, but the circle still opens.
					break;
				}
				// Terrain in the player's own world. It can offer fortress placement and an
				// invite, plus teleport and occupy when the player's city is in the same kingdom,
				// or a cross-back teleport when it is not.
				if (location.K == PlayerData.inst.userData.world_id) {
					DB.AllianceData allianceData = DBManager.inst.DB_Alliance.Get (PlayerData.inst.allianceId);
					if (allianceData != null) {
						if (allianceData.creatorId == PlayerData.inst.uid || Utils.IsR4Member ()) { //Only alliance leader can place fortress
							CityCircleBtnPara placeAllianceFort = new CityCircleBtnPara (AtlasType.Gui_2, "icon_kingdom_alliance_fort", "id_place", new EventDelegate (() => {

								System.Collections.Hashtable postData = new System.Collections.Hashtable ();
								postData [NetApi.alliance_id.ToString ()] = PlayerData.inst.allianceId;
								// Alliance details are requested first; the city dialog opens only
								// if that request succeeds, and it receives the tapped tile's
								// location.
								MessageHub.inst.GetPortByAction ("Alliance:getAllianceDetailInfo").SendRequest (postData, (bool ret, object data) => {
									if (ret) {
										AllianceCityDlg.Parameter parameters = new AllianceCityDlg.Parameter ();
										parameters.targetLocation = tile.Location;
										UIManager.inst.OpenDlg ("Alliance/AllianceCityDlg", parameters, true, true, true);
									}
								}, true);						
							}), true);
							para.tList.Add (placeAllianceFort);
						}
					}

					if (location.K == PlayerData.inst.playerCityData.cityLocation.K) {
						para.tList.Add (pair ["teleport"]);
					} else {
						para.tList.Add (pair ["crossbackteleport"]);
					}
					if (CanYouInviteTeleport ()) {
						para.tList.Add (pair ["inviteTeleport"]);
					}
					if (location.K == PlayerData.inst.playerCityData.cityLocation.K) {
						para.tList.Add (pair ["occupyTile"]);
					}

				} else {
					if (location.K != PlayerData.inst.playerCityData.cityLocation.K) {
						if (ActivityManager.Intance.CanInvade (location.K)) {
							para.tList.Add (pair ["crossteleport"]);
						}

						// Cities above level 5 get the normal other-kingdom teleport; beginners
						// get joinKingdom if they hold the beginner item, or noBeginnerTeleport if
						// they do not.
						if (!CanBeginnerTeleport) {
							para.tList.Add (pair ["teleportOtherKingdom"]);
						} else if (!HasBeginnnerTeleport) {
							para.tList.Add (pair ["noBeginnerTeleport"]);
						} else {
							para.tList.Add (pair ["joinKingdom"]);
						}
					} else {
						para.tList.Add (pair ["teleport"]);
					}
				}
					break;
				case TileType.Mountain:
				AudioManager.Instance.StopAndPlaySound ("sfx_kingdom_map_click_rock");
				para.tList.Add (pair ["teleport2Mountain"]);
				para.tList.Add (pair ["occupyMountain"]);
					break;
				case TileType.Water:
				// Water in a pit world gets no sound and no buttons, but the circle still opens.
				if (MapUtils.IsPitWorld (tile.Location.K)) {
					break;
				}

				AudioManager.Instance.StopAndPlaySound ("sfx_kingdom_map_click_water");
				para.tList.Add (pair ["teleport2Water"]);
				para.tList.Add (pair ["occupyWater"]);
					break;
				case TileType.WonderTree:
				// Same kingdom and beginner rules as terrain, without fortress placement and
				// occupyTile; occupyWonder appears only when the player's city is in that kingdom.
				if (MapUtils.IsPitWorld (PlayerData.inst.CityData.Location.K)) {
					break;
				}

				if (location.K == PlayerData.inst.userData.world_id) {
					if (location.K == PlayerData.inst.playerCityData.cityLocation.K) {
						para.tList.Add (pair ["teleport"]);
						para.tList.Add (pair ["occupyWonder"]);
					} else {
						para.tList.Add (pair ["crossbackteleport"]);
					}

					if (CanYouInviteTeleport ()) {
						para.tList.Add (pair ["inviteTeleport"]);
					}
				} else {
					if (location.K != PlayerData.inst.playerCityData.cityLocation.K) {
						if (ActivityManager.Intance.CanInvade (location.K)) {
							para.tList.Add (pair ["crossteleport"]);
						}

						if (!CanBeginnerTeleport) {
							para.tList.Add (pair ["teleportOtherKingdom"]);
						} else if (!HasBeginnnerTeleport) {
							para.tList.Add (pair ["noBeginnerTeleport"]);
						} else {
							para.tList.Add (pair ["joinKingdom"]);
						}
					} else {
						para.tList.Add (pair ["teleport"]);
					}
				}
					break;
				case TileType.City:
				AudioManager.Instance.StopAndPlaySound ("sfx_kingdom_map_click_city");
				if (tile.OwnerID == PlayerData.inst.uid) {
					para.tList.Add (pair ["ownerProfile"]);
					para.tList.Add (pair ["ownerBoost"]);
					para.tList.Add (pair ["enter_city"]);
				} else {    
					CityCircleBtnPara playerProfile = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile", new EventDelegate(()=> {

						UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter{uid = tile.OwnerID}, true, true, true);
					}),true);
					para.tList.Add(playerProfile);

					// Interaction buttons appear only when the city is in the same kingdom as the
					// player's city; elsewhere only the profile button is shown.
					if (tile.Location.K == PlayerData.inst.playerCityData.cityLocation.K) {
						if (tile.AllianceID > 0 && tile.AllianceID == PlayerData.inst.allianceId) { //Same alliance
							// Allies get a reinforce button, or a details button once the player
							// already has troops reinforcing them.
							if (!Utils.IsPlayerReinforcedBySelf (tile.OwnerID)) {
								para.tList.Add (pair ["allyReinforce"]);
							} else {
								CityCircleBtnPara toggleCurrentReinforcement  = new CityCircleBtnPara(AtlasType.Gui_2, "icon_troop_details", "id_reinforcement_details", new EventDelegate(()=> {
									Hashtable postData = new Hashtable ();
									postData.Add ("uid", PlayerData.inst.uid);
									postData.Add ("opp_uid", tile.OwnerID);
									// Reads troops_amount and capacity from capacity_info. Any
									// missing key or unparsable value leaves that number at 0
									// before the popup opens.
									MessageHub.inst.GetPortByAction ("PVP:getReinforceList").SendRequest (postData, (bool ret, object orgData) => {
										if (ret) {
											Hashtable ht = orgData as Hashtable;
											long troopCount = 0;
											long capacity = 0;

											if(ht.ContainsKey("capacity_info"))
											{
												ht = ht["capacity_info"] as Hashtable;
												if(ht != null)
												{
													if(ht.ContainsKey("troops_amount"))
													{
														long.TryParse(ht["troops_amount"].ToString(), out troopCount);
													}

													if(ht.ContainsKey("capacity"))
													{
														long.TryParse(ht["capacity"].ToString(), out capacity);
													}
												}
											}

											UIManager.inst.OpenPopup("Wonder/KingdomWarMarchPopup", new KingdomWarMarchPopup.Parameter{titleKey = "id_uppercase_reinforcement_details", tileData = tile, troopCapacity = capacity, troopCount = troopCount});
										}
									});
								}),true);
								para.tList.Add(toggleCurrentReinforcement);
							}
							para.tList.Add (pair ["allyTradeKingdom"]);
						} else if (tile.Location.K == PlayerData.inst.userData.world_id||InHeitudi(tile.Location) ||GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PitMode) { //If is local tile
							para.tList.Add (pair["enemyScout"]);

							int cityLevel = 0;
							CityData cData = DBManager.inst.DB_City.Get (tile.CityID);
							if (cData != null) {
								cityLevel = cData.buildings.level_stronghold;
							}
							int minLevel = (int)ConfigManager.inst.DB_GameConfig.GetData ("no_alliance_be_rally_target_min_level").Value;
							// Rally is hidden for a target with no alliance whose stronghold level
							// is below the configured minimum: with a minimum of 6, an unallied
							// level 4 city gets no rally. An unknown city counts as level 0.
							bool hideRallyOption = tile.AllianceID == 0 && minLevel > cityLevel;

							if (!hideRallyOption) {
								para.tList.Add (pair["enemyRally"]);
							}

							para.tList.Add (pair["enemyAttack"]);
						}
					}
				}
				// These king options are added for any city tile, including other players' cities,
				// whenever the player is king of the tile's kingdom.
				if (IsLocalKing (tile)) {
					CityCircleBtnPara kingOption = new CityCircleBtnPara (AtlasType.Gui_2, "icon_officical_position", "id_titles", new EventDelegate (() => {
						Utils.ShowKingdomTitleDetail (tile.Location.K, tile.OwnerID);
					}), true);
					para.tList.Add (kingOption);

					CityCircleBtnPara allotResOption = new CityCircleBtnPara (AtlasType.Gui_2, "icon_allot_res", "id_allocate", new EventDelegate (() => {
						UIManager.inst.OpenDlg ("Wonder/KingAllotResDlg", new KingdomAllotResDlg.Parameter{playerId = tile.OwnerID}, true, true, true);
					}), true);
					para.tList.Add (allotResOption);
				}
					
					break;
				case TileType.Camp:
					if (tile.OwnerID == PlayerData.inst.uid) {
						para.tList.Add(pair["encampInfo"]);
                        para.tList.Add(pair["encampRecall"]);
					} else {

						CityCircleBtnPara playerProfile = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile", new EventDelegate(()=> {
							UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter{uid = tile.OwnerID}, true, true, true);
						}),true);
						para.tList.Add(playerProfile);

						if (tile.AllianceID > 0 && tile.AllianceID == PlayerData.inst.allianceId) { //Same alliance
						}
						else if (tile.Location.K == PlayerData.inst.userData.world_id||InHeitudi(tile.Location)) { //If is local tile
							para.tList.Add(pair["enemyEncampScout"]);
							para.tList.Add(pair["enemyEncampAttack"]);             
						}
					}
					break;
				case TileType.Encounter:
				// Encounters with no resource id get nothing. Otherwise a sound is chosen by
				// encounter type and the detail dialog opens, and the circle opens afterwards too.
				if (tile.ResourceId > 0) {
					WorldEncounterData data = ConfigManager.inst.DB_WorldEncount.GetData ((long)tile.ResourceId);
					if (data != null) {
						switch (data.type) {
							case "cyclops":
								AudioManager.Instance.PlaySound ("sfx_monster_click_cyclops", false);
								break;

							case "dragon":
								AudioManager.Instance.PlaySound ("sfx_monster_click_dragon", false);
								break;

							case "goblin":
								AudioManager.Instance.PlaySound ("sfx_monster_click_goblin", false);
								break;

							case "lizard":
								AudioManager.Instance.PlaySound ("sfx_monster_click_lizard", false);
								break;

							case "dog":
								AudioManager.Instance.PlaySound ("sfx_monster_click_dog", false);
								break;

							case "wolf":
								AudioManager.Instance.PlaySound ("sfx_monster_click_wolf", false);
								break;
						}
					}

					UIManager.inst.OpenDlg ("PVEMonsterDetailDialog", new PVEMonsterDetailDialog.Parameter { coordinate = tile.Location },
						                      true,
						                      true,
						                      true);

				}

					break;
				case TileType.Resource1:
				case TileType.Resource2:
				case TileType.Resource3:
				case TileType.Resource4:
				case TileType.PitMine:
					// Non-pit resource tiles seen from outside the player's own world and outside
					// InHeitudi get only the info button.
					if (tile.TileType != TileType.PitMine && IsForeigner () && !InHeitudi (location)) {
						para.tList.Add (pair ["resTileInfo"]);
					} else {
						// Pit mines keep an unlock level of 0; for the four resource types the
						// stronghold level must reach the configured unlock level, or a toast
						// naming that level is shown instead of buttons.
						int k = CityManager.inst.mStronghold.mLevel;
						int val = 0;
						if (tile.TileType == TileType.Resource1) {
							val = (int)ConfigManager.inst.DB_GameConfig.GetData ("stronghold_level_unlock_food").Value;
						} else if (tile.TileType == TileType.Resource2) {
							val = (int)ConfigManager.inst.DB_GameConfig.GetData ("stronghold_level_unlock_wood").Value;
						} else if (tile.TileType == TileType.Resource3) {
							val = (int)ConfigManager.inst.DB_GameConfig.GetData ("stronghold_level_unlock_ore").Value;
						} else if (tile.TileType == TileType.Resource4) {
							val = (int)ConfigManager.inst.DB_GameConfig.GetData ("stronghold_level_unlock_silver").Value;
						}

						if (k < val) {
							Dictionary<string ,string> parameters = new Dictionary<string, string >();
							// Key "1" supplies the required stronghold level to the localized
							// message.
							parameters["1"] = val.ToString();
							string message = ScriptLocalization.GetWithPara("toast_resource_not_available_gather_description", parameters , true);
							UIManager.inst.toast.Show(message, null);
						} else {
							// After the level check, buttons depend on where the tile is and who
							// holds it: another kingdom gives info only, the player's own tile
							// gives a recall, a free tile gives gather, an ally's tile gives
							// profile, and an enemy's tile gives scout and attack. Pit mines never
							// get the info button.
							if (tile.Location.K != PlayerData.inst.playerCityData.cityLocation.K) {
								if (tile.TileType != TileType.PitMine) {
									para.tList.Add (pair ["resTileInfo"]);
								}
							} else if (tile.OwnerID == PlayerData.inst.uid) {
								para.tList.Add (pair ["resTileInfo"]);
								para.tList.Add (pair ["troopcallback"]);
							} else if (tile.OwnerID == 0) {
								if (tile.TileType != TileType.PitMine) {
									para.tList.Add (pair ["resTileInfo"]);
								}
								para.tList.Add (pair ["gatherresource"]);
							} else if (tile.AllianceID > 0 && tile.AllianceID == PlayerData.inst.allianceId) {
								CityCircleBtnPara playerInfo = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile", new EventDelegate(()=> {
									UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter{uid = tile.OwnerID}, true, true, true);
								}),true);

								para.tList.Add (playerInfo);
								if (tile.TileType != TileType.PitMine) {
									para.tList.Add (pair ["resTileInfo"]);
								}
							} else {
								CityCircleBtnPara playerProfile = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile", new EventDelegate(()=> {
									UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter{uid = tile.OwnerID}, true, true, true);
								}),true);
								para.tList.Add(playerProfile);

								para.tList.Add (pair ["enemyScout"]);

								if (tile.TileType != TileType.PitMine) {
									para.tList.Add (pair ["resTileInfo"]);
								}

								para.tList.Add (pair ["enemyAttack"]);
							}
						}
					}

					break;
				case TileType.Digsite:
					// Digsites follow the same ownership ladder as resource tiles, with dig in
					// place of gather and no unlock level check.
					if (IsForeigner () && !InHeitudi (location)) {
						para.tList.Add (pair ["digsiteInfo"]);

					} else {
						if (tile.Location.K != PlayerData.inst.playerCityData.cityLocation.K) {
							para.tList.Add (pair ["digsiteInfo"]);
						} else if (tile.OwnerID == PlayerData.inst.uid) {
							para.tList.Add (pair ["digsiteInfo"]);
							para.tList.Add (pair ["troopcallback"]);
						} else if (tile.OwnerID == 0) {
							para.tList.Add (pair ["digsiteInfo"]);
							para.tList.Add (pair ["dig"]);
						} else if (tile.AllianceID > 0 && tile.AllianceID == PlayerData.inst.allianceId) {
							CityCircleBtnPara playerInfo = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile", new EventDelegate(()=> {
								UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter{uid = tile.OwnerID}, true, true, true);
							}),true);
							para.tList.Add (playerInfo);
							para.tList.Add (pair ["digsiteInfo"]);					
						} else {
							CityCircleBtnPara playerProfile = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile", new EventDelegate(()=> {
								UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter{uid = tile.OwnerID}, true, true, true);
							}),true);
							para.tList.Add(playerProfile);
							para.tList.Add (pair ["enemyScout"]);
							para.tList.Add (pair ["digsiteInfo"]);
							para.tList.Add (pair ["enemyAttack"]);
						}
						break;
					}
					break;
				case TileType.GveCamp:
					AudioManager.Instance.StopAndPlaySound ("sfx_gve_camp_click");
					// Outside visitors and tiles in another kingdom get only the info button; the
					// player's own kingdom also gets the fallen-knight and attack buttons.
					if (IsForeigner () && !InHeitudi (location)) {
						para.tList.Add (pair ["gveCampInfo"]);
					} else {

						if (tile.Location.K != PlayerData.inst.playerCityData.cityLocation.K) {
							para.tList.Add (pair ["gveCampInfo"]);
						} else {
							para.tList.Add (pair ["gveCampInfo"]);
							para.tList.Add (pair ["gveFallenKnight"]);
							para.tList.Add (pair ["gveCampAttack"]);
						}
					}
					break;
				case TileType.AllianceFortress:
					AudioManager.Instance.StopAndPlaySound ("sfx_kingdom_map_click_alliance_fort");
					GenerateAllianceFortressCircleButtons (tile, para, pair);
					break;
				case TileType.AllianceWarehouse:
					AudioManager.Instance.StopAndPlaySound ("sfx_city_click_storehouse");
					GenerateAllianceWarehouseCircleButtons (tile, para, pair);
					break;
				case TileType.AllianceSuperMine:
					GenerateAllianceSuperMineCircleButtons (tile, para, pair);
					break;
				case TileType.AlliancePortal:
					AudioManager.Instance.StopAndPlaySound ("sfx_kingdom_map_click_alliance_portal");
					GenerateAlliancePortalCircleButtons(tile, para, pair);
					break;
				case TileType.AllianceHospital:
					AudioManager.Instance.StopAndPlaySound ("sfx_city_click_hospital");
					GenerateHospitalCircleButtons(tile, para, pair);
					break;
				case TileType.AllianceTemple:
					AudioManager.Instance.StopAndPlaySound ("sfx_kingdom_map_click_alliance_altar");
					GenerateAllianceTempleCircleButtons (tile, para, pair);
					break;

				case TileType.KingdomBoss:
					KingdomBossData kingdomBossData = tile.KingdomBossData;
					// Unlike most cases, a boss tile with no data returns before the circle opens.
					if (kingdomBossData == null)
						return;
					if (kingdomBossData != null) {
						KingdomBossStaticInfo info = ConfigManager.inst.DB_KingdomBoss.GetItem (kingdomBossData.configId);
						if (info != null) {
							// Bosses of any type not listed play the golem click sound; the detail
							// dialog opens whatever the type, and the circle opens afterwards.
							switch (info.Type) {
							case "vampire":
								AudioManager.Instance.PlaySound ("sfx_monster_click_event_vampire", false);
								break;

							case "nian":
								AudioManager.Instance.PlaySound ("sfx_monster_click_event_cny", false);
								break;

							default:
								AudioManager.Instance.PlaySound ("sfx_monster_click_boss_golem", false);
								break;
							}
						}
					}
					
					KingdomBossDetailDlg.Parameter kbParameters = new KingdomBossDetailDlg.Parameter ();
					kbParameters.coordinate = tile.Location;
					UIManager.inst.OpenDlg ("KingdomBoss/KingdomBossDetailDialog", kbParameters, true, true, true);
					break;
				case TileType.WorldBoss:
					WorldBossData worldBossData = tile.WorldBossData;
					if (worldBossData != null) {
						WorldBossStaticInfo info = ConfigManager.inst.DB_WorldBoss.GetData (worldBossData.configId);

						if (info != null) {
							switch (info.Type) {
							case "vampire":
								AudioManager.Instance.PlaySound ("sfx_monster_click_event_vampire", false);
								break;

							case "nian":
								AudioManager.Instance.PlaySound ("sfx_monster_click_event_cny", false);
								break;
							}
						}
					}

					WorldBossDetaillDlg.Parameter wbparameters = new WorldBossDetaillDlg.Parameter();
					wbparameters.coordinate = tile.Location;
					UIManager.inst.OpenDlg("WorldBossDetaillDlg", wbparameters, true, true, true);
					break;
				case TileType.Wonder:
					GenerateWonderCircleButtons(tile, para, pair);
					break;
				case TileType.WonderTower:
					GenerateWonderTowerCircleButtons(tile, para, pair);
					break;
				// Tile types not listed return without opening the circle; the tile stays selected
				// and highlighted.
				default:
					return;
			}
			
			UIManager.inst.OpenKingdomTouchCircle(m_CircleNode.transform);
		}
	}

	/// <summary>
	/// The view button is shown for any fortress with data. Outsiders and tiles outside the
	/// player's current world or city kingdom stop there. Own-alliance fortresses get buttons by
	/// owner and state; other fortresses get scout and rally unless the player has troops there,
	/// then recall, demolish or attack depending on the owner and whether troops are present.
	/// </summary>
	void GenerateAllianceFortressCircleButtons(TileData tile, KingdomCirclePara para, Dictionary<string, CityCircleBtnPara> pair)
	{
		DB.AllianceFortressData afd = DB.DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(tile.Location);
		if (afd != null) {
			//View alliance fortress detail button.
			CityCircleBtnPara ViewBtn = new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate(() => {
				UIManager.inst.OpenDlg("Alliance/AllianceFortressDetailDlg", new AllianceFortressDetailDlg.Parameter() { cor = tile.Location, allianceFrotressData = afd }, true, true, true);
			}), true);
			para.tList.Add(ViewBtn);

			if (IsForeigner () || tile.Location.K != PlayerData.inst.userData.current_world_id) //It is not local tile
				return;

			if (tile.Location.K != PlayerData.inst.playerCityData.cityLocation.K)
				return; //Information only

			if (afd.allianceId == PlayerData.inst.allianceId) {
				AllianceBuildingStaticInfo buildingInfo = ConfigManager.inst.DB_AllianceBuildings.Get (afd.ConfigId);
				// Only a building whose static type is 0 gets the features button; the same entry
				// in AllAllianceBuildingPrefabNames is the fortress prefab.
				if (buildingInfo != null && buildingInfo.type == 0) {
					//Normal Fortress show alliance fortress info button.
					CityCircleBtnPara FunctionBtn = new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_info", "id_view_features", new EventDelegate(() => {
						AllianceFortressViewPopup.Parameter parameter = new AllianceFortressViewPopup.Parameter ();
						parameter.allianceId = tile.AllianceID;
						UIManager.inst.OpenPopup("Alliance/AllianceFortViewFunction", parameter);
					}), true);
					para.tList.Add(FunctionBtn);
				}

				// With no owner alliance the state picks the button: full durability gives guard,
				// building or unComplete gives build, repairing or broken gives repair, and
				// demolishing gives rally and attack.
				if (afd.OwnerAllianceID == 0) {
					//no owner fortress

					if (AllianceBuildUtils.IsFullDurability (afd)) {
						para.tList.Add (pair ["guardfortress"]);
					} else if ("building" == afd.State || "unComplete" == afd.State) {
						para.tList.Add (pair ["buildfortress"]);
					} else if ("repairing" == afd.State || "broken" == afd.State) {
						para.tList.Add (pair ["repairfortress"]);
					} else if ("demolishing" == afd.State) {
						para.tList.Add (pair ["enemyRally"]);
						para.tList.Add (pair ["enemyAttack"]);
					}

				} else if (afd.allianceId == afd.OwnerAllianceID) {
					//alliance fortress

					if ("unComplete" == afd.State) {
						//unfinished fortress
						para.tList.Add (pair ["buildfortress"]);
					} else if (AllianceBuildUtils.IsFullDurability (afd)) {
						//full durability fortress
						CityCircleBtnPara garrisonButton = new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_guard", "id_garrison", new EventDelegate(() => {
							PVPSystem.Instance.Controller.ReinforceCurTile();
						}), true);
						para.tList.Add(garrisonButton);
					} else if (afd.IsComplete) {
						//need repair fortress
						para.tList.Add (pair ["repairfortress"]);
					} else {
						para.tList.Add (pair ["buildfortress"]);
					}

					if (AllianceBuildUtils.HasMyTroop (afd)) //My troop in fortress.
						para.tList.Add (pair ["fortresstroopcallback"]);
					
				} else {
					para.tList.Add (pair ["enemyRally"]);
					para.tList.Add (pair ["enemyAttack"]);
				}
			} else {
				//Enemy Fort
				if (!AllianceBuildUtils.HasMyTroop (afd)) {
					para.tList.Add (pair ["enemyScout"]);
					para.tList.Add (pair ["enemyRally"]);
				}

				if (PlayerData.inst.allianceId == afd.OwnerAllianceID) {
					//My alliance fortress.
					if (AllianceBuildUtils.HasMyTroop (afd)) {
						para.tList.Add (pair ["fortresstroopcallback"]);
					} else {
						//add demolish button.
						para.tList.Add (pair ["demolishfortress"]);
					}
						
				} else {
					if (AllianceBuildUtils.HasTroop (afd))
						para.tList.Add (pair ["enemyAttack"]);
					else
						para.tList.Add (pair ["demolishfortress"]);
				}
			}
		}
	}


	/// <summary>
	/// Own-alliance storehouses in the Complete state offer retrieve, view, close and store.
	/// Own-alliance storehouses still under construction offer a build view, build and recall; a
	/// Freeze state shows only a toast and adds no buttons. Other alliances' storehouses offer only
	/// an info box leading to the alliance view.
	/// </summary>
	void GenerateAllianceWarehouseCircleButtons(TileData tile, KingdomCirclePara para, Dictionary<string, CityCircleBtnPara> pair)
	{
		DB.AllianceWareHouseData awhd = tile.WareHouseData;
		if (awhd != null) {

			if (awhd.AllianceId == PlayerData.inst.allianceId) {
				if (awhd.CurrentState == DB.AllianceWareHouseData.State.Complete) {

					DB.AllianceWareHouseData.ResourceData myselfWarehouseResource = awhd.getResourceDataByUserId (PlayerData.inst.uid);
					// Retrieve is flagged by whether the player has any weight stored here; the
					// same condition is checked again inside the click handler, which otherwise
					// shows the no-resources toast.
					bool canfetch = myselfWarehouseResource.TotalWeight > 0;
					CityCircleBtnPara fetchButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_retrive", "id_retrieve", new EventDelegate (() => {
						if (canfetch) {
							AllianceWarehouseDlg.Parameter parameters = new AllianceWarehouseDlg.Parameter ();
							parameters.mode = AllianceWarehouseDlg.Mode.Takeback;
							parameters.buildingConfigId = awhd.ConfigId;
							UIManager.inst.OpenDlg ("Alliance/AllianceStorehouse", parameters, true, true, true);
						} else {
							UIManager.inst.toast.Show (ScriptLocalization.Get ("toast_alliance_storehouse_no_resources", true), null);
						}
					}), canfetch, "toast_alliance_storehouse_no_resources");
					para.tList.Add (fetchButton);

					CityCircleBtnPara viewButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate (() => {
						System.Collections.Hashtable paraData = new System.Collections.Hashtable ();
						paraData [NetApi.alliance_id.ToString ()] = awhd.AllianceId;
						MessageHub.inst.GetPortByAction ("Alliance:getAllianceMemberInfo").SendRequest (paraData, (bool ret, object data) => {
							if (ret) {
								AllianceWarehouseDetailDlg.Parameter parameters = new AllianceWarehouseDetailDlg.Parameter ();
								parameters.warehouesConfigId = awhd.ConfigId;
								UIManager.inst.OpenDlg ("Alliance/AllianceWarehouseDetailDlg", parameters, true, true, true);
							}
						}, true);
					}), true);
					para.tList.Add (viewButton);

					// The close button exists only while some resource is stored, and its flag is
					// whether the player passes IsR5Member.
					if (awhd.Resource.Count > 0) {
						CityCircleBtnPara closeButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_building_retract", "id_building_close", new EventDelegate (() => {
						    DB.ZoneBorderData zb = GetWareHouseAndHospitalZoneBorder(awhd.Location);
					       		// True only when the storehouse or one of its neighbour tiles lies
					       		// in one of the player's alliance zone borders and that zone's
					       		// fortress is not being attacked; only then is the removal
					       		// confirmation offered.
					       		bool hasenemy = zb != null && !Utils.IsSomeoneAttackingMyFortress(zb.FortressID);

					       		if (hasenemy) {
								GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData ("alliance_building_recycle_fund");
								MessageBoxWith2Buttons.Parameter parameters = new MessageBoxWith2Buttons.Parameter ();
								parameters.title = Utils.XLAT ("alliance_building_relocate_title");
								parameters.content = string.Format (Utils.XLAT ("alliance_building_close_storehouse_confirm_description"), gameConfigInfo.ValueInt);
								parameters.yes = Utils.XLAT ("id_uppercase_cancel");
								parameters.no = Utils.XLAT ("id_uppercase_confirm");
								parameters.yesCallback = () => {
									Hashtable postData = new Hashtable ();
									postData [NetApi.building_id.ToString ()] = tile.WareHouseData.WarehouseId;
									postData [NetApi.tile_type.ToString ()] = (int)tile.TileType;
									MessageHub.inst.GetPortByAction ("map:removeAllianceBuilding").SendRequest (postData, null, true);
								};

								UIManager.inst.OpenPopup ("MessageBoxWith2Buttons", parameters);
					       		} else {
								MessageBoxWith1Button.Parameter parameters = new MessageBoxWith1Button.Parameter ();
								parameters.Title = Utils.XLAT ("alliance_building_cannot_close_title");
								parameters.Content = Utils.XLAT ("alliance_building_cannot_close_description");
								parameters.Okay = Utils.XLAT ("id_uppercase_confirm");
							
								UIManager.inst.OpenPopup ("MessageBoxWith1Button", parameters);
					       		}
						}), Utils.IsR5Member (), "alliance_notice_leader_only_description");
					
						para.tList.Add (closeButton);
					}

					// Storing is flagged off while the player has any trade_warehouse march under
					// way.
					bool canstore = true;
					List<DB.MarchData> marchList = DBManager.inst.DB_March.GetMarchListByUserId (PlayerData.inst.uid);

					foreach (DB.MarchData marchData in marchList) {
						if (marchData.type == DB.MarchData.MarchType.trade_warehouse) {
							canstore = false;
							break;
						}
					}
					CityCircleBtnPara storeButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_store_resources", "id_store", new EventDelegate (() => {
						if (canstore) {
							AllianceWarehouseDlg.Parameter parameters = new AllianceWarehouseDlg.Parameter ();
							parameters.mode = AllianceWarehouseDlg.Mode.Store;
							parameters.buildingConfigId = awhd.ConfigId;
							UIManager.inst.OpenDlg ("Alliance/AllianceStorehouse", parameters, true, true, true);
						}
					}), canstore, "toast_alliance_storehouse_already_marching");
					para.tList.Add (storeButton);

				} else {
					if (awhd.CurrentState == DB.AllianceWareHouseData.State.Freeze) {
						UIManager.inst.toast.Show (ScriptLocalization.Get ("toast_alliance_storehouse_defense_too_low", true), null);
					} else {
						CityCircleBtnPara viewButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate (() => {
							AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount (tile.Location, TileType.AllianceWarehouse, () => {
								AllianceBuildingConstructDetailDlg.Parameter parameters = new AllianceBuildingConstructDetailDlg.Parameter ();
								parameters.type = TileType.AllianceWarehouse;
								parameters.cor = tile.Location;
								UIManager.inst.OpenDlg ("Alliance/AllianceBuildingConstructDetailDlg", parameters, true, true, true);

							}); 
						}), true);
						para.tList.Add (viewButton);
						para.tList.Add (pair ["buildfortress"]);

						bool hastroop = awhd.Troops.ContainsKey (PlayerData.inst.uid);
						if (hastroop) {
							para.tList.Add (pair ["fortresstroopcallback"]);
						}
					}
				}
			} else {
				CityCircleBtnPara viewButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate (() => {
					string title = ScriptLocalization.Get ("alliance_storehouse_title", true);
					string content = ScriptLocalization.Get ("alliance_storehouse_function_description", true);
					string yesString = ScriptLocalization.Get ("id_uppercase_alliance_info", true);

					UIManager.inst.ShowConfirmationBox (title, content, yesString, string.Empty,
						ChooseConfirmationBox.ButtonState.OK_CENTER, () => {
							System.Collections.Hashtable postData = new System.Collections.Hashtable ();
							postData [NetApi.alliance_id.ToString ()] = awhd.AllianceId;
							MessageHub.inst.GetPortByAction ("Alliance:getAllianceDetailInfo").SendRequest (postData, (bool ret, object data) => {
								if (ret) {
									AllianceJoinAndApplyDialog.Parameter parameters = new AllianceJoinAndApplyDialog.Parameter ();
									parameters.allianceData = DB.DBManager.inst.DB_Alliance.Get (awhd.AllianceId);
									parameters.justView = (PlayerData.inst.allianceId > 0);
									UIManager.inst.OpenDlg ("Alliance/AllianceJoinAndApplyDialog",
										parameters,
										true,
										true,
										true);
								}
							}, true);
					}, null, null);
							
				}), true);
				para.tList.Add (viewButton);
			}
		}
	}

	/// <summary>
	/// BuildingType 3 to 6 pick the title and click sound; these are the same type numbers that map
	/// to farm, sawmil, mine and house in AllAllianceBuildingPrefabNames. Any other type leaves the
	/// title empty.
	/// </summary>
	void GenerateAllianceSuperMineCircleButtons(TileData tile, KingdomCirclePara para, Dictionary<string, CityCircleBtnPara> pair)
	{
		DB.AllianceSuperMineData asmd = tile.SuperMineData;
		if (asmd != null) {
			string title = string.Empty;
			switch(asmd.BuildingType) {
			case 3:
				title = Utils.XLAT("alliance_resource_building_food_title");
				AudioManager.Instance.StopAndPlaySound("sfx_rural_click_farm");
				break;
			case 4:
				title = Utils.XLAT("alliance_resource_building_wood_title");
				AudioManager.Instance.StopAndPlaySound("sfx_rural_click_sawmill");
				break;
			case 5:
				title = Utils.XLAT("alliance_resource_building_ore_title");
				AudioManager.Instance.StopAndPlaySound("sfx_rural_click_mine");
				break;
			case 6:
				title = Utils.XLAT("alliance_resource_building_silver_title");
				AudioManager.Instance.StopAndPlaySound("sfx_rural_click_house");
				break;
			}

			if (asmd.AllianceId == PlayerData.inst.allianceId) {
				if (asmd.CurrentState == DB.AllianceSuperMineData.State.COMPLETE) {
					CityCircleBtnPara viewButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate (() => {
						AllianceBuildingGatherDetailDlg.Parameter parameter = new AllianceBuildingGatherDetailDlg.Parameter();
						parameter.buildingConfigId = asmd.ConfigId;
						parameter.cor = tile.Location;
						AllianceBuildUtils.LoadAllianceBuildingInfo(tile.Location, TileType.AllianceSuperMine, ()=>{UIManager.inst.OpenDlg("Alliance/AllianceBuildingGatherDetailDlg", parameter, true, true, true);});
					}), true);
					para.tList.Add (viewButton);

					bool hastroop = asmd.Troops.ContainsKey (PlayerData.inst.uid);
					List<DB.MarchData> marchlist = DBManager.inst.DB_March.GetMarchListByUserId (PlayerData.inst.uid);
					// A player with troops here gets recall. Otherwise gather is offered only if
					// none of their marches target any alliance super mine tile; a null march list
					// gives neither button.
					if (hastroop) {
						para.tList.Add (pair ["fortresstroopcallback"]);
					} else if (marchlist != null) {
						DB.MarchData result = marchlist.Find(x => { return m_MapData.GetReferenceAt (x.targetLocation) != null && m_MapData.GetReferenceAt (x.targetLocation).TileType == TileType.AllianceSuperMine;});
						if (result == null)
							para.tList.Add (pair ["gatherSuperMine"]);
					}
				} else {
					if (asmd.CurrentState == DB.AllianceSuperMineData.State.FREEZE) {
						UIManager.inst.toast.Show (ScriptLocalization.Get ("toast_alliance_storehouse_defense_too_low", true), null);
					} else {
						CityCircleBtnPara viewButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate (() => {
							AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount (tile.Location, TileType.AllianceSuperMine, () => {
								AllianceBuildingConstructDetailDlg.Parameter parameters = new AllianceBuildingConstructDetailDlg.Parameter ();
								parameters.type = TileType.AllianceSuperMine;
								parameters.cor = tile.Location;
								UIManager.inst.OpenDlg ("Alliance/AllianceBuildingConstructDetailDlg", parameters, true, true, true);
							}); 				
						}), true);
						para.tList.Add (viewButton);
						para.tList.Add (pair ["buildfortress"]);

						bool hastroop = asmd.Troops.ContainsKey (PlayerData.inst.uid);
						if (hastroop) {
							para.tList.Add (pair ["fortresstroopcallback"]);
						}
					}
				}
			} else {
				CityCircleBtnPara viewButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate (() => {
					string content = Utils.XLAT("alliance_resource_building_tip");
					string yesString = Utils.XLAT("id_uppercase_alliance_info");

					UIManager.inst.ShowConfirmationBox (title, content, yesString, string.Empty,
						ChooseConfirmationBox.ButtonState.OK_CENTER, () => {
							System.Collections.Hashtable postData = new System.Collections.Hashtable ();
							postData[NetApi.alliance_id.ToString ()] = asmd.AllianceId;
							MessageHub.inst.GetPortByAction ("Alliance:getAllianceDetailInfo").SendRequest (postData, (bool ret, object data) => {
								if (ret) {
									AllianceJoinAndApplyDialog.Parameter parameters = new AllianceJoinAndApplyDialog.Parameter ();
									parameters.allianceData = DB.DBManager.inst.DB_Alliance.Get (asmd.AllianceId);
									parameters.justView = (PlayerData.inst.allianceId > 0);
									UIManager.inst.OpenDlg ("Alliance/AllianceJoinAndApplyDialog",
										parameters,
										true,
										true,
										true);
								}
							}, true);
					}, null, null);
							
				}), true);
				para.tList.Add (viewButton);
			}
		}
	}

	/// <summary>
	/// UpdateAllianceBossData only sends a request, so the buttons below are built from the boss
	/// state already in the local DB, not from its reply.
	/// </summary>
	void GenerateAlliancePortalCircleButtons(TileData tile, KingdomCirclePara para, Dictionary<string, CityCircleBtnPara> pair)
	{
		DB.AlliancePortalData apd = tile.PortalData;
		if (apd != null) {
			if (apd.AllianceId == PlayerData.inst.allianceId) {
				UpdateAllianceBossData ();
				CityCircleBtnPara FortressDetailBtn = new CityCircleBtnPara(AtlasType.Gui_2, "icon_portal_history", "id_portal_history", new EventDelegate(() => {
					UIManager.inst.OpenPopup("Alliance/AllianceBossHistoryPopup", null);
				}), true);
				para.tList.Add(FortressDetailBtn);

				CityCircleBtnPara PortalInfoBtn = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_description", "kingdom_resource_info", new EventDelegate(() => {
					UIManager.inst.OpenPopup("Alliance/AlliancePortalInfoPopup", null);
				}), true);
				para.tList.Add(PortalInfoBtn);

				if (apd.CurrentState == DB.AlliancePortalData.State.COMPLETE) {
					DB.AlliancePortalData.BossSummonState state = AllianceBuildUtils.GetAlliancePortalBossSummonState ();
					// When the boss is ready to rally, a rally button replaces the trial button.
					// Otherwise the trial button opens the trial list if the boss can be activated
					// or the portal's energy has reached the configured maximum, and the donate
					// popup if not.
					if (state == DB.AlliancePortalData.BossSummonState.ACTIVATED_TO_RALLY) {
						para.tList.Add (pair["enemyAllianceBossRally"]);
					} else {
						CityCircleBtnPara BossTrialBtn = new CityCircleBtnPara(AtlasType.Gui_2, "icon_alliance_boss_trial", "id_open", new EventDelegate(() => {
							if (state == DB.AlliancePortalData.BossSummonState.CAN_ACTIVATE) {
								UIManager.inst.OpenDlg ("Alliance/AllianceBossTrialListDlg", null, true, true, true);
							} else {	
								int needEnergy = ConfigManager.inst.DB_GameConfig.GetData ("alliance_boss_donate_energy_max").ValueInt;

								if (apd.CurrentEnergy >= needEnergy) {
									UIManager.inst.OpenDlg ("Alliance/AllianceBossTrialListDlg", null, true, true, true);
								} else {
									UIManager.inst.OpenPopup ("Alliance/AllianceBossDonatePopup", null);
								}
							}
						}), true);
						para.tList.Add(BossTrialBtn);
					}
				} else { // Unstarted, Building, Repairing, Broken, Demolishing
					CityCircleBtnPara ViewBtn = new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate(() => {
						AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount (tile.Location, TileType.AlliancePortal, () => {
							AllianceBuildingConstructDetailDlg.Parameter parameters = new AllianceBuildingConstructDetailDlg.Parameter ();
							parameters.type = TileType.AlliancePortal;
							parameters.cor = tile.Location;
							UIManager.inst.OpenDlg ("Alliance/AllianceBuildingConstructDetailDlg", parameters, true, true, true);
						}); 
					}), true);
					para.tList.Add(ViewBtn);
					para.tList.Add (pair ["buildfortress"]);
					bool hastroop = apd.Troops.ContainsKey(PlayerData.inst.uid);
					if (hastroop) {
						para.tList.Add (pair ["fortresstroopcallback"]);
					}
				}
			} else {
				//Information only if not my alliance
				CityCircleBtnPara ViewPortalInfo = new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_view", "id_view_features", new EventDelegate (() => {
					string title = Utils.XLAT ("alliance_portal_uppercase_name");
					string content = Utils.XLAT ("alliance_portal_description");
					string YesText = Utils.XLAT ("id_uppercase_alliance_info");
					UIManager.inst.ShowConfirmationBox (title, content, YesText, string.Empty,
						ChooseConfirmationBox.ButtonState.OK_CENTER, () => {
							System.Collections.Hashtable postData = new System.Collections.Hashtable ();
							postData [NetApi.alliance_id.ToString ()] = apd.AllianceId;
							MessageHub.inst.GetPortByAction ("Alliance:getAllianceDetailInfo").SendRequest (postData, (bool ret, object data) => {
								if (ret) {
									AllianceJoinAndApplyDialog.Parameter parameters = new AllianceJoinAndApplyDialog.Parameter ();
									parameters.allianceData = DB.DBManager.inst.DB_Alliance.Get (apd.AllianceId);
									parameters.justView = (PlayerData.inst.allianceId > 0);
									UIManager.inst.OpenDlg ("Alliance/AllianceJoinAndApplyDialog",
										parameters,
										true,
										true,
										true);
								}
							}, true);
					}, null, null);
				}), true);
				para.tList.Add (ViewPortalInfo);
			}
		}
	}

	/// <summary>
	/// Checks the main tile and three neighbours in order: (X-1, Y+1), (X+1, Y+1) and (X, Y+2). For
	/// main (10, 20) that is (10, 20), (9, 21), (11, 21), (10, 22). The first zone border
	/// containing one of them is returned, or null if none do.
	/// </summary>
	DB.ZoneBorderData GetWareHouseAndHospitalZoneBorder(Coordinate mainPoint)
	{
		//This may be modified if spec changed
		Coordinate p0 = mainPoint;
		Coordinate p1 = new Coordinate (mainPoint.K, mainPoint.X - 1, mainPoint.Y + 1);
		Coordinate p2 = new Coordinate (mainPoint.K, mainPoint.X + 1, mainPoint.Y + 1);
		Coordinate p3 = new Coordinate (mainPoint.K, mainPoint.X, mainPoint.Y + 2);

		DB.ZoneBorderData result = Contains(p0);
		if (result != null) return result;

		result = Contains (p1);
		if (result != null) return result;

		result = Contains (p2);
		if (result != null) return result;

		result = Contains (p3);
		if (result != null) return result;

		return null;
	}

	/// <summary>
	/// Refetches the player's alliance zone borders on each call and returns the first one whose
	/// area contains the point.
	/// </summary>
	DB.ZoneBorderData Contains(Coordinate p2)
	{
		List<DB.ZoneBorderData> list = DB.DBManager.inst.DB_ZoneBorder.GetZoneBordersByAllianceID (PlayerData.inst.allianceId);
		for (int i = 0; i < list.Count; i++) {
			DB.ZoneBorderData area = list[i];
			if (area.Contains (p2))
				return area;
		}
			
		return null;
	}

	/// <summary>
	/// Same layout as the storehouse. A complete own hospital offers view, close (only while
	/// injured troops exist) and heal. An unfinished own hospital offers a build view, build and
	/// recall. Other alliances' hospitals offer an info box leading to the alliance view.
	/// </summary>
	void GenerateHospitalCircleButtons(TileData tile, KingdomCirclePara para, Dictionary<string, CityCircleBtnPara> pair)
	{
		DB.AllianceHospitalData hospitalData = tile.HospitalData;
		if (hospitalData != null) {
			if (hospitalData.AllianceID == PlayerData.inst.allianceId) {
				if (hospitalData.CurrentState == DB.AllianceHospitalData.State.COMPLETE) {
					CityCircleBtnPara viewButton = new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate(() => {
						System.Collections.Hashtable postData = new System.Collections.Hashtable ();
						postData [NetApi.alliance_id.ToString ()] = hospitalData.AllianceID;
						MessageHub.inst.GetPortByAction ("Alliance:getAllianceMemberInfo").SendRequest (postData, (bool ret, object data) => {
							if (ret) {
								AllianceHospitalDetailDialog.Parameter parameters = new AllianceHospitalDetailDialog.Parameter ();
								parameters.tileData = tile;
								parameters.hospitalData = hospitalData;
								UIManager.inst.OpenDlg ("Alliance/AllianceHospitalDetailDialog", parameters, true, true, true);
							}
						}, true);
					}), true);
					para.tList.Add(viewButton);

					if (hospitalData.InjuredTroops.Count > 0) {
						CityCircleBtnPara closeButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_building_retract", "id_building_close", new EventDelegate (() => {
							DB.ZoneBorderData zb = GetWareHouseAndHospitalZoneBorder(hospitalData.Location);
							bool hasenemy = zb != null && !Utils.IsSomeoneAttackingMyFortress(zb.FortressID);

							if (hasenemy) {
								GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData ("alliance_building_recycle_fund");
								MessageBoxWith2Buttons.Parameter parameters = new MessageBoxWith2Buttons.Parameter ();
								parameters.title = Utils.XLAT ("alliance_building_relocate_title");
								parameters.content = string.Format (Utils.XLAT ("alliance_building_close_hospital_confirm_description"), gameConfigInfo.ValueInt);
								parameters.yes = Utils.XLAT ("id_uppercase_cancel");
								parameters.no = Utils.XLAT ("id_uppercase_confirm");
								parameters.yesCallback = () => {
									Hashtable postData = new Hashtable ();
									postData [NetApi.building_id.ToString ()] = tile.HospitalData.BuildingID;
									postData [NetApi.tile_type.ToString ()] = (int)tile.TileType;
									MessageHub.inst.GetPortByAction ("map:removeAllianceBuilding").SendRequest (postData, null, true);
								};

								UIManager.inst.OpenPopup ("MessageBoxWith2Buttons", parameters);
							} else {
								MessageBoxWith1Button.Parameter parameters = new MessageBoxWith1Button.Parameter ();
								parameters.Title = Utils.XLAT ("alliance_building_cannot_close_title");
								parameters.Content = Utils.XLAT ("alliance_building_cannot_close_description");
								parameters.Okay = Utils.XLAT ("id_uppercase_confirm");

								UIManager.inst.OpenPopup ("MessageBoxWith1Button", parameters);
							}
						}), Utils.IsR5Member (), "alliance_notice_leader_only_description");

						para.tList.Add (closeButton);
					}

					CityCircleBtnPara healButton = new CityCircleBtnPara(AtlasType.Gui_2, "icon_alliance_heal", "id_alliance_heal", new EventDelegate(() => {
						UIManager.inst.OpenDlg("Alliance/AllianceHospitalHealDlg", null, true, true, true);
					}), true);
					para.tList.Add(healButton);
				} else { //Unstarted, Building, Repairing, Broken, Demolishing
					CityCircleBtnPara viewButton = new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate(() => {
						AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount(tile.Location, TileType.AllianceHospital, ()=>{
							AllianceBuildingConstructDetailDlg.Parameter parameters = new AllianceBuildingConstructDetailDlg.Parameter();
							parameters.type = TileType.AllianceHospital;
							parameters.cor = tile.Location;
							UIManager.inst.OpenDlg ("Alliance/AllianceBuildingConstructDetailDlg", parameters, true, true, true);

						});
					}), true);
					para.tList.Add(viewButton);

					para.tList.Add (pair ["buildfortress"]);

					bool hastroop = hospitalData.Troops.ContainsKey(PlayerData.inst.uid);
					if (hastroop) {
						para.tList.Add (pair ["fortresstroopcallback"]);
					}
				}
			} else {
				//Information only if not my alliance
				CityCircleBtnPara ViewHospitalInfo = new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_view", "id_view_features", new EventDelegate (() => {
					string title = Utils.XLAT ("alliance_hospital_uppercase_name");
					string content = Utils.XLAT ("alliance_hospital_features_description");
					string yesString = Utils.XLAT ("id_uppercase_alliance_info");
					UIManager.inst.ShowConfirmationBox (title, content, yesString, string.Empty,
						ChooseConfirmationBox.ButtonState.OK_CENTER, () => {
							System.Collections.Hashtable postData = new System.Collections.Hashtable ();
							postData [NetApi.alliance_id.ToString ()] = hospitalData.AllianceID;
							MessageHub.inst.GetPortByAction ("Alliance:getAllianceDetailInfo").SendRequest (postData, (bool ret, object data) => {
								if (ret) {
									AllianceJoinAndApplyDialog.Parameter parameters = new AllianceJoinAndApplyDialog.Parameter ();
									parameters.allianceData = DB.DBManager.inst.DB_Alliance.Get (hospitalData.AllianceID);
									parameters.justView = (PlayerData.inst.allianceId > 0);
									UIManager.inst.OpenDlg ("Alliance/AllianceJoinAndApplyDialog",
										parameters,
										true,
										true,
										true);
								}
							}, true);
					}, null, null);
				}), true);
				para.tList.Add (ViewHospitalInfo);
			}
		}
	}

	void OpenHospitalBuildDlg()
	{

	}

	/// <summary>
	/// An own temple that is unComplete or building gets construction details and build. An own
	/// temple in any other state gets defend details, then, only in the player's current world,
	/// spells, garrison, power-up, repair or rally and attack by state. Other alliances' temples
	/// get construction details and, locally, scout and rally, recall, demolish or attack by owner
	/// and troops.
	/// </summary>
	void GenerateAllianceTempleCircleButtons(TileData tile, KingdomCirclePara para, Dictionary<string, CityCircleBtnPara> pair)
	{
		DB.AllianceTempleData atd = tile.TempleData;
		if (atd != null) {
			if (atd.allianceId == PlayerData.inst.allianceId) {
				if ("unComplete" == atd.State || "building" == atd.State) {
					CityCircleBtnPara viewButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate (() => {
						AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount (tile.Location, TileType.AllianceTemple, () => {
							AllianceBuildingConstructDetailDlg.Parameter parameters = new AllianceBuildingConstructDetailDlg.Parameter ();
							parameters.type = TileType.AllianceTemple;
							parameters.cor = tile.Location;
							UIManager.inst.OpenDlg ("Alliance/AllianceBuildingConstructDetailDlg", parameters, true, true, true);

						}); 
					}), true);
					para.tList.Add (viewButton);
					para.tList.Add (pair ["buildfortress"]);

				} else {
					CityCircleBtnPara viewButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate (() => {
						AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount (tile.Location, TileType.AllianceTemple, () => {
							AllianceBuildingDefendDetailDlg.Parameter parameters = new AllianceBuildingDefendDetailDlg.Parameter ();
							parameters.type = TileType.AllianceTemple;
							parameters.cor = tile.Location;
							UIManager.inst.OpenDlg ("Alliance/AllianceBuildingDefendDetailDlg", parameters, true, true, true);
						}); 					
					}), true);
					para.tList.Add (viewButton);

					// Returning here also skips the troop recall check after the inner branches.
					if (IsForeigner () || tile.Location.K != PlayerData.inst.userData.current_world_id) //It is not local tile
						return;

					if ("demolishing" != atd.State) {
						CityCircleBtnPara spellButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_spell", "id_spells", new EventDelegate (() => {
							UIManager.inst.OpenDlg ("Alliance/AllianceTempleSkillDlg");
						}), true);
						para.tList.Add (spellButton);
					}

					if (AllianceBuildUtils.IsFullDurability (atd)) {
						CityCircleBtnPara garrisonButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_fort_guard", "id_garrison", new EventDelegate (() => {
							PVPSystem.Instance.Controller.ReinforceCurTile ();
						}), true);
						para.tList.Add (garrisonButton);

						// The power-up button appears only while a current power-up skill exists
						// and the temple is at full durability.
						DB.AllianceMagicData data = DB.DBManager.inst.DB_AllianceMagic.GetCurrentPowerUpSkill ();
						if (data != null) {
							CityCircleBtnPara buffButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_spell_charge", "id_spell_charge", new EventDelegate (() => {
								UIManager.inst.OpenPopup ("Alliance/DragonAltarPowerUpPopup");
							}), true);
							para.tList.Add (buffButton);
						}
					}else if ("building" == atd.State || "unComplete" == atd.State) {
						para.tList.Add (pair ["buildfortress"]);
					} else if ("repairing" == atd.State || "broken" == atd.State) {
						para.tList.Add (pair ["repairfortress"]);

					} else if ("demolishing" == atd.State) {
						para.tList.Add (pair ["enemyRally"]);
						para.tList.Add (pair ["enemyAttack"]);
					}
				}

				// Own-alliance temples add recall whenever the player has troops inside, unless
				// the early return above was taken.
				bool hastroop = atd.Troops.ContainsKey (PlayerData.inst.uid);
				if (hastroop) {
					para.tList.Add (pair ["fortresstroopcallback"]);
				}
			} else {
				CityCircleBtnPara viewButton = new CityCircleBtnPara (AtlasType.Gui_2, "icon_fort_view", "id_view_details", new EventDelegate (() => {
					AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount (tile.Location, TileType.AllianceTemple, () => {
						AllianceBuildingConstructDetailDlg.Parameter parameters = new AllianceBuildingConstructDetailDlg.Parameter ();
						parameters.type = TileType.AllianceTemple;
						parameters.cor = tile.Location;
						UIManager.inst.OpenDlg ("Alliance/AllianceBuildingConstructDetailDlg", parameters, true, true, true);

					}); 					
				}), true);
				para.tList.Add (viewButton);

				if (IsForeigner () || tile.Location.K != PlayerData.inst.userData.current_world_id) //It is not local tile
					return;

				if (!atd.Troops.ContainsKey (PlayerData.inst.uid)) {
					para.tList.Add (pair ["enemyScout"]);
					para.tList.Add (pair ["enemyRally"]);
				}

				if (PlayerData.inst.allianceId == atd.OwnerAllianceID) {
					//My alliance fortress.
					if (atd.Troops.ContainsKey (PlayerData.inst.uid)) {
						para.tList.Add (pair ["fortresstroopcallback"]);
					} else {
						//add demolish button.
						para.tList.Add (pair ["demolishfortress"]);
					}
				} else {
					// Temples not owned by the player's alliance offer attack while any troops are
					// inside and demolish when none are.
					if (atd.Troops.Count > 0)
						para.tList.Add (pair ["enemyAttack"]);
					else
						para.tList.Add (pair ["demolishfortress"]);
				}
			}
		}
	}

	/// <summary>
	/// Plays the click sound, then stops without buttons when there is no wonder data or when an
	/// unOpen wonder has passed its state change time. Fighting wonders give attack, occupy or
	/// rally buttons by alliance and owner, only to players whose city is in that kingdom.
	/// Protected wonders give titles, treasury and, for kings, settings. The final kingdom-event
	/// button is added only when the tile is in the player's own world and no earlier return was
	/// taken.
	/// </summary>
	void GenerateWonderCircleButtons(TileData tile, KingdomCirclePara para, Dictionary<string, CityCircleBtnPara> pair)
	{
		AudioManager.Instance.PlaySound("sfx_kingdom_map_click_wonder",false);

		DB.WonderData wd = DBManager.inst.DB_Wonder.Get(tile.Location.K);
		if (wd == null)
			return;
		if (NetServerTime.inst.ServerTimestamp > wd.StateChangeTime && wd.State == "unOpen") {
			return;
		}

		CityCircleBtnPara FortressDetailBtn;
		FortressDetailBtn = new CityCircleBtnPara (AtlasType.Gui_2, "icon_avalon_state", "id_throne_status", new EventDelegate (() => {
			WonderStatePopup.Parameter param = new WonderStatePopup.Parameter();
			param.worldId = wd.WORLD_ID;
			UIManager.inst.OpenPopup("Wonder/KingdomStatePopup", param);
		}), true);

		para.tList.Add(FortressDetailBtn);

		if ("fighting" == wd.State) {
			DB.CityData city = DBManager.inst.DB_City.GetByUid (PlayerData.inst.uid);
			if (city.cityLocation.K != tile.Location.K) {
				return;
			}
			// Players without an alliance get an attack or occupy button that only shows a toast,
			// chosen by whether the wonder already has an owner alliance.
			if (PlayerData.inst.allianceId == 0) {
				if (wd.OWNER_ALLIANCE_ID != 0) {
					para.tList.Add (new CityCircleBtnPara (AtlasType.Gui_2, "icon_kingdom_attack", "kingdom_city_player_attack", new EventDelegate (() => {
						UIManager.inst.toast.Show (ScriptLocalization.Get ("toast_throne_attack_need_alliance", true), null, 4f, false);
					}), true));
				} else {
					para.tList.Add (new CityCircleBtnPara (AtlasType.Gui_2, "icon_kingdom_attack", "kingdom_tile_occupy", new EventDelegate (() => {
						UIManager.inst.toast.Show (ScriptLocalization.Get ("toast_throne_miniwonder_need_alliance", true), null, 4f, false);
					}), true));
				}
			} else {
				// The player's own alliance holds it or no alliance does: an owned wonder gets
				// troop details, rally and reinforce, while an unowned one gets rally and
				// zhanlingWonder.
				if (wd.OWNER_ALLIANCE_ID == PlayerData.inst.allianceId || wd.OWNER_ALLIANCE_ID == 0) {
					if (wd.OWNER_ALLIANCE_ID != 0) {
						CityCircleBtnPara toggleCurrentReinforcement = new CityCircleBtnPara (AtlasType.Gui_2, "icon_troop_details", "id_troop_details", new EventDelegate (() => {
							WonderUtils.LoadWonderMaxTroopCount (wd.WORLD_ID, (long capacity) => {
								UIManager.inst.OpenPopup ("Wonder/KingdomWarMarchPopup", new KingdomWarMarchPopup.Parameter { tileData = tile, troopCapacity = capacity });
							});
						}), true);
						para.tList.Add (toggleCurrentReinforcement);

						CityCircleBtnPara rallyCurrentWonder = new CityCircleBtnPara (AtlasType.Gui_2, "icon_rally", "id_appointed_lords", new EventDelegate (PVPSystem.Instance.Controller, "RallyCurTile"), true);
						para.tList.Add (rallyCurrentWonder);

						para.tList.Add (pair ["allyReinforce"]);
					} else {
						para.tList.Add (pair ["enemyRally"]);
						para.tList.Add (pair ["zhanlingWonder"]);
					}

					if (wd.Troops != null) {
						bool hastroop = wd.Troops.ContainsKey (PlayerData.inst.uid);
						if (hastroop) {
							para.tList.Add (pair ["fortresstroopcallback"]);
						}
					}
				} else {
					para.tList.Add (pair ["enemyScout"]);
					para.tList.Add (pair ["enemyRally"]);
					para.tList.Add (pair ["enemyAttack"]);
				}
			}
		} else if("protected" == wd.State) {
			CityCircleBtnPara kingOption = new CityCircleBtnPara (AtlasType.Gui_2, "icon_officical_position", "id_titles", new EventDelegate (() => {
				Utils.ShowKingdomTitleDetail (tile.Location.K, 0L);
			}), true);
			para.tList.Add (kingOption);

			CityCircleBtnPara treasuryOption = new CityCircleBtnPara(AtlasType.Gui_2, "icon_national_treasury", "id_treasury", new EventDelegate(()=> {
				WonderUtils.ShowKingdomTreasury(tile.Location.K);
			}), true);
			para.tList.Add(treasuryOption);
			// Kingdom settings appear for the local king or for the high lord or temporary high
			// lord of the king alliance (see IsLocalTempKing).
			bool is_king = IsLocalKing(tile) || IsLocalTempKing ( tile); 
			if(is_king) {
				CityCircleBtnPara settingsOption = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_settings", "id_king_settings", new EventDelegate(()=> {
					UIManager.inst.OpenDlg ("Wonder/KingdomSettingDlg", new WonderSettingDlg.Parameter{kingdomId = tile.Location.K}, true, true, true);
				}), true);
				para.tList.Add(settingsOption);
			}
		}

		if (tile.Location.K == PlayerData.inst.userData.world_id) {
			CityCircleBtnPara fireEvent = new CityCircleBtnPara (AtlasType.Gui_2, "icon_pit_explore_entry", "id_fire_kingdom_event", new EventDelegate (() => {
				PitExplorePayload.Instance.ShowPitActivityScene ();
			}), true);
			para.tList.Add (fireEvent);
		}
	}

	/// <summary>
	/// Same rules as GenerateWonderCircleButtons, scoped to one tower through its TOWER_ID; there
	/// is no kingdom-event button.
	/// </summary>
	void GenerateWonderTowerCircleButtons(TileData tile, KingdomCirclePara para, Dictionary<string, CityCircleBtnPara> pair)
	{
		AudioManager.Instance.PlaySound("sfx_kingdom_map_click_miniwonder",false);

		DB.WonderTowerData wtd = tile.WonderTowerData;
		if (wtd == null)
			return;
		if (NetServerTime.inst.ServerTimestamp > wtd.StateChangeTime && wtd.State == "unOpen") {
			return;
		}
		CityCircleBtnPara FortressDetailBtn = new CityCircleBtnPara(AtlasType.Gui_2, "icon_avalon_state", "id_throne_status", new EventDelegate(() => {
			WonderStatePopup.Parameter param = new WonderStatePopup.Parameter();
			param.worldId = wtd.WORLD_ID;
			param.townerId = wtd.TOWER_ID;
			UIManager.inst.OpenPopup("Wonder/KingdomStatePopup", param);
		}), true);
		para.tList.Add(FortressDetailBtn);

		if ("fighting" == wtd.State) {
			DB.CityData city = DBManager.inst.DB_City.GetByUid (PlayerData.inst.uid);
			if (city.cityLocation.K != tile.Location.K) {
				return;
			}
			if (PlayerData.inst.allianceId == 0) {
				if (wtd.OWNER_ALLIANCE_ID != 0) {
					para.tList.Add (new CityCircleBtnPara (AtlasType.Gui_2, "icon_kingdom_attack", "kingdom_city_player_attack", new EventDelegate (() => {
						UIManager.inst.toast.Show (ScriptLocalization.Get ("toast_throne_attack_need_alliance", true), null, 4f, false);
					}), true));
				} else {
					para.tList.Add (new CityCircleBtnPara (AtlasType.Gui_2, "icon_kingdom_attack", "kingdom_tile_occupy", new EventDelegate (() => {
						UIManager.inst.toast.Show (ScriptLocalization.Get ("toast_throne_miniwonder_need_alliance", true), null, 4f, false);
					}), true));
				}
			} else {
				if (wtd.OWNER_ALLIANCE_ID == PlayerData.inst.allianceId || wtd.OWNER_ALLIANCE_ID == 0) {
					if (wtd.OWNER_ALLIANCE_ID != 0) {
						CityCircleBtnPara toggleCurrentReinforcement = new CityCircleBtnPara (AtlasType.Gui_2, "icon_troop_details", "march_troops", new EventDelegate (() => {
							WonderUtils.LoadWonderTowerMaxTroopCount (wtd.WORLD_ID, wtd.TOWER_ID, (long capacity) => {
								UIManager.inst.OpenPopup ("Wonder/KingdomWarMarchPopup", new KingdomWarMarchPopup.Parameter { tileData = tile, troopCapacity = capacity });
							});
						}), true);
						para.tList.Add (toggleCurrentReinforcement);

						CityCircleBtnPara rallyCurrentWonder = new CityCircleBtnPara (AtlasType.Gui_2, "icon_rally", "id_appointed_lords", new EventDelegate (PVPSystem.Instance.Controller, "RallyCurTile"), true);
						para.tList.Add (rallyCurrentWonder);

						para.tList.Add (pair ["allyReinforce"]);
					} else {
						para.tList.Add (pair ["enemyRally"]);
						para.tList.Add (pair ["zhanlingWonder"]);
					}

					if (wtd.Troops != null) {
						bool hastroop = wtd.Troops.ContainsKey (PlayerData.inst.uid);
						if (hastroop) {
							para.tList.Add (pair ["fortresstroopcallback"]);
						}
					}
				} else {
					para.tList.Add (pair ["enemyScout"]);
					para.tList.Add (pair ["enemyRally"]);
					para.tList.Add (pair ["enemyAttack"]);
				}
			}
		}else if("protected" == wtd.State) {
			CityCircleBtnPara kingOption = new CityCircleBtnPara (AtlasType.Gui_2, "icon_officical_position", "id_titles", new EventDelegate (() => {
				Utils.ShowKingdomTitleDetail (tile.Location.K, 0L);
			}), true);

			para.tList.Add (kingOption);

			CityCircleBtnPara treasuryOption = new CityCircleBtnPara(AtlasType.Gui_2, "icon_national_treasury", "id_treasury", new EventDelegate(()=> {
				WonderUtils.ShowKingdomTreasury(tile.Location.K);
			}), true);
			para.tList.Add(treasuryOption);
			bool is_king = IsLocalKing(tile) || IsLocalTempKing ( tile); 
			if(is_king) {
				CityCircleBtnPara settingsOption = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_settings", "id_king_settings", new EventDelegate(()=> {
					UIManager.inst.OpenDlg ("Wonder/KingdomSettingDlg", new WonderSettingDlg.Parameter{kingdomId = tile.Location.K}, true, true, true);
				}), true);
				para.tList.Add(settingsOption);
			}
		}
	}

	/// <summary>
	/// True only when the tile is in the player's own world and the user data flags the player as
	/// king.
	/// </summary>
	private bool IsLocalKing(TileData tile)
	{
		if(PlayerData.inst.userData.world_id != tile.Location.K) {
			return false;
		}
		return PlayerData.inst.userData.IsKing;
	}

	/// <summary>
	/// For a tile in the player's own world, when the wonder names a king alliance but no king user
	/// and that alliance is the player's, the player counts as temporary king if they are the
	/// alliance's high lord or temporary high lord.
	/// </summary>
	private bool IsLocalTempKing(TileData tile)
	{
		if(PlayerData.inst.userData.world_id != tile.Location.K) {
			return false;
		}
		DB.WonderData wd = DBManager.inst.DB_Wonder.Get(tile.Location.K);
		if (wd.KING_ALLIANCE_ID != 0 && 
			wd.KING_UID == 0 &&
			wd.KING_ALLIANCE_ID == PlayerData.inst.allianceId) 
		{
			long king_uid = 0;
			DB.AllianceMemberData highLord = PlayerData.inst.allianceData.GetHighLord();
			if (highLord != null)
			{
				king_uid = highLord.uid;
			}

			long tempking_uid = 0;
			DB.AllianceMemberData tempHighLord = PlayerData.inst.allianceData.GetTempHighLord ();
			if (tempHighLord != null)
			{
				tempking_uid = tempHighLord.uid;
			}
			if (king_uid == PlayerData.inst.uid ||
				tempking_uid == PlayerData.inst.uid ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sends the selected tile's K, X and Y. It needs a circle to have set SelectedTile first, and
	/// the request is sent without a reply handler.
	/// </summary>
	public void OnTakeBackFortress()
	{
		System.Collections.Hashtable postData = new System.Collections.Hashtable ();
		postData [NetApi.k.ToString ()] = SelectedTile.Location.K;
		postData [NetApi.x.ToString ()] = SelectedTile.Location.X;
		postData [NetApi.y.ToString ()] = SelectedTile.Location.Y;
		MessageHub.inst.GetPortByAction ("Map:takeBackAllianceFortress").SendRequest (postData, null, true);
	}

	/// <summary>
	/// Only the four resource types and pit mines get a click sound here; other tile types play
	/// theirs inside ShowCircleAt's switch.
	/// </summary>
	private void PlaySound(TileType tileType) 
	{
		switch (tileType) {
			case TileType.Resource1: // food
				AudioManager.Instance.PlaySound ("sfx_rural_click_farm", false);
				break;

			case TileType.Resource2: // wood
				AudioManager.Instance.PlaySound ("sfx_rural_click_sawmill", false);
				break;

			case TileType.Resource3: // ore
				AudioManager.Instance.PlaySound ("sfx_rural_click_mine", false);
				break;

			case TileType.Resource4: // silver
				AudioManager.Instance.PlaySound ("sfx_rural_click_house", false);
				break;


			case TileType.PitMine:
				AudioManager.Instance.PlaySound ("sfx_city_hero_altar", false);
				break;
		}
	}

	/// <summary>
	/// Moves the camera's look point by tilePosition minus offset, smoothly. From look (0, 0), tile
	/// (100, 50) and offset (30, 10), the target is (70, 40).
	/// </summary>
	public void Goto(Vector3 tilePosition, Vector3 offset) {
		Vector3 target = UIManager.inst.tileCamera.GetLookPosition () + tilePosition -offset;
		TileCamera cam = UIManager.inst.tileCamera;
		cam.SetTargetLookPosition(target, true);

	}

	/// <summary>
	/// Moves the map so the tile lands under a 2D UI widget. The widget's viewport position is
	/// projected onto the map plane and used as the offset for Goto. The camera position is saved
	/// first so BackToOriStats can restore it, and while a saved position exists further calls
	/// return at once.
	/// </summary>
	public void FocusTile(Vector3 tilePosition,UIWidget tar, float zoom =0.0f)
	{
		if (m_CameraPara.isreord)
			return;
		TileCamera cam = UIManager.inst.tileCamera;
		Camera cc = cam.GetComponent<Camera> ();
		Vector3 wpos = cc.transform.position;
		Vector3 vpos = UIManager.inst.ui2DCamera.WorldToViewportPoint (tar.transform.position);
		Vector3 mpos = ConvertViewportPositionToWorldPosition (vpos);
		cc.transform.position = wpos;
		m_CameraPara.cwpos = wpos;
		m_CameraPara.isreord = true;
		Goto (tilePosition, mpos);
	}
	/// <summary>
	/// Does nothing while any dialog is open or when no position was saved; otherwise it clears the
	/// flag and glides the camera back to the position saved by FocusTile.
	/// </summary>
	public void BackToOriStats()
	{
		if (UIManager.inst.dialogStackCount != 0) {
			return;
		}

		if (!m_CameraPara.isreord)
			return;
		m_CameraPara.isreord = false;

		TileCamera cam = UIManager.inst.tileCamera;
		cam.SetTargetLookPosition (m_CameraPara.cwpos, true);
	}

	/// <summary>
	/// Blocked when the player's marches already use every march slot. Without a marketplace it
	/// opens the no-marketplace dialog. Otherwise it opens the trade popup for the selected city,
	/// with a tax rate rounded to two decimals and a load limit derived from the marketplace
	/// level's first benefit value.
	/// </summary>
	public void OnTrade()
	{
		if (DB.DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot) {
			GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage ();
		} else {

			int level = CityManager.inst.GetHighestBuildingLevelFor ("marketplace");
			if (level > 0) {
				BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData ("marketplace", level);
				CityData cityInfo = DBManager.inst.DB_City.Get (m_SelectedTile.CityID);
				AllianceSendResources.Parameter parameters = new AllianceSendResources.Parameter ();
				parameters.Uid = m_SelectedTile.OwnerID;

				// Starts from a base of 0 so the result is only what the calc_tradetax benefits
				// add; a computed 0.1234 becomes 0.12.
				float tax  = ConfigManager.inst.DB_BenefitCalc.GetFinalData(0f,"calc_tradetax");
				parameters.TaxPercent = Math.Round(tax,2);
				parameters.MaxResourceLoad = ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)buildingInfo.Benefit_Value_1, "calc_trade_capacity");
				parameters.TargetLocation = cityInfo.cityLocation;
				UIManager.inst.OpenPopup ("AllianceSendTradePopup", parameters);
			} else {
				UIManager.inst.OpenDlg ("NoMarketplaceDlg", null, true, true, true);
			}  
		}
	}

	public void OnShowGveInfo()
	{
		HideHighlight ();
		UIManager.inst.OpenPopup ("InfoKingdom", new InfoKingdom.Parameter{initIndex = 5});
	}

	/// <summary>
	/// Requests the activity state first and opens the entry dialog only if that request succeeds.
	/// </summary>
	public void OnShowFallenKnight()
	{
		HideHighlight ();

		RequestManager.inst.SendRequest("activity:getIntegralActivityState",null,(bool result, object orgSrc) => {
			if(!result){
				return;
			}
			UIManager.inst.OpenDlg("Activity/FallenKnightEntryDlg", new ActivityFallenKnightDlg.Params{internalId = ActivityManager.Intance.knightData.activityId}, true, true, true);

		}, true);
	}

	/// <summary>
	/// Loads the selected camp's details from the server, decodes them into a fresh GveCampData and
	/// opens the boss dialog. On failure the errno is read from the reply, defaulting to 0 when it
	/// cannot be parsed.
	/// </summary>
	public void OnGveAttack()
	{	
		HideHighlight ();
		Hashtable postData = new Hashtable ();
		postData [NetApi.k.ToString()] = m_SelectedTile.Location.K;
		postData [NetApi.x.ToString()] = m_SelectedTile.Location.X;
		postData [NetApi.y.ToString()] = m_SelectedTile.Location.Y;

		MessageHub.inst.GetPortByAction ("Map:loadGveCampInfo").SendRequest (postData, (bool ret, object orgData) => {
			if (ret) {
				DB.GveCampData gveCampData = new DB.GveCampData ();
				gveCampData.Decode (orgData);

				UIManager.inst.OpenDlg ("GvE/GveBossDetailDialog", new GveBossDetailDialog.Parameter{tileData=m_SelectedTile, gveCampData=gveCampData}, true, true, true);
			} else {
				Hashtable ht = orgData as Hashtable;
				if(ht != null && ht.ContainsKey("errno")){
					int errno = 0;
					int.TryParse(ht["errno"].ToString(),out errno);
					switch(errno){
					case 1200110:
						//refresh the block around the coordinate
						Utils.RefreshBlock(m_SelectedTile.Location);
						break;
					}
				}
			}
		}, true);
	}

	/// <summary>
	/// Sends a boss load for the player; a successful reply with data replaces the local alliance
	/// boss records, stamped with the current server time.
	/// </summary>
	private void UpdateAllianceBossData()
	{
		System.Collections.Hashtable postData = new System.Collections.Hashtable ();
		postData.Add (NetApi.uid.ToString (), PlayerData.inst.uid);
		MessageHub.inst.GetPortByAction("alliance:loadBoss").SendRequest (postData, (bool ret, object data) => {
			if (ret && data != null) {
				DB.DBManager.inst.DB_AllianceBoss.UpdateDatas(data as Hashtable, NetServerTime.inst.ServerTimestamp);
			}
		}, true);
	}
}
