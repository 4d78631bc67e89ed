/*
 * One selectable entry in the building-selection row. SetDetails copies the building's type, id
 * and requirement flag, swaps in the building prefab as the icon, shows the lock when requirements
 * are unmet, clears any highlight and binds drags to the owning scroll view. Entries are reused,
 * so every call resets all of this state. OnClick hands the entry itself to the callback given in
 * SetDetails.
 */
using System;
using UnityEngine;

public class ConstructionBuildingRender : MonoBehaviour
{
    public UITexture mBuildingIcon;
    public UILabel mBuildingName;
    public GameObject lockImage;
    public GameObject selectImage;
    public UIWidget uI2DSpriteIcon;
    public Action<ConstructionBuildingRender> OnUnitRenderClick;

    private bool isOK;
    private int interalID;
    private string iconName;
    private BuildingInfo buildingInfo;
    private string buildingType;

    public class RenderData
    {
        public BuildingInfo buildingInfo;
        public bool bRequirementsOk;
        public RenderData(bool bRequirementsOk, BuildingInfo buildingInfo)
        {
            this.buildingInfo = buildingInfo;
            this.bRequirementsOk = bRequirementsOk;
        }

    }

    public void SetDetails(RenderData data, Action<ConstructionBuildingRender> OnUnitRenderClick, UIScrollView scrollView)
    {
        this.OnUnitRenderClick = OnUnitRenderClick;
        // The stored path is the same one loaded below, e.g. image path "farm" gives
        // "Prefab/UI/BuildingPrefab/ui_farm_l1".
        this.iconName = "Prefab/UI/BuildingPrefab/ui_" + data.buildingInfo.Building_ImagePath + "_l1";
        this.IsOK = data.bRequirementsOk;
        this.InternalID = data.buildingInfo.internalId;
        this.buildingType = data.buildingInfo.Type;
        buildingInfo = data.buildingInfo;
        mBuildingName.text = Utils.XLAT(buildingInfo.Type + "_name");

        var UIBuilding = AssetManager.Instance.HandyLoad("Prefab/UI/BuildingPrefab/ui_" + data.buildingInfo.Building_ImagePath + "_l1", null) as GameObject;
        if (UIBuilding != null)
        {
            // Destroy is deferred until the end of the frame, so childCount stays fixed during
            // this loop and every old icon child is removed.
            for (int i = 0; i < this.uI2DSpriteIcon.transform.childCount; i++)
            {
                Destroy(this.uI2DSpriteIcon.transform.GetChild(i).gameObject);
            }

            GameObject buildingIconDisplay = NGUITools.AddChild(this.uI2DSpriteIcon.gameObject, UIBuilding);
            var spr = buildingIconDisplay.GetComponent<UI2DSprite>();
            spr.depth = 25;
        }


        if (IsOK == true)
        {
            lockImage.SetActive(false);
        }
        else
        {
            lockImage.SetActive(true);
        }

        // A reused entry may still be highlighted from an earlier showing, so the highlight is
        // cleared here.
        UnHighLight();
        GetComponent<UIDragScrollView>().scrollView = scrollView;
    }

    public void HighLight()
    {
        selectImage.SetActive(true);
    }

    public void UnHighLight()
    {
        selectImage.SetActive(false);
    }

    public bool IsOK
    {
        get { return isOK; }
        set { isOK = value; }
    }

    public int InternalID
    {
        get { return interalID; }
        set { interalID = value; }
    }

    public string IconName
    {
        get { return iconName; }
    }

    public string BuildingName
    {
        // Returns the building's ID, not its Type; BuildingType holds the type.
        get { return buildingInfo.ID; }
    }

    public string BuildingType
    {
        get { return buildingType; }
    }

    public void OnClick()
    {
        if (OnUnitRenderClick != null)
        {
            OnUnitRenderClick(this);
        }
    }
}
