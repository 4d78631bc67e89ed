/*
 * Drives a draggable placement preview on the world map: a four-tile diamond is moved by drag
 * gestures, each tile is tinted green or red by whether it may be occupied, and the action buttons
 * for the current TeleportMode are shown and enabled to match. InitCamera has to run before Setup,
 * because Setup positions the preview and immediately translates the camera. During a drag the
 * finger moves CityRoot freely, while UpdateGrids, also run every frame from Update, steps this
 * component's own transform onto the first matching snap collider. UpdateWorldCoords turns that
 * transform into the tile fields m_T, m_L, m_R and m_B. OnConfirmPressed and the server error
 * handlers read those fields, and TakeAction chooses the item use, purchase or placement request
 * by mode.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DB;

public class TeleportHighlight : MonoBehaviour
{
    /// <summary>
    /// Shop item ids go through the ItemBag shop calls (GetItemCountByShopID, GetShopItemPrice,
    /// CheckCanBuyShopItem, UseItemByShopItemID, BuyAndUseShopItem), while the two item_ ids go
    /// through GetItemCount and UseItem; each constant is only used with its own family of calls.
    /// </summary>
    public const string SHOPITEM_TELEPORT = "shopitem_targettele";
    public const string ALLIANCE_TELEPORT = "item_alliancetele";
    public const string FORTRESS_TELEPORT = "item_fortress_teleport";
    public const string KINGDOM_TELEPORT_BACK = "shopitem_excalibur_war_tele_back";
    /// <summary>
    /// Screen-space distance below which UpdateDragging treats a gesture as not having moved;
    /// MOVEMENT_TOLERANCE is instead an inset applied to the inner viewport in IsWalkCross.
    /// </summary>
    private const float POSITION_TOLERANCE = 0.001f;
    private const float MOVEMENT_TOLERANCE = 0.001f;
	/// <summary>
	/// UpdateWorldCoords indexes [0] and [1] of both rows with no checks, so each array needs at
	/// least two renderers. Row1[0] tints the top tile m_T, Row1[1] tints m_R, Row2[0] tints m_L
	/// and Row2[1] tints m_B.
	/// </summary>
	public SpriteRenderer[] Row1;
	public SpriteRenderer[] Row2;
	/// <summary>
	/// Grid cells tested every frame against Response's world position; the first one containing
	/// that point decides where this transform snaps.
	/// </summary>
	public BoxCollider2D[] Snap;
	/// <summary>
	/// Footprint collider used for three things: the hit test that starts a drag, the bounds that
	/// keep the camera following, and the point the camera centres on.
	/// </summary>
	public BoxCollider2D Response;
	/// <summary>
	/// CityRoot holds the spawned preview and follows the finger without snapping. The offset
	/// between CityOrigin and the matched snap collider is the step applied to this transform.
	/// </summary>
	public GameObject CityRoot;
	public GameObject CityOrigin;
	public UIButton CancelButton;
	public UIButton UseTeleport;
    public UIButton UseArtifactTeleport;
    public UIButton BuyAndUseTeleport;
	public UIButton UseAllianceTeleport;
    public UIButton UseAllianceFortressTeleport;
    public UIButton PlaceFortress;
    public UIButton KingdomTeleport;
	public UILabel Price;
	/// <summary>
	/// Multiplier for the drag delta while the footprint touches or passes an inner viewport edge.
	/// With 0.5, a finger move of 0.4 world units shifts the preview by 0.2.
	/// </summary>
	public float WALK_CROSS_FACTOR = 0.5f;
	/// <summary>
	/// World-unit insets removed from the camera viewport sides in GetViewport; the shrunken
	/// rectangle is what AdjustCamera and IsWalkCross keep the footprint inside.
	/// </summary>
	public float VIEWPORT_TOP = 1.0f;
	public float VIEWPORT_BOTTOM = 2.1f;
	public float VIEWPORT_LEFT = 1.5f;
	public float VIEWPORT_RIGHT = 1.5f;
	public delegate void OnCancelCallback ();
	public OnConfirmCallback OnConfirm;
	public OnCancelCallback OnCancel;
	/// <summary>
	/// Top tile of the footprint in world coordinates, recomputed from this transform in
	/// UpdateWorldCoords; m_L, m_R and m_B are fixed offsets from it.
	/// </summary>
	private WorldCoordinate m_T;
	private WorldCoordinate m_L;
	private WorldCoordinate m_R;
	private WorldCoordinate m_B;
	/// <summary>
	/// Only true when the drag began on the Response collider, so drags that start elsewhere leave
	/// the preview alone.
	/// </summary>
	private bool m_Dragging;
	/// <summary>
	/// World hit point of the previous drag sample. Each step's delta is measured from here, not
	/// from the clamped preview position.
	/// </summary>
	private Vector3 m_LastCursorPosition;
	private Vector2 m_LastScreenPosition;
	private TileCamera m_TileCamera;
	private TeleportMode m_TeleportMode;
	private DynamicMapData m_MapData;
	private Transform m_Parent;
    /// <summary>
    /// Remaining tip toasts for the alliance and fortress modes, plus a flag that stops a second
    /// toast from opening while one is showing.
    /// </summary>
    private int m_AllianceTeleportToastCount = 0;
    private bool m_AllianceTeleportToastShowing = false;
	/// <summary>
	/// For alliance building modes this is a building config id, but PlaceWorldBoss and
	/// GenerateWorldBoss look it up as an item id in DB_Items.
	/// </summary>
	private int m_AllianceBuildingID;
    /// <summary>
    /// Only its K part is used afterwards, by GetConstraint, to pick the kingdom whose corner tiles
    /// bound the drag.
    /// </summary>
    private Coordinate m_InitialLocation;
	public delegate void OnConfirmCallback (Coordinate target);

	/// <summary>
	/// Must be called before Setup: SetLocation reaches AdjustCamera, which calls Translate on this
	/// camera without a null check.
	/// </summary>
	public void InitCamera (TileCamera tileCamera)
	{
		m_TileCamera = tileCamera;
	}

	/// <summary>
	/// Mode, map data and parent are stored first because SetLocation and GenerateBuilding read
	/// them. The preview is spawned after the location is set. For the city teleport modes, data
	/// should be a DB.CityData; any other value spawns no preview.
	/// </summary>
	public void Setup (TeleportMode teleportMode, DynamicMapData mapData, Transform parent, WorldCoordinate target, int allianceBuildingID, object data = null, bool keepTargetInCenter = false)
	{
		m_TeleportMode = teleportMode;
		m_MapData = mapData;
		m_Parent = parent;
		m_AllianceBuildingID = allianceBuildingID;
        m_InitialLocation = m_MapData.ConvertWorldCoordinateToKXY(target);
        if (m_TeleportMode == TeleportMode.ALLIANCE_TELEPORT)
        {
            // Three toasts at most: each finished toast decrements the count, and StartDragging
            // shows another one while the count is above zero.
            m_AllianceTeleportToastCount = 3;
            ShowAllianceTeleportToast();
        }
        else if (m_TeleportMode == TeleportMode.FORTRESS_TELEPORT)
        {
            m_AllianceTeleportToastCount = 3;
            ShowAllianceFortressTeleportToast();
        }
		SetLocation (target, keepTargetInCenter);
		GenerateBuilding (data);
	}

    public TeleportMode GetTeleportMode()
    {
        return m_TeleportMode;
    }

	/// <summary>
	/// Puts this transform at the tile's pixel position with identity rotation and unit scale,
	/// refreshes the tile fields, then either centres the camera on the footprint or moves it just
	/// enough to bring the footprint inside the inner viewport.
	/// </summary>
	private void SetLocation (WorldCoordinate target, bool keepTargetInCenter = false)
	{
		transform.localPosition = m_MapData.ConvertWorldCoordinateToPixelPosition (target);
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		UpdateWorldCoords ();
        if (keepTargetInCenter)
        {
            AdjustCameraToTargetCenter();
        }
        else
        {
            AdjustCamera();
        }   
	}

	/// <summary>
	/// The target is always the top tile m_T in kingdom coordinates. OnConfirm fires straight after
	/// TakeAction returns, which for most modes is when a confirmation popup has only been opened,
	/// not when the server has answered.
	/// </summary>
	public void OnConfirmPressed ()
	{
		Coordinate targetLocation = m_MapData.ConvertWorldCoordinateToKXY (m_T);
		TakeAction (targetLocation);
		if (OnConfirm != null) {
			OnConfirm (targetLocation);
		}
	}

    /// <summary>
    /// After the popup is confirmed, sends city:placeInTargetKingdom. Unlike OnConfirmPressed, this
    /// path raises OnConfirm only when the request succeeds.
    /// </summary>
    public void OnWarTeleport()
    {
        MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();
        param.Title = I2.Loc.ScriptLocalization.Get("id_uppercase_teleport");
        param.Content = I2.Loc.ScriptLocalization.Get("teleport_adv_confirm");
        param.Okay = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm");
        param.OkayCallback = () =>
        {
            // Computed inside the callback, so it uses m_T as it is when Okay is pressed rather
            // than when the popup opened.
            Coordinate targetLocation = m_MapData.ConvertWorldCoordinateToKXY(m_T);
            Hashtable data = new Hashtable();
            data["k"] = targetLocation.K;
            data["x"] = targetLocation.X;
            data["y"] = targetLocation.Y;
            MessageHub.inst.GetPortByAction("city:placeInTargetKingdom").SendRequest(data, (ret, orgData) =>
            {
                if (ret)
                {
                    if (OnConfirm != null)
                    {
                        OnConfirm(targetLocation);
                    }
                }
                else
                {
                    // Failure replies that are not a Hashtable are dropped silently.
                    Hashtable error = orgData as Hashtable;
                    if (error == null)
                        return;

                    if (error.ContainsKey("errno"))
                    {
                        int errno;
                        // TryParse leaves errno at 0 when the value is not an integer, which lands
                        // in the default branch and does nothing.
                        int.TryParse(error["errno"].ToString(), out errno);

                        switch (errno)
                        {
                            case 1400040:
                                // For this one error code the map block around the target is
                                // refreshed; every other code is ignored.
                                Utils.RefreshBlock(targetLocation);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }, true);
        };

        UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", param);
    }

	public void OnCancelButtonPressed ()
	{
		if (OnCancel != null) {
			OnCancel ();
		}
	}

	/// <summary>
	/// Converts the tile to a world position and tests it against the Response collider in 2D, so
	/// the z component plays no part.
	/// </summary>
	public bool IsCollide (WorldCoordinate location)
	{
		Vector3 position = m_MapData.ConvertWorldCoordinateToWorldPosition (location);
        return Response.OverlapPoint(new Vector2(position.x, position.y));
	}

	/// <summary>
	/// Alliance and fortress teleports cannot be dragged; a drag there only shows the tip toast. In
	/// other modes the touch point is converted to a tile before the hit test, so a drag starts
	/// only when that tile's world position falls inside Response.
	/// </summary>
	public void StartDragging (DragGesture gesture)
	{
        if (m_TeleportMode == TeleportMode.ALLIANCE_TELEPORT)
        {
            ShowAllianceTeleportToast();
            return;
        }
        else if (m_TeleportMode == TeleportMode.FORTRESS_TELEPORT)
        {
            ShowAllianceFortressTeleportToast();
            return;
        }
        m_LastScreenPosition = gesture.Position;
		m_LastCursorPosition = m_TileCamera.GetWorldHitPoint ((Vector3)gesture.Position);
		WorldCoordinate location = m_MapData.ConvertWorldPositionToWorldCoordinate (m_LastCursorPosition);
		m_Dragging = IsCollide (location);
	}

    /// <summary>
    /// Does nothing while a toast is up or after three toasts have run.
    /// OnAllianceTeleportToastFinished clears the flag and uses up one of the three.
    /// </summary>
    private void ShowAllianceTeleportToast()
    {
        if (m_AllianceTeleportToastCount > 0 && !m_AllianceTeleportToastShowing)
        {
            m_AllianceTeleportToastShowing = true;
            string toastStr = I2.Loc.ScriptLocalization.Get("alliance_teleport_tip");
            UI.UIManager.inst.toast.Show(toastStr, OnAllianceTeleportToastFinished, 2f, true);
        }
    }

    private void ShowAllianceFortressTeleportToast()
    {
        if (m_AllianceTeleportToastCount > 0 && !m_AllianceTeleportToastShowing)
        {
            m_AllianceTeleportToastShowing = true;
            string toastStr = I2.Loc.ScriptLocalization.Get("alliance_fortress_teleport_tip");
            UI.UIManager.inst.toast.Show(toastStr, OnAllianceTeleportToastFinished, 2f, true);
        }
    }

    private void OnAllianceTeleportToastFinished()
    {
        m_AllianceTeleportToastShowing = false;
        m_AllianceTeleportToastCount--;
    }

	/// <summary>
	/// Each sample moves CityRoot by the world-space change in hit point, scaled down near the
	/// viewport edges, then clamps it to the kingdom, snaps the grid, refreshes the tiles and
	/// follows with the camera. Because m_LastCursorPosition stores the true hit point, the preview
	/// falls behind the finger at the edges instead of catching up later.
	/// </summary>
	public void UpdateDragging (DragGesture gesture)
	{
		if (m_Dragging) {
			Vector3 currentWorld = m_TileCamera.GetWorldHitPoint ((Vector3)gesture.Position);
			// 位置未发生更新则不重算
			if (Vector3.Distance ((Vector3)m_LastScreenPosition, (Vector3)gesture.Position) > POSITION_TOLERANCE) {
				m_LastScreenPosition = gesture.Position;
				Vector3 delta = currentWorld - m_LastCursorPosition;
				m_LastCursorPosition = currentWorld;
				float factor = IsWalkCross ? WALK_CROSS_FACTOR : 1.0f;
				Vector3 position = CityRoot.transform.position + factor * delta;
				CityRoot.transform.position = position;
				ClampPosition ();
				UpdateGrids ();
				UpdateWorldCoords ();
				AdjustCamera ();
			}
		}
	}

	/// <summary>
	/// Finds the translation that brings Response's bounds back inside the inner viewport. Example:
	/// viewport x from 0 to 10 and bounds max x of 10.6 gives delta.x = 0.6. If the bounds overflow
	/// both sides, the right and top checks run last and win.
	/// </summary>
	private void AdjustCamera ()
	{
		Rect viewport = GetViewport ();
		Rect range = CalculateRange ();
		Vector3 delta = Vector3.zero;
		float left = viewport.min.x;
		float right = viewport.max.x;
		float bottom = viewport.min.y;
		float top = viewport.max.y;
		if (range.min.x < left) {
			delta.x = range.min.x - left;
		}
		if (range.max.x > right) {
			delta.x = range.max.x - right;
		}
		if (range.min.y < bottom) {
			delta.y = range.min.y - bottom;
		}
		if (range.max.y > top) {
			delta.y = range.max.y - top;
		}
		m_TileCamera.Translate (delta);
	}

    /// <summary>
    /// Moves the camera in x and y by its offset to Response, with z zeroed so the camera's depth
    /// is kept.
    /// </summary>
    private void AdjustCameraToTargetCenter()
    {
        Vector3 cameraWorldPos = m_TileCamera.transform.position;
        Vector3 targetWorldPos = Response.transform.position;
        Vector3 targetVector = targetWorldPos - cameraWorldPos;
        targetVector.z = 0;
        m_TileCamera.Translate(targetVector);
    }

	/// <summary>
	/// True when the footprint bounds are within MOVEMENT_TOLERANCE of any inner viewport edge, or
	/// past it; UpdateDragging then applies WALK_CROSS_FACTOR.
	/// </summary>
	private bool IsWalkCross {
		get {
			Rect viewport = GetViewport ();
			Rect range = CalculateRange ();
			float left = viewport.min.x;
			float right = viewport.max.x;
			float bottom = viewport.min.y;
			float top = viewport.max.y;
			return range.min.x < left + MOVEMENT_TOLERANCE 
				|| range.max.x > right - MOVEMENT_TOLERANCE
				|| range.min.y < bottom + MOVEMENT_TOLERANCE 
				|| range.max.y > top - MOVEMENT_TOLERANCE;
		}
	}

	/// <summary>
	/// Example with the default insets: a camera viewport of x from -5 to 5 and y from -3 to 3
	/// becomes x from -3.5 to 3.5 and y from -0.9 to 2.0. With no camera the result is an empty
	/// rectangle at the origin.
	/// </summary>
	private Rect GetViewport ()
	{
		Rect rect = new Rect ();
		if (m_TileCamera != null) {
			Rect bounds = m_TileCamera.GetViewport ();
			float left = bounds.min.x + VIEWPORT_LEFT;
			float right = bounds.max.x - VIEWPORT_RIGHT;
			float bottom = bounds.min.y + VIEWPORT_BOTTOM;
			float top = bounds.max.y - VIEWPORT_TOP;
			rect.min = new Vector2 (left, bottom);
			rect.max = new Vector2 (right, top);
		}
		return rect;
	}

	/// <summary>
	/// CityRoot is pulled back onto this transform, which UpdateGrids has already snapped.
	/// SetLocation then realigns the transform exactly to the tile under it and moves the camera.
	/// The flag is cleared even if no drag was active.
	/// </summary>
	public void StopDragging ()
	{
		if (m_Dragging) {
			CityRoot.transform.localPosition = Vector3.zero;
			WorldCoordinate location = m_MapData.ConvertWorldPositionToWorldCoordinate (transform.position);
			SetLocation (location);
		}
		m_Dragging = false;
	}

	/// <summary>
	/// Runs every frame, not only during drags, so the snap position, tile colours and button
	/// states keep up with inventory and map changes.
	/// </summary>
	private void Update ()
	{
		UpdateGrids ();
		UpdateWorldCoords ();
	}

	/// <summary>
	/// A tile qualifies when map data exists for it, neither X nor Y is 0, and its type is Terrain,
	/// None, or WonderTree. WonderTree is rejected when ignoreWonderArea is set.
	/// </summary>
	private bool CanTeleport (Coordinate location, bool ignoreWonderArea = false)
	{
        TileData data = m_MapData.GetReferenceAt (location);
		return data != null 
				&& location.X != 0 
				&& location.Y != 0 
				&& (data.TileType == TileType.Terrain 
				|| (!ignoreWonderArea && data.TileType == TileType.WonderTree) 
				|| data.TileType == TileType.None);            
	}

	/// <summary>
	/// On a hit, this transform is shifted by the offset between the matched cell and CityOrigin.
	/// With no hit, it jumps to the root's position. In both cases the saved root position is
	/// written back afterwards, so the preview stays where the drag put it while only this
	/// transform steps.
	/// </summary>
	private void UpdateGrids ()
	{
		Vector3 root = CityRoot.transform.position;
		Vector3 response = Response.transform.position;
		BoxCollider2D snap = null;
		bool insideGrids = false;
		for (int i = 0; i < Snap.Length; i++) {
			snap = Snap [i];
            if (snap.OverlapPoint(new Vector2(response.x, response.y)))
			{
				insideGrids = true;
				break;
			}
		}
		if (insideGrids) {
			Vector3 offset = snap.transform.position - CityOrigin.transform.position;
			Vector3 position = transform.position + offset;
			transform.position = position;
			CityRoot.transform.position = root;
		} else {
			transform.position = root;
			CityRoot.transform.position = root;
		}
	}

	/// <summary>
	/// The footprint is a diamond below m_T. For m_T = (10, 20): L = (9, 21), R = (11, 21) and B =
	/// (10, 22). All four are then converted to kingdom coordinates for the map lookups.
	/// </summary>
	private void UpdateWorldCoords ()
	{
		m_T = m_MapData.ConvertPixelPositionToWorldCoordinate (transform.localPosition);
		m_L = new WorldCoordinate (m_T.X - 1, m_T.Y + 1);
		m_R = new WorldCoordinate (m_T.X + 1, m_T.Y + 1);
		m_B = new WorldCoordinate (m_T.X, m_T.Y + 2);
		Coordinate location = m_MapData.ConvertWorldCoordinateToKXY (m_T);
		Coordinate locationL = m_MapData.ConvertWorldCoordinateToKXY (m_L);
		Coordinate locationR = m_MapData.ConvertWorldCoordinateToKXY (m_R);
		Coordinate locationB = m_MapData.ConvertWorldCoordinateToKXY (m_B);

		// Placement modes may use WonderTree tiles as well. The teleport modes pass no flag, so
		// they keep the default that allows them.
		bool ignoreWonderArea = m_TeleportMode == TeleportMode.PLACE_WORLD_BOSS ||
		m_TeleportMode == TeleportMode.PLACE_FORTRESS ||
			m_TeleportMode == TeleportMode.PLACE_WAREHOUSE ||
			m_TeleportMode == TeleportMode.PLACE_FARM ||
			m_TeleportMode == TeleportMode.PLACE_SAWMILL ||
			m_TeleportMode == TeleportMode.PLACE_MINE ||
			m_TeleportMode == TeleportMode.PLACE_HOUSE ||
			m_TeleportMode == TeleportMode.PLACE_PORTAL ||
			m_TeleportMode == TeleportMode.PLACE_HOSPITAL ||
			m_TeleportMode == TeleportMode.PLACE_DRAGON_ALTAR;
		// Alliance buildings other than the fortress and the world boss must also lie inside the
		// player's alliance zone borders, tile by tile. For these modes only PlaceFortress is
		// shown, and the mode chain below has no branch that changes it.
		if (m_TeleportMode == TeleportMode.PLACE_WAREHOUSE ||
			m_TeleportMode == TeleportMode.PLACE_FARM ||
			m_TeleportMode == TeleportMode.PLACE_SAWMILL ||
			m_TeleportMode == TeleportMode.PLACE_MINE ||
			m_TeleportMode == TeleportMode.PLACE_HOUSE ||
			m_TeleportMode == TeleportMode.PLACE_PORTAL ||
			m_TeleportMode == TeleportMode.PLACE_HOSPITAL ||
			m_TeleportMode == TeleportMode.PLACE_DRAGON_ALTAR) {
			Coordinate k = m_MapData.ConvertWorldCoordinateToKXY (m_T);
			Coordinate kl = m_MapData.ConvertWorldCoordinateToKXY (m_L);
			Coordinate kr = m_MapData.ConvertWorldCoordinateToKXY (m_R);
			Coordinate kb = m_MapData.ConvertWorldCoordinateToKXY (m_B);
			bool containsT = Contains (k);
			bool containsL = Contains (kl);
			bool containsR = Contains (kr);
			bool containsB = Contains (kb);
			Row1 [0].material.SetColor ("_Color",(CanTeleport (location, ignoreWonderArea) && containsT) ? Color.green : Color.red);
			Row1 [1].material.SetColor ("_Color",(CanTeleport (locationR, ignoreWonderArea) && containsR) ? Color.green : Color.red);
			Row2 [0].material.SetColor ("_Color",(CanTeleport (locationL, ignoreWonderArea) && containsL) ? Color.green : Color.red);
			Row2 [1].material.SetColor ("_Color",(CanTeleport (locationB, ignoreWonderArea) && containsB) ? Color.green : Color.red);

			UseAllianceTeleport.gameObject.SetActive (false);
            UseAllianceFortressTeleport.gameObject.SetActive(false);
			UseTeleport.gameObject.SetActive (false);
            UseArtifactTeleport.gameObject.SetActive(false);
            BuyAndUseTeleport.gameObject.SetActive(false);
			PlaceFortress.gameObject.SetActive (true);

			// The button is enabled only when all four tiles pass both the tile check and the zone
			// check.
			bool canTeleportAll = CanTeleport (location, ignoreWonderArea) && CanTeleport (locationL, ignoreWonderArea) &&
				CanTeleport (locationR, ignoreWonderArea) && CanTeleport (locationB, ignoreWonderArea) &&
				containsT && containsL && containsR && containsB;

			PlaceFortress.isEnabled = canTeleportAll;
		}
		else {
			Row1 [0].material.SetColor ("_Color",CanTeleport (location, ignoreWonderArea) ? Color.green : Color.red);
			Row1 [1].material.SetColor ("_Color",CanTeleport (locationR, ignoreWonderArea) ? Color.green : Color.red);
			Row2 [0].material.SetColor ("_Color",CanTeleport (locationL, ignoreWonderArea) ? Color.green : Color.red);
			Row2 [1].material.SetColor ("_Color",CanTeleport (locationB, ignoreWonderArea) ? Color.green : Color.red);
		}
        // Hidden on every call; only the WORLD_TELEPORT branch shows it again.
        KingdomTeleport.gameObject.SetActive(false);
		// Button choice follows the same priority TakeAction uses: artifact first, then an owned
		// item, then buying. The enable check here calls CanTeleport without the wonder flag.
		if (m_TeleportMode == TeleportMode.ADVANCE_TELEPORT)
        {
			UseAllianceTeleport.gameObject.SetActive (false);
            UseAllianceFortressTeleport.gameObject.SetActive(false);
            UseTeleport.gameObject.SetActive(HasAdvanceTeleport() && !HasArtifactTeleport());
            UseArtifactTeleport.gameObject.SetActive(HasArtifactTeleport());
            BuyAndUseTeleport.gameObject.SetActive(!HasAdvanceTeleport() && !HasArtifactTeleport());
            PlaceFortress.gameObject.SetActive (false);
			bool canTeleportAll = CanTeleport (location) && CanTeleport (locationL) &&
				CanTeleport (locationR) && CanTeleport (locationB);
            UseTeleport.isEnabled = canTeleportAll;
            UseArtifactTeleport.isEnabled = canTeleportAll;
            BuyAndUseTeleport.isEnabled = canTeleportAll;
            // The price turns red when the shop item cannot be bought, but the buy button's
            // enabled state depends only on the tiles.
            Price.color = CanBuyAdvancedTeleport () ? Color.white : Color.red;
			Price.text = ItemBag.Instance.GetShopItemPrice (SHOPITEM_TELEPORT).ToString ();
		}
        else if (m_TeleportMode == TeleportMode.WORLD_TELEPORT)
        {
            UseAllianceTeleport.gameObject.SetActive(false);
            UseAllianceFortressTeleport.gameObject.SetActive(false);
            UseTeleport.gameObject.SetActive(false);
            UseArtifactTeleport.gameObject.SetActive(false);
            BuyAndUseTeleport.gameObject.SetActive(false);
            PlaceFortress.gameObject.SetActive(false);
            KingdomTeleport.gameObject.SetActive(true);
            // This mode also hides the cancel button, leaving KingdomTeleport as the only button
            // this method shows.
            CancelButton.gameObject.SetActive(false);
            bool canTeleportAll = CanTeleport(location) && CanTeleport(locationL) &&
                CanTeleport(locationR) && CanTeleport(locationB);
            KingdomTeleport.isEnabled = canTeleportAll;
        }
        else if (m_TeleportMode == TeleportMode.KINGDOM_TELEPORT_BACK)
        {
            UseAllianceTeleport.gameObject.SetActive(false);
            UseAllianceFortressTeleport.gameObject.SetActive(false);
            UseTeleport.gameObject.SetActive(HasKingdomTeleportBack());
            UseArtifactTeleport.gameObject.SetActive(false);
            BuyAndUseTeleport.gameObject.SetActive(!HasKingdomTeleportBack());
            PlaceFortress.gameObject.SetActive(false);
            bool canTeleportAll = CanTeleport(location) && CanTeleport(locationL) &&
                CanTeleport(locationR) && CanTeleport(locationB);
            UseTeleport.isEnabled = canTeleportAll;
            UseArtifactTeleport.isEnabled = canTeleportAll;
            BuyAndUseTeleport.isEnabled = canTeleportAll;
            Price.color = CanBuyKingdomTeleportBack() ? Color.white : Color.red;
            Price.text = ItemBag.Instance.GetShopItemPrice(KINGDOM_TELEPORT_BACK).ToString();
        }
        else if (m_TeleportMode == TeleportMode.ALLIANCE_TELEPORT)
        {
            UseAllianceTeleport.gameObject.SetActive(true);
            UseAllianceFortressTeleport.gameObject.SetActive(false);
			UseTeleport.gameObject.SetActive (false);
            UseArtifactTeleport.gameObject.SetActive(false);
            BuyAndUseTeleport.gameObject.SetActive(false);
            PlaceFortress.gameObject.SetActive(false);
			bool canTeleportAll = CanTeleport (location) && CanTeleport (locationL) &&
				CanTeleport (locationR) && CanTeleport (locationB);
			// Needs both four free tiles and at least one alliance teleport item in the bag.
			UseAllianceTeleport.isEnabled = canTeleportAll && HasAllianceTeleport ();
		}
        else if (m_TeleportMode == TeleportMode.FORTRESS_TELEPORT)
        {
            UseAllianceTeleport.gameObject.SetActive(false);
            UseAllianceFortressTeleport.gameObject.SetActive(true);
            UseTeleport.gameObject.SetActive(false);
            UseArtifactTeleport.gameObject.SetActive(false);
            BuyAndUseTeleport.gameObject.SetActive(false);
            PlaceFortress.gameObject.SetActive(false);
            bool canTeleportAll = CanTeleport(location) && CanTeleport(locationL) &&
                CanTeleport(locationR) && CanTeleport(locationB);
            UseAllianceFortressTeleport.isEnabled = canTeleportAll && HasFortressTeleport();
        }
        else if (m_TeleportMode == TeleportMode.PLACE_FORTRESS)
        {
            UseAllianceTeleport.gameObject.SetActive(false);
            UseAllianceFortressTeleport.gameObject.SetActive(false);
            UseTeleport.gameObject.SetActive(false);
            UseArtifactTeleport.gameObject.SetActive(false);
            BuyAndUseTeleport.gameObject.SetActive(false);
            PlaceFortress.gameObject.SetActive(true);
            bool canTeleportAll = CanTeleport(location, ignoreWonderArea) && CanTeleport(locationL, ignoreWonderArea) &&
                CanTeleport(locationR, ignoreWonderArea) && CanTeleport(locationB, ignoreWonderArea);
            PlaceFortress.isEnabled = canTeleportAll;
        }
        else if (m_TeleportMode == TeleportMode.PLACE_WORLD_BOSS)
        {
            UseAllianceTeleport.gameObject.SetActive(false);
            UseAllianceFortressTeleport.gameObject.SetActive(false);
            UseTeleport.gameObject.SetActive(false);
            UseArtifactTeleport.gameObject.SetActive(false);
            BuyAndUseTeleport.gameObject.SetActive(false);
            PlaceFortress.gameObject.SetActive(true);
            bool canTeleportAll = CanTeleport(location, ignoreWonderArea) && CanTeleport(locationL, ignoreWonderArea) &&
                CanTeleport(locationR, ignoreWonderArea) && CanTeleport(locationB, ignoreWonderArea);
            PlaceFortress.isEnabled = canTeleportAll;
        }
        else if (m_TeleportMode == TeleportMode.ADVANCE_PIT_TELEPORT)
        {
            UseAllianceTeleport.gameObject.SetActive(false);
            UseAllianceFortressTeleport.gameObject.SetActive(false);
            UseTeleport.gameObject.SetActive(false);
            UseArtifactTeleport.gameObject.SetActive(false);
            // Only the buy button is shown here. Its price comes from the pit payload's cost, and
            // it turns red when the player's currency is below that cost.
            BuyAndUseTeleport.gameObject.SetActive(true);
            PlaceFortress.gameObject.SetActive(false);
            bool canTeleportAll = CanTeleport(location) && CanTeleport(locationL) &&
                CanTeleport(locationR) && CanTeleport(locationB);
            UseTeleport.isEnabled = canTeleportAll;
            UseArtifactTeleport.isEnabled = canTeleportAll;
            BuyAndUseTeleport.isEnabled = canTeleportAll;
            Price.color = CanBuyAdvancePitTeleport() ? Color.white : Color.red;
            Price.text = PitExplorePayload.Instance.PitTeleportCost.ToString();            
        }
	}

	/// <summary>
	/// Checks the tile against every zone border of the player's alliance; with no borders it
	/// returns false, which turns every tile red in the building modes.
	/// </summary>
	private bool Contains (Coordinate p2)
	{
		List<ZoneBorderData> zoneBorderData = DBManager.inst.DB_ZoneBorder.GetZoneBordersByAllianceID (PlayerData.inst.allianceId);
		for (int i = 0; i < zoneBorderData.Count; i++) {
			ZoneBorderData data = zoneBorderData [i];
			if (data.Contains(p2)) {
				return true;
			}
		}
		return false;
	}

    private static Boolean HasAdvanceTeleport()
    {
        return ItemBag.Instance.GetItemCountByShopID(SHOPITEM_TELEPORT) > 0;
    }

    /// <summary>
    /// Requires a hero record for the player, with the space_sword artifact equipped and available;
    /// with no hero record it returns false.
    /// </summary>
    private static Boolean HasArtifactTeleport()
    {
        var spaceSwordArtiId = PlayerData.inst.playerCityData.GetSpecificArtifact("space_sword");
        var hd = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        if (hd != null)
        {
            return hd.IsArtifactEquiped(spaceSwordArtiId) && PlayerData.inst.playerCityData.HasAvailableArtifact(spaceSwordArtiId);
        }
        return false;        
    }

    public static Boolean HasAllianceTeleport()
    {
        return ItemBag.Instance.GetItemCount(ALLIANCE_TELEPORT) > 0;
    }

    private static bool HasKingdomTeleportBack()
    {
        return ItemBag.Instance.GetItemCountByShopID(KINGDOM_TELEPORT_BACK) > 0;
    }

    public static Boolean HasFortressTeleport()
    {
        return ItemBag.Instance.GetItemCount(FORTRESS_TELEPORT) > 0;
    }

    private static Boolean CanBuyAdvancedTeleport()
    {
        return ItemBag.Instance.CheckCanBuyShopItem(SHOPITEM_TELEPORT, false);
    }

    private static bool CanBuyKingdomTeleportBack()
    {
        return ItemBag.Instance.CheckCanBuyShopItem(KINGDOM_TELEPORT_BACK, false);
    }

    private static Boolean CanBuyFortressTeleport()
    {
        return ItemBag.Instance.CheckCanBuyShopItem(FORTRESS_TELEPORT, false);
    }

    public static bool CanBuyAdvancePitTeleport()
    {
        return PlayerData.inst.hostPlayer.Currency >= PitExplorePayload.Instance.PitTeleportCost;
    }

	/// <summary>
	/// Response's world bounds as a rectangle; the z extent is dropped.
	/// </summary>
	private Rect CalculateRange ()
	{
		return new Rect () { min = Response.bounds.min, max = Response.bounds.max };
	}

	/// <summary>
	/// The clamp area spans the world positions of tiles (1, 1) and (1279, 2559) in the starting
	/// kingdom. The first tile gives xMin and yMax and the second gives xMax and yMin, so y
	/// decreases towards the second corner.
	/// </summary>
	private Rect GetConstraint ()
	{
		float tileScale = 0.01f;
		if (GameEngine.Instance) {
			tileScale = GameEngine.Instance.tileMapScale;
		}
		Coordinate location = m_InitialLocation;
		location.X = 1;
		location.Y = 1;
		Vector3 edgeLT = m_MapData.ConvertTileKXYToWorldPosition (location);
		location.X = 1279;
		location.Y = 2559;
		Vector3 edgeRB = m_MapData.ConvertTileKXYToWorldPosition (location);
		return new Rect () {
			xMin = edgeLT.x,
			xMax = edgeRB.x,
			yMin = edgeRB.y,
			yMax = edgeLT.y
		};
	}

	/// <summary>
	/// Only CityRoot is clamped; this transform follows through UpdateGrids on the same call.
	/// </summary>
	private void ClampPosition ()
	{
		Rect constraint = GetConstraint ();
		Vector3 position = CityRoot.transform.position;
		position.x = Mathf.Clamp (position.x, constraint.min.x, constraint.max.x);
		position.y = Mathf.Clamp (position.y, constraint.min.y, constraint.max.y);
		CityRoot.transform.position = position;
	}

	/// <summary>
	/// Dispatches on mode. ADVANCE_TELEPORT prefers the artifact, then an owned item, then a gold
	/// purchase. BEGINNER_TELEPORT and WORLD_TELEPORT match no branch, so confirming them does
	/// nothing here apart from the OnConfirm raised by the caller.
	/// </summary>
	private void TakeAction (Coordinate targetLocation)
	{
        if (m_TeleportMode == TeleportMode.ADVANCE_TELEPORT)
        {
            if (HasArtifactTeleport())
            {
                ArtifactTeleport(targetLocation);
            }
            else if (HasAdvanceTeleport())
            {
                AdvanceTeleport(targetLocation);
            }
            else
            {
                BuyAndAdvanceTeleport(targetLocation);
            }
        }
        else if (m_TeleportMode == TeleportMode.KINGDOM_TELEPORT_BACK)
        {
            if (HasKingdomTeleportBack())
            {
                KingdomTeleportBack(targetLocation);
            }
            else
            {
                BuyAndKingdomTeleportBack(targetLocation);
            }
        }
        else if (m_TeleportMode == TeleportMode.ALLIANCE_TELEPORT)
        {
            AllianceTeleport(targetLocation);
        }
        else if (m_TeleportMode == TeleportMode.FORTRESS_TELEPORT)
        {
            FortressTeleport(targetLocation);
        }
        else if (m_TeleportMode == TeleportMode.PLACE_FORTRESS)
        {
            // PLACE_HOSPITAL goes to PlaceHospitalAt in the branch below, which handles both first
            // placement and replacement.
            PlaceFortressAt(targetLocation);
			}
			else if (m_TeleportMode == TeleportMode.PLACE_WAREHOUSE)
			{
				PlaceWareHouseAt(targetLocation);
			}
			else if (m_TeleportMode == TeleportMode.PLACE_HOSPITAL)
			{
				PlaceHospitalAt(targetLocation);
			}
			else if (m_TeleportMode == TeleportMode.PLACE_FARM ||
						m_TeleportMode == TeleportMode.PLACE_SAWMILL ||
						m_TeleportMode == TeleportMode.PLACE_MINE ||
						m_TeleportMode == TeleportMode.PLACE_HOUSE ||
						m_TeleportMode == TeleportMode.PLACE_PORTAL ||
						m_TeleportMode == TeleportMode.PLACE_HOSPITAL) {
				PlaceAllianceBuildingAt (targetLocation);
			}
			else if (m_TeleportMode == TeleportMode.PLACE_DRAGON_ALTAR){
				PlaceAllianceDragonAltar (targetLocation);
        }
        else if (m_TeleportMode == TeleportMode.PLACE_WORLD_BOSS)
        {
            PlaceWorldBoss(targetLocation);
        }
        else if (m_TeleportMode == TeleportMode.ADVANCE_PIT_TELEPORT)
        {
            AdvancePitTeleport(targetLocation);
        }
	}

    /// <summary>
    /// Sends only x and y, with no kingdom and no confirmation popup; the reply goes to
    /// OnPitTeleportCallback, which also stores the remaining teleport count.
    /// </summary>
    private void AdvancePitTeleport(Coordinate targetLocation)
    {
        var data = new Hashtable();
        data.Add("x", targetLocation.X);
        data.Add("y", targetLocation.Y);

        MessageHub.inst.GetPortByAction("Abyss:teleport").SendRequest(data, OnPitTeleportCallback, true);
    }

    /// <summary>
    /// Uses the item straight away, with no confirmation popup; the button state already required
    /// the item to be held.
    /// </summary>
    private void AllianceTeleport(Coordinate targetLocation)
    {
        Hashtable data = new Hashtable();
        data["kingdom_id"] = targetLocation.K;
        data["map_x"] = targetLocation.X;
        data["map_y"] = targetLocation.Y;
        ItemBag.Instance.UseItem(ALLIANCE_TELEPORT, data, OnTeleportCallback);
    }

    private void FortressTeleport(Coordinate targetLocation)
    {
        Hashtable data = new Hashtable();
        data["kingdom_id"] = targetLocation.K;
        data["map_x"] = targetLocation.X;
        data["map_y"] = targetLocation.Y;
        ItemBag.Instance.UseItem(FORTRESS_TELEPORT, data, OnTeleportCallback);
    }

    /// <summary>
    /// The target passed in is captured by the callback, so the request uses the tile chosen when
    /// Confirm was pressed.
    /// </summary>
    private void AdvanceTeleport(Coordinate targetLocation)
    {
        MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();
        param.Title = I2.Loc.ScriptLocalization.Get("id_uppercase_teleport");
        param.Content = I2.Loc.ScriptLocalization.Get("teleport_adv_confirm");
        param.Okay = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm");
        param.OkayCallback = () =>
        {
            Hashtable data = new Hashtable();
            data["kingdom_id"] = targetLocation.K;
            data["map_x"] = targetLocation.X;
            data["map_y"] = targetLocation.Y;
            ItemBag.Instance.UseItemByShopItemID(SHOPITEM_TELEPORT, data, OnTeleportCallback);
        };

        UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", param);
    }

    /// <summary>
    /// The artifact request uses world_id rather than kingdom_id, adds the player uid and artifact
    /// id, and goes through RequestManager instead of ItemBag; its result is routed to the shared
    /// teleport callback.
    /// </summary>
    private void ArtifactTeleport(Coordinate targetLocation)
    {
        MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();
        param.Title = I2.Loc.ScriptLocalization.Get("id_uppercase_teleport");
        param.Content = I2.Loc.ScriptLocalization.Get("teleport_adv_confirm");
        param.Okay = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm");
        param.OkayCallback = () =>
        {
            Hashtable postData = new Hashtable();
            postData["world_id"] = targetLocation.K;
            postData["map_x"] = targetLocation.X;
            postData["map_y"] = targetLocation.Y;
            postData["uid"] = PlayerData.inst.uid;

            var artifact = PlayerData.inst.playerCityData.GetSpecificArtifact("space_sword");
            postData["artifact_id"] = artifact;
            // send request to server
            RequestManager.inst.SendRequest("Artifact:castSkill", postData, (bool ret, object data) =>
            {
                 OnTeleportCallback(ret, data);
            }, true);
        };

        UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", param);
    }

    /// <summary>
    /// Same confirmation flow as AdvanceTeleport, but a success leads to a game restart through
    /// OnKingdomTeleportCallback.
    /// </summary>
    private void KingdomTeleportBack(Coordinate targetLocation)
    {
        MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();
        param.Title = I2.Loc.ScriptLocalization.Get("id_uppercase_teleport");
        param.Content = I2.Loc.ScriptLocalization.Get("teleport_adv_confirm");
        param.Okay = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm");
        param.OkayCallback = () =>
        {
            Hashtable data = new Hashtable();
            data["kingdom_id"] = targetLocation.K;
            data["map_x"] = targetLocation.X;
            data["map_y"] = targetLocation.Y;
            ItemBag.Instance.UseItemByShopItemID(KINGDOM_TELEPORT_BACK, data, OnKingdomTeleportCallback);
        };

        UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", param);
    }

    /// <summary>
    /// Returns without a popup if the building config is missing. The localized name is inserted
    /// into the confirmation text, and Okay sends Map:placeAllianceFortress with the config id.
    /// </summary>
    private void PlaceFortressAt(Coordinate targetLocation)
	{
		AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get (m_AllianceBuildingID);
		if (info == null)
			return;

		string name = I2.Loc.ScriptLocalization.Get (info.BuildName);
		string content = string.Format (I2.Loc.ScriptLocalization.Get("alliance_buildings_confirm_placement_description"), name);
		MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter ();
		param.Title = I2.Loc.ScriptLocalization.Get ("id_uppercase_confirm");
		param.Content = content;
		param.Okay = I2.Loc.ScriptLocalization.Get ("id_uppercase_confirm");
		param.OkayCallback = () => {
			Hashtable data = new Hashtable ();
			data ["k"] = targetLocation.K;
			data ["x"] = targetLocation.X;
			data ["y"] = targetLocation.Y;
			data ["config_id"] = m_AllianceBuildingID;
			MessageHub.inst.GetPortByAction ("Map:placeAllianceFortress").SendRequest (data, OnTeleportCallback, true);
		};
		UI.UIManager.inst.OpenPopup ("MessageBoxWith1Button", param);
    }
	/// <summary>
	/// Shared placement request for the ordinary alliance buildings and the first placement of a
	/// warehouse or hospital.
	/// </summary>
	private void PlaceAllianceBuildingAt(Coordinate targetLocation)
	{
		AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get (m_AllianceBuildingID);
		if (info == null)
			return;

		string name = I2.Loc.ScriptLocalization.Get (info.BuildName);
		string content = string.Format (I2.Loc.ScriptLocalization.Get("alliance_buildings_confirm_placement_description"), name);
		MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter ();
		param.Title = I2.Loc.ScriptLocalization.Get ("id_uppercase_confirm");
		param.Content = content;
		param.Okay = I2.Loc.ScriptLocalization.Get ("id_uppercase_confirm");
		param.OkayCallback = () => {
			Hashtable data = new Hashtable ();
			data ["k"] = targetLocation.K;
			data ["x"] = targetLocation.X;
			data ["y"] = targetLocation.Y;
			data ["config_id"] = m_AllianceBuildingID;
			MessageHub.inst.GetPortByAction ("map:placeAllianceBuilding").SendRequest (data, OnTeleportCallback, true);
		};
		UI.UIManager.inst.OpenPopup ("MessageBoxWith1Button", param);
    }
	/// <summary>
	/// With no existing warehouse this is a normal placement. If one exists with a non-zero
	/// ClearAway, Okay sends a replace request carrying its id. If one exists with ClearAway at 0,
	/// nothing opens and nothing is sent.
	/// </summary>
	private void PlaceWareHouseAt(Coordinate targetLocation){
		AllianceWareHouseData warehouseData = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseData ();
		if(warehouseData == null)
			PlaceAllianceBuildingAt (targetLocation);
		else if (warehouseData.ClearAway != 0) {
			AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get (m_AllianceBuildingID);
			if (info == null)
				return;

			string name = I2.Loc.ScriptLocalization.Get (info.BuildName);
			string content = string.Format (I2.Loc.ScriptLocalization.Get("alliance_buildings_confirm_placement_description"), name);
			MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter ();
			param.Title = I2.Loc.ScriptLocalization.Get ("id_uppercase_confirm");
			param.Content = content;
			param.Okay = I2.Loc.ScriptLocalization.Get ("id_uppercase_confirm");
			param.OkayCallback = () => {
				Hashtable data = new Hashtable ();
				data ["k"] = targetLocation.K;
				data ["x"] = targetLocation.X;
				data ["y"] = targetLocation.Y;
				data ["building_id"] = warehouseData.WarehouseId;
				data ["config_id"] = m_AllianceBuildingID;
				MessageHub.inst.GetPortByAction ("map:replaceAllianceBuilding").SendRequest (data, OnTeleportCallback, true);
			};
			UI.UIManager.inst.OpenPopup ("MessageBoxWith1Button", param);
		}
	}
	/// <summary>
	/// Same three cases as PlaceWareHouseAt, keyed on the alliance hospital record and its
	/// BuildingID.
	/// </summary>
	private void PlaceHospitalAt(Coordinate targetLocation){
		AllianceHospitalData hospitalData = DBManager.inst.DB_AllianceHospital.GetMyHospitalData ();
		if(hospitalData == null)
			PlaceAllianceBuildingAt(targetLocation);
		else if (hospitalData.ClearAway != 0) {
			AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get (m_AllianceBuildingID);
			if (info == null)
				return;

			string name = I2.Loc.ScriptLocalization.Get (info.BuildName);
			string content = string.Format (I2.Loc.ScriptLocalization.Get("alliance_buildings_confirm_placement_description"), name);
			MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter ();
			param.Title = I2.Loc.ScriptLocalization.Get ("id_uppercase_confirm");
			param.Content = content;
			param.Okay = I2.Loc.ScriptLocalization.Get ("id_uppercase_confirm");
			param.OkayCallback = () => {
				Hashtable data = new Hashtable ();
				data ["k"] = targetLocation.K;
				data ["x"] = targetLocation.X;
				data ["y"] = targetLocation.Y;
				data ["building_id"] = hospitalData.BuildingID;
				data ["config_id"] = m_AllianceBuildingID;
				MessageHub.inst.GetPortByAction ("map:replaceAllianceBuilding").SendRequest (data, OnTeleportCallback, true);
			};
			UI.UIManager.inst.OpenPopup ("MessageBoxWith1Button", param);
		}
	}

	/// <summary>
	/// Same confirmation as the other alliance buildings, but the request goes to
	/// map:placeAllianceTemple.
	/// </summary>
	private void PlaceAllianceDragonAltar(Coordinate targetLocation)
	{
		AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get (m_AllianceBuildingID);
		if (info == null)
			return;

		string name = I2.Loc.ScriptLocalization.Get (info.BuildName);
		string content = string.Format (I2.Loc.ScriptLocalization.Get("alliance_buildings_confirm_placement_description"), name);
		MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter ();
		param.Title = I2.Loc.ScriptLocalization.Get ("id_uppercase_confirm");
		param.Content = content;
		param.Okay = I2.Loc.ScriptLocalization.Get ("id_uppercase_confirm");
		param.OkayCallback = () => {
			Hashtable data = new Hashtable ();
			data ["k"] = targetLocation.K;
			data ["x"] = targetLocation.X;
			data ["y"] = targetLocation.Y;
			data ["config_id"] = m_AllianceBuildingID;
			MessageHub.inst.GetPortByAction ("map:placeAllianceTemple").SendRequest (data, OnTeleportCallback, true);
		};
		UI.UIManager.inst.OpenPopup ("MessageBoxWith1Button", param);
    }

    /// <summary>
    /// Goes from item id to item Param1 to world boss data, and stops silently if either lookup
    /// fails. The request carries the city id and an amount of 1, and passes a null callback, so no
    /// reply is handled here.
    /// </summary>
    private void PlaceWorldBoss(Coordinate targetLocation)
    {
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(m_AllianceBuildingID);

        if (itemInfo == null)
            return;

        var bossStaticInfo = ConfigManager.inst.DB_WorldBoss.GetData(itemInfo.Param1);

        if (bossStaticInfo == null)
            return;
        

        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("0", bossStaticInfo.LocalName);

        string content = I2.Loc.ScriptLocalization.GetWithPara("alliance_fort_confirm_placement_description", para);

        MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();
        param.Title = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm");
        param.Content = content;
        param.Okay = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm");
        param.OkayCallback = () =>
        {
            var data = new Hashtable();
            data.Add("k", targetLocation.K);
            data.Add("x", targetLocation.X);
            data.Add("y", targetLocation.Y);
            data.Add("city_id", PlayerData.inst.cityId);
            data.Add("amount", 1);
            data.Add("item_id", m_AllianceBuildingID);
            RequestManager.inst.SendRequest("Map:placeFestivalBoss", data,null, true);
          
        };
        UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", param);
    }

    /// <summary>
    /// Shows the current shop price in a gold confirmation; confirming buys and uses the item in a
    /// single ItemBag call.
    /// </summary>
    private void BuyAndAdvanceTeleport(Coordinate targetLocation)
    {
        int gold = ItemBag.Instance.GetShopItemPrice(SHOPITEM_TELEPORT);
        GoldConsumePopup.Parameter param = new GoldConsumePopup.Parameter();
        param.goldNum = gold;
        Dictionary<string, string> para = new Dictionary<string, string>();
        para["num"] = gold.ToString();
        param.description = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_advanced_teleport_desc", para);
        param.confirmButtonClickEvent = () =>
        {
            Hashtable data = new Hashtable();
            data["kingdom_id"] = targetLocation.K;
            data["map_x"] = targetLocation.X;
            data["map_y"] = targetLocation.Y;
            ItemBag.Instance.BuyAndUseShopItem(SHOPITEM_TELEPORT, data, OnTeleportCallback);
        };
        UI.UIManager.inst.OpenPopup("GoldConsumePopup", param);
    }

    /// <summary>
    /// Reuses the advanced teleport gold text, filled with the price of the kingdom return item.
    /// </summary>
    private void BuyAndKingdomTeleportBack(Coordinate targetLocation)
    {
        int gold = ItemBag.Instance.GetShopItemPrice(KINGDOM_TELEPORT_BACK);
        GoldConsumePopup.Parameter param = new GoldConsumePopup.Parameter();
        param.goldNum = gold;
        Dictionary<string, string> para = new Dictionary<string, string>();
        para["num"] = gold.ToString();
        param.description = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_advanced_teleport_desc", para);
        param.confirmButtonClickEvent = () =>
        {
            Hashtable data = new Hashtable();
            data["kingdom_id"] = targetLocation.K;
            data["map_x"] = targetLocation.X;
            data["map_y"] = targetLocation.Y;
            ItemBag.Instance.BuyAndUseShopItem(KINGDOM_TELEPORT_BACK, data, OnKingdomTeleportCallback);
        };
        UI.UIManager.inst.OpenPopup("GoldConsumePopup", param);
    }

    /// <summary>
    /// A reply that is not a Hashtable is ignored, even on success. A success schedules a Lite-mode
    /// game restart. For the listed error code, the block is refreshed at the current m_T, meaning
    /// where the highlight is when the reply arrives.
    /// </summary>
    private void OnKingdomTeleportCallback(bool ret, object orgData)
    {
        Hashtable error = orgData as Hashtable;
        if (error == null)
            return;

        if (ret)
        {
            GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Lite);
        }
        else if (error.ContainsKey("errno"))
        {
            int errno;
            int.TryParse(error["errno"].ToString(), out errno);

            switch ((int)errno)
            {
                case 1400040:
                    var coord = m_MapData.ConvertWorldCoordinateToKXY(m_T);
                    Utils.RefreshBlock(coord);
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Success and failure are handled alike: only an errno in the reply has an effect, and only
    /// the listed code triggers a block refresh at the current m_T.
    /// </summary>
    private void OnTeleportCallback(bool ret, object orgData)
	{
		Hashtable error = orgData as Hashtable;
		if (error == null)
			return;

		if (error.ContainsKey("errno"))
		{
			int errno;
			int.TryParse(error["errno"].ToString(), out errno);
			switch (errno)
			{
			case 1400040:
				Coordinate coord = m_MapData.ConvertWorldCoordinateToKXY(m_T);
				Utils.RefreshBlock(coord);
				break;

			default:
				break;
			}
		}
	}

    /// <summary>
    /// After the shared errno handling, a teleport value in the reply replaces the stored pit
    /// teleport count; a value that does not parse stores 0.
    /// </summary>
    private void OnPitTeleportCallback(bool ret, object orgData)
    {
        Hashtable error = orgData as Hashtable;
        if (error == null)
            return;

        if (error.ContainsKey("errno"))
        {
            int errno;
            int.TryParse(error["errno"].ToString(), out errno);
            switch (errno)
            {
                case 1400040:
                    Coordinate coords = m_MapData.ConvertWorldCoordinateToKXY(m_T);
                    Utils.RefreshBlock(coords);
                    break;

                default:
                    break;
            }
        }

        if (error.ContainsKey("teleport"))
        {
            int teleportTimes ;
            int.TryParse(error["teleport"].ToString(), out teleportTimes);
            PitExplorePayload.Instance.PitTeleportTimes = teleportTimes;
        }
    }

    /// <summary>
    /// Unlike the other previews, the boss is parented to this transform rather than CityRoot, so
    /// it moves only in grid steps. The model loads through CreateModel, with the spawned root
    /// passed as data for OnMonsterLoad.
    /// </summary>
    private void GenerateWorldBoss()
    {
        var itemInfo = ConfigManager.inst.DB_Items.GetItem(m_AllianceBuildingID);
        if (itemInfo == null)
            return;

        var bossStaticInfo = ConfigManager.inst.DB_WorldBoss.GetData(itemInfo.Param1);
        if (bossStaticInfo == null)
            return;
 
        GameObject go = PrefabManagerEx.Instance.Spawn("WORLD_BOSS", m_Parent);
        if (go)
        {
            // 建筑
            go.transform.parent = this.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            var monsterController = go.GetComponentsInChildren<PVEMonsterTile>(true)[0];
            monsterController.CreateModel(bossStaticInfo.Type, OnMonsterLoad, go);
        }
    }

    /// <summary>
    /// Works on the spawned root passed as data, not on the loaded object o. SpriteRenderer derives
    /// from Renderer, so sprites receive both offsets: a sprite at order 5 ends at 406, while
    /// another renderer at 5 ends at 206. Everything moves to the HUD sorting layer and the
    /// TeleportUI layer.
    /// </summary>
    void OnMonsterLoad(GameObject o, object data)
    {
        GameObject go = data as GameObject;

        List<Renderer> renderers = new List<Renderer>();
        go.GetComponentsInChildren<Renderer>(true, renderers);
        for (int i = 0, count = renderers.Count; i < count; ++i)
        {
            renderers[i].sortingOrder = renderers[i].sortingOrder + 201;
            renderers[i].sortingLayerName = "HUD";
        }
        List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
        go.GetComponentsInChildren<SpriteRenderer>(true, spriteRenderers);
        for (int i = 0, count = spriteRenderers.Count; i < count; ++i)
        {
            spriteRenderers[i].sortingOrder = spriteRenderers[i].sortingOrder + 200;
            spriteRenderers[i].sortingLayerName = "HUD";
        }

        int layer = LayerMask.NameToLayer("TeleportUI");
        NGUITools.SetLayer(go, layer);
    }

    /// <summary>
    /// The world boss has its own async path. Every other preview is spawned under m_Parent and
    /// then moved under CityRoot, so it follows the finger. Modes with no case, or a city mode
    /// without CityData, leave go null and nothing is shown.
    /// </summary>
    private void GenerateBuilding (object data)
	{
        if (m_TeleportMode == TeleportMode.PLACE_WORLD_BOSS)
        {
            GenerateWorldBoss();
            return;
        }

		GameObject go = null;
        switch (m_TeleportMode) {
            case TeleportMode.ADVANCE_TELEPORT:
            case TeleportMode.ALLIANCE_TELEPORT:
            case TeleportMode.BEGINNER_TELEPORT:
            case TeleportMode.WORLD_TELEPORT:
            case TeleportMode.KINGDOM_TELEPORT_BACK:
            case TeleportMode.FORTRESS_TELEPORT:
            case TeleportMode.ADVANCE_PIT_TELEPORT:
            {
                DB.CityData cityData = data as DB.CityData;
                if (cityData != null) {
                    // The stronghold level is clamped to a valid prefab index: level 0 or 1 gives
                    // 0, level 5 gives 4, and a level beyond the array gives the last prefab.
                    int idx = Math.Min (Math.Max (0, cityData.buildings.level_stronghold - 1), MapUtils.CityPrefabNames.Length - 1);
                    go = PrefabManagerEx.Instance.Spawn (MapUtils.CityPrefabNames [idx], m_Parent);
                }
            }
            break;
            // Each alliance building case spawns its own prefab index and resets the controller on
            // it; GetComponent must find that controller on the prefab root.
            case TeleportMode.PLACE_FORTRESS:
            {
                go = PrefabManagerEx.Instance.Spawn (MapUtils.GetAllianceBuildingPrefab (0), m_Parent);
                AllianceFortressController controller = go.GetComponent<AllianceFortressController> ();
                controller.Reset ();
            }
            break;
			case TeleportMode.PLACE_WAREHOUSE:
				{
					go = PrefabManagerEx.Instance.Spawn (MapUtils.GetAllianceBuildingPrefab(2), m_Parent);
					AllianceStoreHouseController controller = go.GetComponent<AllianceStoreHouseController> ();
					controller.Reset ();
				}
				break;
			case TeleportMode.PLACE_FARM:
				{
					go = PrefabManagerEx.Instance.Spawn (MapUtils.GetAllianceBuildingPrefab(3), m_Parent);
					AllianceSuperMineController controller = go.GetComponent<AllianceSuperMineController> ();
					controller.Reset ();
				}
			break;
			case TeleportMode.PLACE_SAWMILL:
				{
					go = PrefabManagerEx.Instance.Spawn (MapUtils.GetAllianceBuildingPrefab(4), m_Parent);
					AllianceSuperMineController controller = go.GetComponent<AllianceSuperMineController> ();
					controller.Reset ();
				}
				break;
			case TeleportMode.PLACE_MINE:
				{
					go = PrefabManagerEx.Instance.Spawn (MapUtils.GetAllianceBuildingPrefab(5), m_Parent);
					AllianceSuperMineController controller = go.GetComponent<AllianceSuperMineController> ();
					controller.Reset ();
				}
				break;
			case TeleportMode.PLACE_HOUSE:
				{
					go = PrefabManagerEx.Instance.Spawn (MapUtils.GetAllianceBuildingPrefab(6), m_Parent);
					AllianceSuperMineController controller = go.GetComponent<AllianceSuperMineController> ();
					controller.Reset ();
				}
				break;
			case TeleportMode.PLACE_PORTAL:
				{
					go = PrefabManagerEx.Instance.Spawn (MapUtils.GetAllianceBuildingPrefab(7), m_Parent);
					AlliancePortalController controller = go.GetComponent<AlliancePortalController> ();
					controller.Reset ();
				}
				break;
			case TeleportMode.PLACE_HOSPITAL:
				{
					go = PrefabManagerEx.Instance.Spawn (MapUtils.GetAllianceBuildingPrefab(8), m_Parent);
					AllianceHospitalController controller = go.GetComponent<AllianceHospitalController> ();
					controller.Reset ();
				}
				break;
			case TeleportMode.PLACE_DRAGON_ALTAR:
				{
					go = PrefabManagerEx.Instance.Spawn (MapUtils.GetAllianceBuildingPrefab(9), m_Parent);
					AllianceDragonAltarController controller = go.GetComponent<AllianceDragonAltarController> ();
					controller.Reset ();
				}
				break;
        }
		// Sprite orders are raised by 200 and moved to the HUD sorting layer so the preview draws
		// above the map; the TeleportUI layer is applied to the whole hierarchy.
		if (go) {
			go.transform.parent = CityRoot.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			List<SpriteRenderer> renderers = new List<SpriteRenderer> ();
			go.GetComponentsInChildren<SpriteRenderer> (true, renderers);
			for (int i = 0, count = renderers.Count; i < count; ++i) {
				renderers [i].sortingOrder += 200;
				renderers [i].sortingLayerName = "HUD";
			}
			int layer = LayerMask.NameToLayer ("TeleportUI");
			NGUITools.SetLayer (go, layer);
		}
	}
}
