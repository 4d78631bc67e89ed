/*
 * Shows the cost of unlocking one rural block and sends the unlock request. OnOpen stores the
 * block config and the block's GameObject from Parameter. OnShow runs Init, which rebuilds one
 * requirement row for each needed resource from the player's current stock, records any shortfall
 * and prices an instant unlock in gold. The unlock buttons either send City:blockUnlock directly
 * or, when stock is short, open BuildingResPopUp, whose callback sends the request with a gold
 * amount. Each request's response callback calls UnlockBlock on the target's RuralBlock and closes
 * the dialog through OnCloseBtnPressed, whose Reset also runs at the start of Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RuralBlockUnlockDialog : UI.Dialog
{
    public class Parameter : DialogParameter
    {
        public RuralBlockInfo curRbi;
        public GameObject target;
    }

    // stores requirements item prefabs
    private List<GameObject> _requirements = new List<GameObject>();
    private RuralBlockInfo curRbi;
    private GameObject tarGO;
    public ConstructionRequirementBtn btntemplate;
    public UIWidget focus;
    /// <summary>
    /// Y for the next requirement row; it starts at the template's Y and drops by each row's
    /// height.
    /// </summary>
    private float _requirementsY;
    public float zoomFocusDis = 0.8f;
    /// <summary>
    /// Set when any required resource is above the current stock; it decides whether
    /// OnUnlockPressed opens the popup.
    /// </summary>
    private bool bshowPopup = false;

    private Dictionary<string, int> m_lackitem = new Dictionary<string, int>(1);
    /// <summary>
    /// Maps icon path to shortfall for each short resource; Add throws on a repeated key, so Reset
    /// must clear this before Init fills it again.
    /// </summary>
    private Dictionary<string, long> m_lackRes = new Dictionary<string, long>(4);

    /// <summary>
    /// Holds "resources" mapped to a table of item type to full required amount, for short
    /// resources only; it goes to ItemBag.CalculateCost and to the popup.
    /// </summary>
    private Hashtable requireHT = new Hashtable();

    /// <summary>
    /// Gold price from ItemBag.CalculateCost for the short resources in requireHT.
    /// </summary>
    private int instUnlockAmount;


    void Init()
    {
        // Clears the rows from an earlier showing so rebuilding does not duplicate them.
        Reset();
        CitadelSystem.inst.FocusConstructionBuilding(tarGO, focus, zoomFocusDis);
        
        Hashtable needItems = new Hashtable();
        requireHT.Clear();

        _requirementsY = btntemplate.transform.localPosition.y;

        DB.CityData cityData = DB.DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
        // Worked case: reqFood 5000 with 3200 in stock adds a row marked short, stores 1800 in
        // m_lackRes and the full 5000 in needItems. Wood, silver and ore below follow the same
        // steps, and a requirement of 0 adds no row.
        if (this.curRbi.reqFood > 0)
        {
            string icon = "Texture/BuildingConstruction/food_icon";
            double amount = cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD);
            AddRequirement(icon, null, amount, this.curRbi.reqFood, 
                           new EventDelegate(delegate() {
							    GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.FOOD);
						   }));
            
            if (amount < this.curRbi.reqFood)
            {
                bshowPopup = true;
                // Convert.ToInt32 rounds the double shortfall to the nearest int.
                m_lackRes.Add(icon, System.Convert.ToInt32((this.curRbi.reqFood - amount)));
                needItems[ItemBag.ItemType.food] = this.curRbi.reqFood;
            }
        }
        
        if (this.curRbi.reqWood > 0)
        {
            string icon = "Texture/BuildingConstruction/wood_icon";
            double amount = cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD);
            AddRequirement(icon, null, amount, this.curRbi.reqWood, 
                           new EventDelegate(delegate() {
							    GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.WOOD);
						   }));
            
            if (amount < this.curRbi.reqWood)
            {
                bshowPopup = true;
                m_lackRes.Add(icon, System.Convert.ToInt32((this.curRbi.reqWood - amount)));
                needItems[ItemBag.ItemType.wood] = this.curRbi.reqWood;
            }
        }
        
        if (this.curRbi.reqSilver > 0)
        {
            string icon = "Texture/BuildingConstruction/silver_icon";
            double amount = cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER);
            AddRequirement(icon, null, amount, this.curRbi.reqSilver, 
                           new EventDelegate(delegate() {
							    GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.SILVER);
						   }));
            
            if (amount < this.curRbi.reqSilver)
            {
                bshowPopup = true;
                m_lackRes.Add(icon, System.Convert.ToInt32((this.curRbi.reqSilver - amount)));
                needItems[ItemBag.ItemType.silver] = this.curRbi.reqSilver;
            }
        }
        
        if (this.curRbi.reqOre > 0)
        {
            string icon = "Texture/BuildingConstruction/ore_icon";
            double amount = cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE);
            AddRequirement(icon, null, amount, this.curRbi.reqOre, 
                           new EventDelegate(delegate() {
							    GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.ORE);
						   }));
            
            if (amount < this.curRbi.reqOre)
            {
                bshowPopup = true;
                m_lackRes.Add(icon, System.Convert.ToInt32((this.curRbi.reqOre - amount)));
                needItems[ItemBag.ItemType.ore] = this.curRbi.reqOre;
            }
        }

        // The template stays hidden while its clones show; Reset reactivates it so it can be
        // copied again.
        this.btntemplate.gameObject.SetActive(false);

        requireHT["resources"] = needItems;
        instUnlockAmount = ItemBag.CalculateCost(requireHT);
    }

    public GameObject AddRequirement(string icon, string name, double amount, double need, EventDelegate ed = null)
    {
        // Each row is a copy of the template under the same parent.
        GameObject prefab = Utils.DuplicateGOB(btntemplate.gameObject, btntemplate.transform.parent);

        prefab.SetActive(true);

        ConstructionRequirementBtn c = prefab.GetComponent<ConstructionRequirementBtn>();
        UIButton GM_btn = c.mGetMoreBtn.GetComponent<UIButton>();
        // Clearing first drops handlers copied from the template, so the get-more button runs only
        // the given delegate, or nothing when ed is null.
        GM_btn.onClick.Clear();
        if (ed != null)
        {
            GM_btn.onClick.Add(ed);
        }

        string red = "[e71200]";
        string reset = "[-]";
        string detail;
        // A short amount is wrapped in NGUI color markup opened by red and closed by reset; both
        // numbers are cast to long, which drops any fraction.
        if (amount < need)
            detail = red + Utils.ConvertNumberToNormalString((long)(amount)) + reset + "/" + Utils.ConvertNumberToNormalString((long)(need));
        else
            detail = Utils.ConvertNumberToNormalString((long)(amount)) + "/" + Utils.ConvertNumberToNormalString((long)(need));

        c.SetDetails(icon, detail, null, amount >= need, true);

        _requirements.Add(prefab);
        this.AdjustHeight(ref prefab);

        return prefab;
    }

    private void AdjustHeight(ref GameObject prefab)
    {
        // Example: a template at y 0 with rows 60 high places the rows at 0, -60 and -120.
        Utils.SetLPY(prefab, _requirementsY);
        _requirementsY -= prefab.GetComponent<UIWidget>().height;
    }

    public void OnUnlockPressed()
    {
        // Short stock goes to the popup, which offers to buy the shortfall and reports back
        // through ConfiremCallBack.
        if (bshowPopup)
        {
            UI.UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter()
                                          {
                lackItem = m_lackitem,
                lackRes = m_lackRes,
                requireRes = requireHT,
                action = I2.Loc.ScriptLocalization.Get("id_uppercase_unlock"),
                gold = this.instUnlockAmount,
                buyResourCallBack = ConfiremCallBack,
                title = I2.Loc.ScriptLocalization.Get("construction_build_notenoughresource"),
                content = I2.Loc.ScriptLocalization.Get("rural_area_unlock_resources_not_enough_description")
                                          });
        }
        else
        {
            // Enough of every resource: a plain unlock with no gold.
            UnlockBlock(false);
        }
        
    }


    public void OnInstUnlockPressed()
    {
        // Without enough gold, this opens the gold resource flow and sends no request.
        if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= instUnlockAmount)
        {
            UnlockBlock(true);
        }
        else
        {
            GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.GOLD);
        }

    }

    void ConfiremCallBack(int gold)
    {
        // gold is the amount the popup passes back; the request carries it with instant set to
        // false.
        if (PlayerData.inst.hostPlayer.Currency < gold)
        {
            Utils.ShowNotEnoughGoldTip();
            return;
        }

        if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= gold)
        {
            HubPort port = MessageHub.inst.GetPortByAction("City:blockUnlock");
            port.SendRequest(Utils.Hash(
                "city_id", CityManager.inst.GetCityID(),
                "block_id", curRbi.internalId,
                "instant", false,
                "gold", gold),
                                    (ret, obj)=>{
                                        //close dlg
                                        tarGO.GetComponent<RuralBlock>().UnlockBlock();
                                        OnCloseBtnPressed();
                                    },true);

            // The sound plays right after the request is sent, without waiting for the response.
            AudioManager.Instance.PlaySound("sfx_rural_unlock_rural_area", false);
            
        }
    }

    /// <summary>
    /// Unlock the current selected building without check
    /// </summary>
    void UnlockBlock(bool instant)
    {
        HubPort port = MessageHub.inst.GetPortByAction("City:blockUnlock");
        // instant is true from OnInstUnlockPressed after its gold check, and false from
        // OnUnlockPressed when nothing is short.
        port.SendRequest(Utils.Hash(
            "city_id", CityManager.inst.GetCityID(),
            "block_id", curRbi.internalId,
            "instant", instant),
                                (ret, obj)=>{
                                    //close dlg
                                    tarGO.GetComponent<RuralBlock>().UnlockBlock();
                                    OnCloseBtnPressed();
                                },true);
        AudioManager.Instance.PlaySound("sfx_rural_unlock_rural_area", false);
    }

    public void OnCloseBtnPressed()
    {
        // Reset destroys the rows before the dialog closes.
        Reset();
        UI.UIManager.inst.CloseDlg();
    }

    void Reset() 
    {
        // Rows go back through PrefabManagerEx, walking from the end of the list.
        for (int i = _requirements.Count - 1; i >= 0; --i)
        {
            PrefabManagerEx.Instance.Destroy(_requirements[i]);
        }
        _requirements.Clear();
        _requirementsY = btntemplate.transform.localPosition.y;
        btntemplate.gameObject.SetActive(true);

        // m_lackRes must be empty before the next Init adds to it.
        m_lackRes.Clear();
        bshowPopup = false;
    }

    #region implement abstract methods

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // orgParam must be a Parameter; otherwise the as cast gives null and reading its fields
        // throws.
        Parameter param = orgParam as Parameter;
        curRbi = param.curRbi;
        tarGO = param.target;
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Rebuilding on each show picks up any change in stock since the last showing.
        Init();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }
    #endregion


}
