/*
 * Renders one troop or trap entry in a training list: portrait, name, tier, locked or unlocked
 * look, and a training marker. UpdateUI must be called first, because it stores the unit that
 * HighLight, UnHighLight and the Unit property read and sets the click callback. Lock state comes
 * from BarracksManager and decides which of the four state objects is active. HighLight and
 * UnHighLight switch between the highlighted and plain versions of that state. OnClick passes this
 * renderer to the stored callback.
 */
using System;
using UnityEngine;
using I2.Loc;

public class UnitRender : MonoBehaviour {
    public GameObject highLight_normal;
    public GameObject highLight_locked;
    public GameObject normal;
    public GameObject locked;
    public UISprite unitTrainningSprite;
    public UISprite trapTrainningSprite;
    public UITexture portraitTexture;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public Action<UnitRender>  OnUnitRenderClick;

    private Unit_StatisticsInfo unit;
    /// <summary>
    /// Points to the trap or unit training sprite, chosen in UpdateUI from the unit's building
    /// type.
    /// </summary>
    private UISprite trainningIcon;

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void UpdateUI(Unit_StatisticsInfo unit, long buildingID, Action<UnitRender> OnUnitRenderClick, UIScrollView scrollView)
    {
        this.unit = unit;
        this.OnUnitRenderClick = OnUnitRenderClick;
        // Both training sprites are hidden first, so only the chosen one can show again.
        unitTrainningSprite.gameObject.SetActive(false);
        trapTrainningSprite.gameObject.SetActive(false);
        // Units from a fortress use the trap training sprite; all others use the unit training
        // sprite.
        if (unit.FromBuildingType == "fortress")
        {
            trainningIcon = trapTrainningSprite;
        }
        else 
        {
            trainningIcon = unitTrainningSprite;
        }
        // All four state objects are turned off so exactly one is turned on below.
        HideAllState();
        if (BarracksManager.Instance.IsUnitUnlocked(unit.internalId))
        {
            normal.SetActive(true);
            GreyUtility.Normal(locked);
            GreyUtility.Normal(portraitTexture.gameObject);
            // The marker shows only when this building is currently training this same unit.
            var currentUnit = BarracksManager.Instance.GetCurrentTrainningUnit(buildingID);
            if (currentUnit != null && currentUnit.internalId == unit.internalId)
            {
                trainningIcon.gameObject.SetActive(true);
            }
            else
            {
                trainningIcon.gameObject.SetActive(false);
            }
        }
        else
        {
            locked.SetActive(true);
            GreyUtility.Grey(locked);
            GreyUtility.Grey(portraitTexture.gameObject);
        }
        // Includes inactive children, so every label, including hidden-state ones, gets the troop
        // name.
        UILabel[] labels = this.GetComponentsInChildren<UILabel>(true);

        foreach (UILabel label in labels)
        {
            label.text = ScriptLocalization.Get(unit.Troop_Name_LOC_ID, true);
        }

        // Range, stables and barracks units load their portrait through Utils.SetPortrait; every
        // other building type goes through BuilderFactory with the same texture path.
        if (unit.FromBuildingType == "range" || unit.FromBuildingType == "stables" || unit.FromBuildingType == "barracks")
        {
            Utils.SetPortrait(portraitTexture, string.Format("Texture/Unit/portrait_unit_{0}", unit.ID));
        }
        else
        {
            BuilderFactory.Instance.HandyBuild(portraitTexture, string.Format("Texture/Unit/portrait_unit_{0}", unit.ID));
        }

        nameLabel.text = ScriptLocalization.Get(unit.Troop_Name_LOC_ID, true);
        // Set after the label loop above, which would otherwise overwrite the tier with the troop
        // name.
        levelLabel.text = Utils.GetRomaNumeralsBelowTen(unit.Troop_Tier);
        InternalID = unit.internalId;

        // Needs a UIDragScrollView on this object; dragging the row then scrolls the given list.
        GetComponent<UIDragScrollView>().scrollView = scrollView;
    }

    void HideAllState()
    {
        highLight_normal.SetActive(false);
        highLight_locked.SetActive(false);
        normal.SetActive(false);
        locked.SetActive(false);
    }

    public void HighLight()
    {
        HideAllState();
        // Lock state is checked again here, so a unit unlocked since UpdateUI gets the unlocked
        // highlight.
        if (BarracksManager.Instance.IsUnitUnlocked(unit.internalId))
        {
            highLight_normal.SetActive(true);
        }
        else
        {
            highLight_locked.SetActive(true);
        }
    }

    public void UnHighLight()
    {
        HideAllState();
        if (BarracksManager.Instance.IsUnitUnlocked(unit.internalId))
        {
            normal.SetActive(true);
        }
        else
        {
            locked.SetActive(true);
        }
    }

    public Unit_StatisticsInfo Unit {
        get { return unit; }
    }

    public void OnClick()
    {
        // Runs the click callback only when one was set through UpdateUI.
        if (OnUnitRenderClick != null)
        {
            OnUnitRenderClick(this);
        }
    }

    /// <summary>
    /// Copied from the unit's internalId in UpdateUI.
    /// </summary>
    public int InternalID;
}
