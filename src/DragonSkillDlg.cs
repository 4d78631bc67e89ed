/*
 * Runs the main dragon skill screen, which shows a 3D dragon model, its name and tendency
 * description, a power item, one container per skill category and a tendency skill bar. It also
 * has buttons to reset all skills, open the config dialog, rename the dragon and view help. OnOpen
 * creates and mounts the dragon view and subscribes to dragon data changes, dragon skill data
 * changes and UI drags. OnClose disposes the view, clears the containers and unsubscribes. Data
 * changes for the local player only set needRefresh, and Update runs the full UpdateUI on the next
 * frame. Dragging over the dragon texture rotates the model.
 */
using UnityEngine;
using DB;
using UI;

public class DragonSkillDlg : Dialog
{
    public UILabel title;
    public UILabel dragonName;
    public UILabel dragonDesc;
    public UITexture renameIcon;
    public SkillContainer[] container;
    public DragonPowerItem powerItem;

    public GameObject dragonRoot;
    /// <summary>
    /// Created only when dragonRoot is set, and every use checks it for null.
    /// </summary>
    private DragonView _dragonView;

    public UITexture dragonTexture;

    public GameObject nomarlBg;
    public GameObject light_01_bg;
    public GameObject light_02_bg;
    public GameObject dark_01_bg;
    public GameObject dark_02_bg;

    public GameObject resetSkillEffect;

    public UIButton resetButton;
    public UIButton assignButton;

    public DragonTendencySkilBar tendencySkillBar;

	/// <summary>
	/// Set by data change events and cleared by UpdateUI, so several events before one frame cause
	/// a single refresh.
	/// </summary>
	private bool needRefresh = false;

    /// <summary>
    /// Divides the drag distance to get the rotation. For example, a factor of 2 turns a 10-pixel
    /// drag into 5 degrees.
    /// </summary>
    public float dragonRotateFactor = 1.0f;

    private void PlayDragonBg()
    {
        // All backgrounds are turned off first, so only the one for the current tendency stays on.
        // A tendency not listed leaves none shown.
        NGUITools.SetActive(nomarlBg, false);
        NGUITools.SetActive(light_01_bg, false);
        NGUITools.SetActive(light_02_bg, false);
        NGUITools.SetActive(dark_01_bg, false);
        NGUITools.SetActive(dark_02_bg, false);

        switch(PlayerData.inst.dragonData.tendency)
        {
            case DragonData.Tendency.normal:
            NGUITools.SetActive(nomarlBg, true);
                break;
            case DragonData.Tendency.pure:
            NGUITools.SetActive(light_01_bg, true);
                break;
            case DragonData.Tendency.shine:
            NGUITools.SetActive(light_02_bg, true);
                break;
            case DragonData.Tendency.swift:
            NGUITools.SetActive(dark_01_bg, true);
                break;
            case DragonData.Tendency.ferocious:
            NGUITools.SetActive(dark_02_bg, true);
                break;
        }
    }

    public override void OnOpen( UIControler.UIParameter orgParam )
    {
        base.OnOpen( orgParam );
        if (dragonRoot != null)
        {
            _dragonView = new DragonView();
            _dragonView.Mount(dragonRoot.transform);

            _dragonView.SetPosition(Vector3.zero);
            _dragonView.SetRotation(Quaternion.identity);
            _dragonView.SetScale(new Vector3(400,400,400));
            _dragonView.SetRendererLayer("UI3D");
        }

        AddEventHandler ();
        
        UpdateUI();

        // A pending guide puts a hint on the assign button once and then clears the flag.
        // DistributeSkill removes the hint.
        if(LinkerHub.Instance.NeedGuide)
        {
            LinkerHub.Instance.MountHint(assignButton.transform,0);
            LinkerHub.Instance.NeedGuide = false;
        }
 
    }

    
	public override void OnShow( UIControler.UIParameter orgParam )
	{
		base.OnShow( orgParam );
        // Each show reloads the model and plays idle, while UpdateUI plays the EnterUI trigger
        // instead.
        RefreshDragon();
	}
    public override void OnClose( UIControler.UIParameter orgParam )
    {
        if (_dragonView != null)
        {
            _dragonView.Dispose();
            _dragonView = null;
        }
        base.OnClose( orgParam );
        Clear ();

        // Pairs with AddEventHandler in OnOpen, so no handlers stay attached to the shared
        // databases or UICamera after the dialog closes.
        RemoveEventHandler ();
    }

	private void Update()
	{
		if( needRefresh )
		{
			UpdateUI();
		}
	}

