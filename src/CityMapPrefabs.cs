/*
 * Holds the city map's building and plot prefab references and connects the map to the city
 * camera. Init restricts the camera to the rectangle spanned by the boundary widget and subscribes
 * FarSightMove, which shifts the farsight layer by each camera move scaled by farsightfactor.
 * Dispose undoes both steps and restores the layer's saved position, so it expects Init to have
 * run first. The class also forwards map clicks to listeners and finds rural blocks by ID.
 */
using UnityEngine;
using UI;

public class CityMapPrefabs : MonoBehaviour
{
    public GameObject mHouseBuilding;                    
    public GameObject mFarmBuilding;                     
    public GameObject mLumberMillBuilding;               
    public GameObject mMineBuilding;                     
    public GameObject mStrongholdBuilding;               
    public GameObject mWallBuilding;                     
    public GameObject mParadeGround;
    public GameObject mBarracksBuilding;
    public GameObject mRangeBuilding;
    public GameObject mStablesBuilding;
    public GameObject mSanctumBuilding;
    public GameObject mWorkshopBuilding;
    public GameObject mForgeBuilding;
    public GameObject mMarketplaceBuilding;
    public GameObject mStorehouseBuilding;
    public GameObject mUniversityBuilding;
    public GameObject mHospitalBuilding;
    public GameObject mEmbassyBuilding;
    public GameObject mWarRallyBuilding;
    public GameObject mWatchTowerBuilding;
    public GameObject mDragonLairBuilding;               
    public GameObject mFortressBuilding;
	public GameObject mMilitaryTentBuildng;  
	public GameObject mWishWellBuilding; 
    public GameObject mDragonKnight;                     
    public GameObject mBlockerSprite;
    public GameObject mUrbanPlots;                       
    public GameObject mRuralPlots;                       
    public UIWidget boundary;                           
    private CityCamera _cityCamera;                     

	public GameObject farsight;
	public GameObject MapRoot;
	public GameObject BuildingRoot;
	public float farsightfactor = 1.0f;
	/// <summary>
	/// Farsight position saved by Init and restored by Dispose.
	/// </summary>
	private Vector3 oriPos;

	public float urbanScale = 1.0f;
	public float focusBuildingTime = 0.3f;
	
	public delegate void OnCityMapClickedEvent();
	public event OnCityMapClickedEvent onCityMapClicked;
	
    /// <summary>
    /// Initial setup: camera boundary and farsight tracking.
    /// </summary>
    public void Init()
    {
		if ( UIManager.inst != null )
		{
			if ( UIManager.inst.cityCamera != null )
			{
            	_cityCamera = UIManager.inst.cityCamera;
				if ( _cityCamera )
				{
					_cityCamera.UseBoundary = true;
					Rect boundaryRect = new Rect();
					Vector3[] corners = boundary.worldCorners;
					// NGUI worldCorners run bottom-left, top-left, top-right, bottom-right, so
					// corners 0 and 2 span the rect: (-10,-5) and (30,15) give x -10, y -5, width
					// 40 and height 20.
					boundaryRect.Set( corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
					_cityCamera.Boundary = boundaryRect;
					_cityCamera.onCityCameraMove += FarSightMove;
				}
			}
		}
		
		// Runs even when no camera is found, so Dispose has a position to restore; farsight must
		// be assigned.
		oriPos = farsight.transform.localPosition;
    }

	public void Dispose()
	{
		if ( _cityCamera != null )
		{
			_cityCamera.UseBoundary = false;
			_cityCamera.onCityCameraMove -= FarSightMove;
		}
		farsight.transform.localPosition = oriPos;
	}

	private void FarSightMove(Vector2 obj)
	{
		if (farsight == null)
			return ;

		Vector3 pos = farsight.transform.localPosition;
		// A camera delta of (4,2) with factor 0.5 moves farsight by (2,1), and z is unchanged.
		Vector2 zoom = obj * farsightfactor;
		pos += new Vector3(zoom.x,zoom.y);
		farsight.transform.localPosition = pos;
	}
	
	public void OnCityMapClicked()
	{
		// The null check skips invoking the event when it has no subscribers.
		if ( onCityMapClicked != null )
		{
			onCityMapClicked();
		}
	}
	
	public RuralBlock GetRuralBlock( int id )
	{
		// Searches the child RuralBlocks on every call and compares IDs as strings, so 7 matches
		// "7"; returns the first match, or null if there is none.
		RuralBlock[] blocks = GetComponentsInChildren<RuralBlock>();
		foreach( RuralBlock block in blocks )
		{
			if ( block.id == id.ToString() )
				return block;
		}
		return null;
	}
}
