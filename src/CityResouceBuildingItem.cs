/*
 * Renders one row of the city stats list: a resource building's icon, level and hourly output
 * compared with its base rate. SetData clears the old state, subscribes to city map updates,
 * stores the building item and its shared ResouceGenSpeedData, then draws; later updates for the
 * same building id redraw the row. Icon objects are cached per prefab path and moved under
 * buildingContainer when reused. Clear unsubscribes and hides the current icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;


public class CityResouceBuildingItem : MonoBehaviour
{
    [HideInInspector]
    public CityManager.BuildingItem mBuildingItem;
    public UILabel level;
    public UILabel speed;
    public GameObject buildingContainer;

    private ResouceGenSpeedData data;
    private GameObject building;
    public GameObject itemRoot;
    /// <summary>
    /// Largest icon width or height in pixels.
    /// </summary>
    private int MAX_SIZE = 320;
    /// <summary>
    /// Keyed by prefab path. Entries are added but never removed.
    /// </summary>
    private Dictionary<string, GameObject> buildings = new Dictionary<string, GameObject>();

    private void UpdateUI()
    {
        BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData(mBuildingItem.mType, mBuildingItem.mLevel);
        string path = "Prefab/UI/BuildingPrefab/ui_" + buildingInfo.Building_ImagePath + "_l1";
        double normalSpeed = buildingInfo.GenerateInHour;

        // Re-reads the speed data for the current level before any values are formatted.
        data.Refresh();
        RefreshBuildingIcon(path);
        level.text = ScriptLocalization.Get("id_level", true) + " " + mBuildingItem.mLevel;
        string speedValue = string.Empty;

        BuildingControllerResource ctr = CitadelSystem.inst.GetBuildControllerFromBuildingItem(mBuildingItem) as BuildingControllerResource;
        // GenerateSpeed is per second, so multiplying by 3600 gives an hourly figure. The "as"
        // cast gives null if the controller is not a BuildingControllerResource.
        float actualSpeed = (float)ctr.GenerateSpeed * 3600f;
        string sign = actualSpeed >= normalSpeed ? "+" : "-";
        // With a base of 1000 and an actual rate of 1200 the row shows "1000+200". An actual rate
        // of 900 gives "1000-100", and an equal rate gives "+0".
        speedValue = "[B4B4B4]" + Utils.ConvertNumberToNormalString((long)normalSpeed) + "[-]" + "[54AE07]" + sign + "" + Utils.ConvertNumberToNormalString((long)Math.Abs(actualSpeed - normalSpeed)) + "[-]";
        speed.text = speedValue;
    }

    private GameObject GetItem(string path)
    {
        GameObject go = null;
        // Reuses the cached icon for this path and re-parents it in case Release moved it away.
        if (buildings.ContainsKey(path))
        {
            GameObject temp = buildings[path];
            temp.transform.parent = buildingContainer.transform;
            go = temp;
        }

        if (go == null)
        {
            // The first request for a path loads the prefab and instantiates it under the
            // container.
            GameObject prefab = AssetManager.Instance.HandyLoad(path, null) as GameObject;
            go = NGUITools.AddChild(buildingContainer, prefab);
            buildings.Add(path, go);
        }
        NGUITools.SetActive(go, true);
        Utils.SetLayer(go, base.gameObject.layer);
        return go;
    }

    /// <summary>
    /// Parks an icon hidden under itemRoot.
    /// </summary>
    private void Release(GameObject go)
    {
        NGUITools.SetActive(go, false);
        go.transform.parent = itemRoot.transform;
    }

    private void RefreshBuildingIcon(string path)
    {
        building = GetItem(path);        
        if (building != null)
        {
            // The depth is set to 3 and then to 4 on the same component, so it ends at 4.
            building.GetComponent<UI2DSprite>().depth = 3;
            UI2DSprite mSprite = building.GetComponent<UI2DSprite>();
            mSprite.depth = 4;
            // The width is scaled first, then the height, so both end at most 320. A 640x200
            // sprite becomes 320x100. A 200x800 sprite skips the width step and becomes 80x320.
            if (mSprite.width > MAX_SIZE)
            {
                float ratio = ((float)MAX_SIZE) / (float)mSprite.width;
                mSprite.width = MAX_SIZE;
                mSprite.height = (int)(mSprite.height * ratio);
            }
            if (mSprite.height > MAX_SIZE)
            {
                float ratio = ((float)MAX_SIZE) / (float)mSprite.height;
                mSprite.height = MAX_SIZE;
                mSprite.width = (int)(mSprite.width * ratio);
            }
        }
    }

    private void Init()
    {
        DB.DBManager.inst.DB_CityMap.onDataUpdated += OnUpgradeBuilding;
    }


    /// <summary>
    /// Hides the current icon but keeps it in the cache.
    /// </summary>
    public void Clear()
    {
        mBuildingItem = null;
        if (building != null)
        {
            building.SetActive(false);
        }
        // Removing a handler that was never added does nothing, so Clear can run before Init.
        DB.DBManager.inst.DB_CityMap.onDataUpdated -= OnUpgradeBuilding;
    }

    private void OnDestroy()
    {
        // Skips the unsubscribe while the engine is unavailable or shutting down.
        if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown)
        {
		    DB.DBManager.inst.DB_CityMap.onDataUpdated -= OnUpgradeBuilding;
        }
    }

    public void OnUpgradeBuilding(DB.CityMapData cmd)
    {
        if (IsID(cmd.buildingId))
        {
            UpdateUI();
        }
    }

    public bool IsID(long ID)
    {
        if (mBuildingItem != null)
        {
            return mBuildingItem.mID == ID;
        }
        return false;
    }

    /// <summary>
    /// Clear runs before Init, so the handler is subscribed once per SetData call rather than
    /// piling up.
    /// </summary>
    public void SetData(CityManager.BuildingItem mBuildingItem, ResouceGenSpeedData data)
    {
        this.Clear();
        this.Init();
        this.mBuildingItem = mBuildingItem;
        this.data = data;
        this.UpdateUI();
    }

    public string GamePath
    {
        get
        {
            return "Prefab/UI/BuildingPrefab/ui_";
        }
    }
}