    private void UpdateUI()
	{
		needRefresh = false;
        NGUITools.SetActive(resetSkillEffect, false);
        BuilderFactory.Instance.HandyBuild(renameIcon, Utils.GetUITextPath() + "item_dragon_rename", null);
        title.text = I2.Loc.ScriptLocalization.Get("dragon_skill_title");
        dragonName.text = I2.Loc.ScriptLocalization.Get(PlayerData.inst.dragonData.Name);
        dragonDesc.text = Utils.GetDragonTendencyDesc(PlayerData.inst.dragonData);
        powerItem.Refresh();
        for (int i = 0; i < container.Length; i++)
        {
            container[i].Refresh();
        }
        powerItem.Refresh();

        if (_dragonView != null)
        {
            DragonViewData data = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 1);
            _dragonView.LoadAsync(data, true, (ret, asset) => {
                if (ret)
                {
                    _dragonView.SetRendererLayer("UI3D");
                    _dragonView.Show();
                    _dragonView.SetAnimationStateTrigger("EnterUI");
                }
            });           
        }

        // The reset button is enabled only when the skill database reports that all skills can be
        // reset.
        resetButton.isEnabled = DBManager.inst.DB_DragonSkill.CanResetAllSKill();

        PlayDragonBg();

        tendencySkillBar.UpdateUI();
    }

    private void RefreshDragon()
    {
        if (_dragonView != null)
        {
            DragonViewData data = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 1);
            _dragonView.LoadAsync(data, true, (ret, asset) => {
                if (ret)
                {
                    _dragonView.SetRendererLayer("UI3D");
                    _dragonView.PlayAnimation("idle", 0f);
                }
            });
        }
    }

    private void Clear()
    {
        for (int i = 0; i < container.Length; i++)
        {
            container[i].Clear();
        }
        powerItem.Clear();
        BuilderFactory.Instance.Release(renameIcon);
    }

    private void ResetEffect()
    {
        if (resetSkillEffect != null)
        {
            NGUITools.SetActive(resetSkillEffect, false);
            // Turning the effect off and then on restarts it, even if it was already active.
            NGUITools.SetActive(resetSkillEffect, true);
        }
    }

    public void ResetSkill()
    {
         // Looks up the reset-all shop entry and its item, then lets the player use it, or buy and
         // use it. UseItemCallBack handles the result.
         ShopStaticInfo data = ConfigManager.inst.DB_Shop.GetShopData("shopitem_dragon_skill_reset_all");
		ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem (data.Item_InternalId);


        UseOrBuyAndUseItemPopup.Parameter param = new UseOrBuyAndUseItemPopup.Parameter ();
		param.itemStaticInfo = info;
		param.callback = UseItemCallBack;
        param.titleText = Utils.XLAT("dragon_skill_reset_skill_title");
        param.btnText = Utils.XLAT("dragon_skill_reset_skill_button");
		UIManager.inst.OpenPopup ("UseOrBuyAndUseItemPopup", param);
    }

	private void UseItemCallBack(bool success, object result)
	{
		// A failed use does nothing. A successful one replays the reset effect and plays the reset
		// sound.
		if (success)
		{
			ResetEffect();
            AudioManager.Instance.PlaySound("sfx_city_dragon_skill_reset_all", false);
        }
    }

    public void OnHelpBtClick()
    {
        HelpPopup.Parameter parameter = new HelpPopup.Parameter();
        parameter.id = "help_dragon_skill";
        UIManager.inst.OpenPopup("HelpPopup", parameter);
    }

    public void DistributeSkill()
    {
        LinkerHub.Instance.DisposeHint(assignButton.transform);
        // Opens the config dialog with no parameter, so it starts on its first tab.
        UIManager.inst.OpenDlg("Dragon/DragonSkillConfigDialog", null, true, true, true);
    }
	#region EventHandler
	private void AddEventHandler()
	{
        DBManager.inst.DB_Dragon.onDataChanged += OnDataChanged;
        DBManager.inst.DB_DragonSkill.onDataChanged += OnDataChanged;
        UICamera.onDrag += OnDragEvent;
    }

    private void OnDataChanged(long id)
    {
        // Changes for other ids are ignored, and the refresh itself waits for Update.
        if(id == PlayerData.inst.uid)
        {
            needRefresh = true;
        }
    }

    private void RemoveEventHandler()
	{
        UICamera.onDrag -= OnDragEvent;
        DBManager.inst.DB_Dragon.onDataChanged -= OnDataChanged;
        DBManager.inst.DB_DragonSkill.onDataChanged -= OnDataChanged;
    }

    private void OnDragEvent(GameObject go, Vector2 delta)
    {
        // Only drags on the dragon texture rotate the model. The sign of delta.x sets the
        // direction of the turn.
        if (go != dragonTexture.gameObject)
            return;

        dragonRoot.transform.Rotate(Vector3.up, -delta.x / dragonRotateFactor);
    }
	#endregion
	public void ChangeDragonName()
	{
		UIManager.inst.OpenPopup ("Dragon/DragonRenamePopup", null);
	}
}
