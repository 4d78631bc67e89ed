/*
 * Popup that shows a kingdom buff section and, for players in an alliance, an alliance buff
 * section, each a pooled KingdomBuffItemRenderer. OnShow subscribes to the payload's update event
 * and builds the content; OnHide unsubscribes and clears it. Any payload update or row expiry
 * rebuilds the whole content. The table is laid out again 0.15 seconds after each build.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;

/// <summary>
/// 国王buff详情弹窗.
/// </summary>
public class KingdomBuffPopup : Popup {

	public UIScrollView scrollView = null;
	public UITable table = null;
	public GameObject itemKingdomBuffPrefab = null;
	public GameObject itemAllianceBuffPrefab = null;
	public GameObject itemRoot = null;

	/// <summary>
	/// Key 0 is the kingdom section and key 1 the alliance section.
	/// </summary>
	private Dictionary<int, KingdomBuffItemRenderer> _itemDict = new Dictionary<int, KingdomBuffItemRenderer>();
	/// <summary>
	/// One pool, pointed at a different prefab before each section is created.
	/// </summary>
	private GameObjectPool _itemPool = new GameObjectPool();

	public override void OnShow(UIControler.UIParameter orgParam) {
		base.OnShow (orgParam);
		AddEventHandler ();
		UpdateUI ();
	}

	public override void OnHide(UIControler.UIParameter orgParam) {
		base.OnHide (orgParam);
		RemoveEventHandler ();
		ClearData ();
	}

	public void OnCloseBtnPressed() {
		UIManager.inst.ClosePopup (ID);
	}

	private void UpdateUI() {
		ShowKingdomBuffContent ();
	}

	private void ShowKingdomBuffContent () {
		ClearData ();

        // Vertical padding is -100 when no kingdom buff is active and 0 otherwise; the kingdom
        // section is created either way.
        KingdomBuffPayload.KingdomBuffData kingdomBuff = KingdomBuffPayload.Instance.KingdomBuffDataList.Find(x => x.buffType == KingdomBuffPayload.KingdomBuffType.KINGDOM);
		if (kingdomBuff == null) {
			table.padding.y = -100f;
		} else {
			table.padding.y = 0f;
		}

        KingdomBuffItemRenderer renderer1 = CreateItemRenderer(KingdomBuffPayload.KingdomBuffType.KINGDOM);
        _itemDict.Add(0, renderer1);
        // The alliance section exists only with an alliance id above 0, which matches the payload
        // getter's removal of alliance buffs otherwise.
        if (PlayerData.inst.allianceId > 0) {
            KingdomBuffItemRenderer renderer2 = CreateItemRenderer(KingdomBuffPayload.KingdomBuffType.ALLIANCE);
            _itemDict.Add(1, renderer2);
        }
		
		// table 的大小设置不正确，有两个item必须等至少1帧后才设置正确
		Utils.ExecuteInSecs(0.15f, () => {
			Reposition();
		});
	}

	private void OnKingdomBuffDataUpdated () {
		UpdateUI ();
	}

	private void AddEventHandler() {
		KingdomBuffPayload.Instance.onKingdomBuffDataUpdated += OnKingdomBuffDataUpdated;
	}

	private void RemoveEventHandler() {
		KingdomBuffPayload.Instance.onKingdomBuffDataUpdated -= OnKingdomBuffDataUpdated;
	}

	/// <summary>
	/// Unhooks each section and returns it to the pool; every rebuild runs this first, so the keys
	/// 0 and 1 are free again.
	/// </summary>
	private void ClearData () {
        foreach (var item in _itemDict) {
            item.Value.ClearData();
			item.Value.onKingdomBuffFinished -= OnKingdomBuffFinished;
            GameObject itemObj = item.Value.gameObject;
            itemObj.SetActive(false);
            _itemPool.Release(itemObj);
        }
        _itemDict.Clear();
        _itemPool.Clear();
	}

	/// <summary>
	/// Sets the reposition flag, lays out the table now and resets the scroll view to its start.
	/// </summary>
	private void Reposition() {
		table.repositionNow = true;
		table.Reposition();
		scrollView.ResetPosition ();
        // 强制开关刷新，不然有两个item时显示不全
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);

	}

	private KingdomBuffItemRenderer CreateItemRenderer (KingdomBuffPayload.KingdomBuffType buffType) {
        switch (buffType) {
        case KingdomBuffPayload.KingdomBuffType.KINGDOM:
            // The pool must be pointed at the right prefab before AddChild, or the section would
            // be created from the previous prefab.
            _itemPool.Initialize(itemKingdomBuffPrefab, itemRoot);
            break;
        case KingdomBuffPayload.KingdomBuffType.ALLIANCE:
            _itemPool.Initialize(itemAllianceBuffPrefab, itemRoot);
            break;
        }

        var itemObj = _itemPool.AddChild(table.gameObject);
		itemObj.SetActive(true);
		var itemRenderer = itemObj.GetComponent<KingdomBuffItemRenderer>();
		itemRenderer.SetData(buffType);
        // Paired with the unsubscribe in ClearData.
        itemRenderer.onKingdomBuffFinished += OnKingdomBuffFinished;
        return itemRenderer;
	}

	/// <summary>
	/// A row keeps reporting expiry each second until it is cleared; the rebuild prunes expired
	/// buffs from the list, so that row goes away.
	/// </summary>
	private void OnKingdomBuffFinished () {
		UpdateUI ();
	}
}
