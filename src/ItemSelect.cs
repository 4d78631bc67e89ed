/*
 * Shows the player's currency in a label and keeps it current by listening to stat-change events
 * from Start until OnDestroy. It also locks scrolling through GameDataManager while enabled and
 * unlocks it when disabled. Entries are kept in a map from int ids to ShopItemUI, which Clear
 * destroys and empties.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class ItemSelect : MonoBehaviour {
	public GameObject itemClone;
	public UITable itemTable;
	public UIScrollView drawPanel;
	public UILabel goldVal;

	ShopItemUI lastFocus;

	Dictionary<int, ShopItemUI> id2item = new Dictionary<int, ShopItemUI>();

	public void SetSelectTypes(params ItemBag.ItemType[] types) {
	}

	void OnPlayerStatChanged(Events.PlayerStatChangedArgs ev)
	{
		switch (ev.Stat)
		{
		case Events.PlayerStat.Currency:
			// "N0" with the invariant culture adds comma group separators and no decimals, so
			// 1234567 is shown as "1,234,567".
			goldVal.text = ev.NewValue.ToString("N0", CultureInfo.InvariantCulture);
			break;
		}
	}

	// Use this for initialization
	void Start () {
		// The label is seeded with the current currency first because the event only reports later
		// changes.
		OnPlayerStatChanged(new Events.PlayerStatChangedArgs(Events.PlayerStat.Currency, 0, GameEngine.Instance.PlayerData.hostPlayer.Currency));
		// This subscription is removed in OnDestroy, so the handler does not stay attached
		// after this object is gone.
		GameEngine.Instance.events.onPlayerStatChanged += OnPlayerStatChanged;

	}

	void OnDestroy () {
		// The engine may already be torn down during scene unload, so unsubscribing is skipped
		// then.
		if (GameEngine.Instance != null)
			GameEngine.Instance.events.onPlayerStatChanged -= OnPlayerStatChanged;
	}

	[UnityEngine.Scripting.Preserve]
	void RefreshItem () {
	}

	void Clear() {
		foreach (ShopItemUI sui in id2item.Values)
			Object.Destroy(sui.gameObject);
		id2item.Clear();
	}

	public void CloseUI() {
		gameObject.SetActive(false);
	}

	public void OnEnable() {
		GameDataManager.inst.LockScrolling();
	}

	public void OnDisable() {
		GameDataManager.inst.UnlockScrolling();
	}

	public void OnItemClick(ShopItemUI si) {
	}
}
