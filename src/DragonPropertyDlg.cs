/*
 * Drives the dragon info dialog. It shows the name, tendency description, power panel, skill
 * containers, a background chosen by tendency and a 3D dragon model that the player can rotate by
 * dragging. The model view is created in OnOpen and disposed in OnClose. Event handlers are added
 * in OnShow and removed in OnHide, so they are live only while the dialog is visible. Any dragon
 * database change for the local player re-runs UpdateUI, which reloads the model and refreshes
 * every panel.
 */
using UnityEngine;
using System;
using UI;
using DB;
using I2.Loc;

public class DragonPropertyDlg : Dialog
{
	public UILabel title;
    public UILabel dragonName;
    public UILabel dragonDesc;
    public DragonSkillContainer[] container;
    public DragonPowerItem powerItem;
    public UITexture renameIcon;

    public UITexture dragonTexture;
    public GameObject dragonRoot;
    /// <summary>
    /// Divides the horizontal drag distance, so larger values rotate the model more slowly.
    /// </summary>
    public float dragonRotateFactor = 1f;
    private DragonView _dragonView;

    public GameObject nomarlBg;
    public GameObject light_01_bg;
    public GameObject light_02_bg;
    public GameObject dark_01_bg;
    public GameObject dark_02_bg;

    public DragonTendencySkilBar tendencySkillBar;

    /// <summary>
    /// The view is built once per open with a fixed 400x scale and the root's layer; UpdateUI later
    /// loads the model into it on each show or data change.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);
        if (dragonRoot != null)
        {
            _dragonView = new DragonView();
            _dragonView.Mount(dragonRoot.transform);
            _dragonView.SetPosition(Vector3.zero);
            _dragonView.SetRotation(Quaternion.identity);
            _dragonView.SetScale(new Vector3(400, 400, 400));
            _dragonView.SetRendererLayer(dragonRoot.layer);
        }
    }

    /// <summary>
    /// Every background is hidden first, so at most one stays active. A tendency not listed in the
    /// switch leaves all five hidden.
    /// </summary>
    void PlayDragonBg()
    {
        NGUITools.SetActive(nomarlBg, false);
        NGUITools.SetActive(light_01_bg, false);
        NGUITools.SetActive(light_02_bg, false);
        NGUITools.SetActive(dark_01_bg, false);
        NGUITools.SetActive(dark_02_bg, false);

        switch (PlayerData.inst.dragonData.tendency)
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

	public override void OnShow(UIControler.UIParameter orgParam = null)
	{
		base.OnShow(orgParam);
		AddEventHandler();
		UpdateUI();
    }

	/// <summary>
	/// Removing the handlers here balances the AddEventHandler in OnShow, so repeated show/hide
	/// cycles do not stack subscriptions to the static UICamera events.
	/// </summary>
	public override void OnHide(UIControler.UIParameter orgParam = null)
	{
		base.OnHide(orgParam);
		RemoveEventHandler();
	}

    /// <summary>
    /// The view is disposed before the base close and then nulled, so later UpdateUI or drag
    /// callbacks skip the model.
    /// </summary>
    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        if (_dragonView != null)
        {
            _dragonView.Dispose();
            _dragonView = null;
        }

        base.OnClose(orgParam);
    }

    /// <summary>
    /// Reloads the model with view-data variant 1 (the name popup uses 0) and plays "idle" only
    /// after the load succeeds.
    /// </summary>
    void UpdateUI()
	{
		title.text = ScriptLocalization.Get("dragon_info_title");
        dragonName.text = ScriptLocalization.Get(PlayerData.inst.dragonData.Name);
        dragonDesc.text = Utils.GetDragonTendencyDesc(PlayerData.inst.dragonData);
        powerItem.Refresh();
        BuilderFactory.Instance.HandyBuild(renameIcon, Utils.GetUITextPath() + "item_dragon_rename", null, true, false, string.Empty);
        for (int i = 0; i < container.Length; i++)
        {
            container[i].Refresh();
        }
        powerItem.Refresh();

        if (_dragonView != null)
        {
            DragonViewData _dragonViewData = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 1);
            _dragonView.LoadAsync(_dragonViewData, true,
                (bool ret, UnityEngine.Object asset) =>
                {
                    if (ret)
                    {
                        _dragonView.SetRendererLayer(dragonRoot.layer);
                        _dragonView.PlayAnimation("idle");
                    }
                });
        }
        PlayDragonBg();
        tendencySkillBar.UpdateUI();
    }

    /// <summary>
    /// Undoes the visible state: removes the handlers and releases the textures held by the
    /// containers, the power item and the rename icon.
    /// </summary>
    private void Clear()
	{
		RemoveEventHandler();
        for (int i = 0; i < container.Length; i++)
        {
            container[i].Clear();
        }
        powerItem.Clear();
        BuilderFactory.Instance.Release(renameIcon);
    }


    public void ResetSkill()
    {
    }

    /// <summary>
    /// UICamera.onDrag and onClick fire for any widget, so the handlers below filter for
    /// dragonTexture themselves.
    /// </summary>
    private void AddEventHandler()
    {
        DBManager.inst.DB_Dragon.onDataChanged += OnDataChanged;
        UICamera.onDrag += OnDragEvent;
        UICamera.onClick += OnClickEvent;
    }

    void OnDragonDataChange()
    {
        if (_dragonView != null)
        {
            DragonViewData _dragonViewData = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 1);
            _dragonView.LoadAsync(_dragonViewData, true,
                (bool ret, UnityEngine.Object asset) =>
                {
                    if (ret)
                    {
                        _dragonView.SetRendererLayer(dragonRoot.layer);
                        _dragonView.PlayAnimation("idle");
                    }
                });
        }
    }

    /// <summary>
    /// The dragon table reports changes for any id; only the local player's id triggers a full
    /// refresh.
    /// </summary>
    private void OnDataChanged(long id)
    {
        if (id == PlayerData.inst.uid)
        {
            UpdateUI();
        }
    }

    private void RemoveEventHandler()
    {
        UICamera.onClick -= OnClickEvent;
        UICamera.onDrag -= OnDragEvent;
        DBManager.inst.DB_Dragon.onDataChanged -= OnDataChanged;
    }

    /// <summary>
    /// Only drags on the dragon texture rotate the root about the up axis. With a delta.x of 20 and
    /// a factor of 2, the model turns -10 degrees.
    /// </summary>
    private void OnDragEvent(GameObject go, Vector2 delta)
    {
        if (go != dragonTexture.gameObject)
            return;

        dragonRoot.transform.Rotate(Vector3.up, -delta.x / dragonRotateFactor);
    }

    private void OnClickEvent(GameObject go)
    {
        if (go != dragonTexture.gameObject)
            return;

        if (_dragonView != null)
        {
        }
    }

    public void ChangeDragonName()
    {
        UIManager.inst.OpenPopup("Dragon/DragonRenamePopup",null);
    }

    /// <summary>
    /// Passes the config row for the dragon's current level to the stats popup.
    /// </summary>
    public void OnDragonStatsInfoClick()
    {
        UIManager.inst.OpenPopup(DragonStatsInfoPopup.DRAGON_STATS_INFO_POPUP, new DragonStatsInfoPopup.Parameter()
        {
            dragonInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level)
        });
    }
}
